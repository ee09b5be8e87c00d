namespace QuareFen.Presentation.Dialogs;

/// <summary>Asks the user for one file to open.</summary>
public interface IOpenFileQuestion<in TRequest>
{
    /// <summary>The chosen file, or <see langword="null"/> when none was.</summary>
    Task<string?> AskAsync(TRequest request);
}

/// <summary>Asks the user for files to open.</summary>
public interface IOpenFilesQuestion<in TRequest>
{
    /// <summary>The chosen files; empty when none were.</summary>
    Task<IReadOnlyList<string>> AskAsync(TRequest request);
}

/// <summary>Asks the user for a path to save to.</summary>
public interface ISaveFileQuestion<in TRequest>
{
    /// <summary>The chosen path, or <see langword="null"/> when none was.</summary>
    Task<string?> AskAsync(TRequest request);
}
