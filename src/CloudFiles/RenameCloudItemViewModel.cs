namespace QuareFen.Presentation.CloudFiles;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using QuareFen.Presentation.Dialogs;
using QuareFen.Presentation.FileNames;
using System;
using System.IO;

/// <summary>
/// Backs the dialog that renames a cloud file or folder: it edits the name, checks it as
/// the user types and resolves the dialog session to the new name.
/// </summary>
public sealed partial class RenameCloudItemViewModel : ObservableObject, IDialogViewModel<string>
{
    private readonly IDialogSession<string> session;
    private readonly string currentName;
    private readonly INameValidation validator;

    /// <summary>Initializes a new instance of the <see cref="RenameCloudItemViewModel"/> class.</summary>
    /// <param name="request">What is being renamed and how its name is checked.</param>
    /// <param name="session">Carries the dialog's buttons and the name it resolves to.</param>
    public RenameCloudItemViewModel(RenameCloudItemRequest request, IDialogSession<string> session)
    {
        ArgumentNullException.ThrowIfNull(request);
        ArgumentNullException.ThrowIfNull(session);

        this.session = session;
        this.currentName = request.Name;
        this.validator = request.Validator;
        this.IsFolder = request.IsFolder;
        // A file's extension is split off here so the user edits only the part in front of it;
        // "report.docx" gives Extension ".docx" and Name "report". A folder keeps its whole name,
        // dots included.
        this.Extension = request.IsFolder ? string.Empty : Path.GetExtension(request.Name);
        // Setting Name runs OnNameChanged, so Problem is computed here already; validator must be
        // assigned before this line.
        this.Name = request.IsFolder ? request.Name : Path.GetFileNameWithoutExtension(request.Name);
    }

    /// <summary>
    /// Whether the item is a folder — a folder's name is sent as is; a file's is the
    /// name typed plus the extension it kept.
    /// </summary>
    public bool IsFolder
    {
        get;
    }

    /// <summary>
    /// The extension, with its dot, a file keeps — appended to <see cref="Name"/> on
    /// the way out, since the dialog edits the part in front of it alone. Empty for a
    /// folder.
    /// </summary>
    public string Extension
    {
        get;
    }

    /// <summary>
    /// The new name, without its extension for a file — <see cref="IsFolder"/> tells
    /// which.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(RenameCommand))]
    public partial string Name
    {
        get;
        set;
    } = string.Empty;

    /// <summary>
    /// Why the name cannot be confirmed, or <see langword="null"/> when there is no
    /// problem — also when it is the name the item has.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(RenameCommand))]
    public partial NameProblem? Problem
    {
        get;private set;
    }

    /// <inheritdoc/>
    public string? ResultWhenDismissed => null;

    /// <summary>Confirms the name.</summary>
    [RelayCommand(CanExecute = nameof(CanRename))]
    private void Rename()
    {
        // Trimmed to match what ProblemWith checked and IsCurrentName compared, so the name sent
        // is the one that passed.
        this.session.Close(this.Name.Trim() + this.Extension);
    }

    /// <summary>Closes the dialog without renaming anything.</summary>
    [RelayCommand]
    private void Cancel() => this.session.Close(null);

    /// <summary>
    /// Both checks are needed: Problem is null for the current name too, so without the second test
    /// an unchanged name could be confirmed.
    /// </summary>
    private bool CanRename() => this.Problem is null && !this.IsCurrentName(this.Name);

    /// <summary>Whether the name asked is the one the item has — nothing to rename.</summary>
    private bool IsCurrentName(string name) => string.Equals(name.Trim() + this.Extension, this.currentName, StringComparison.Ordinal);

    /// <summary>
    /// The problem with the name — empty first, then the naming rules, then whether the
    /// name is already taken.
    /// </summary>
    private NameProblem? ProblemWith(string name)
    {
        if (string.IsNullOrWhiteSpace(name))
        {
            return NameProblem.Empty;
        }

        string trimmed = name.Trim();

        if (!this.validator.IsLegal(trimmed))
        {
            return NameProblem.NotValid;
        }

        // Taken is checked last, so an illegal name reports NotValid and is never looked up.
        return this.validator.Exist(trimmed) ? NameProblem.AlreadyExists : null;
    }

    /// <summary>
    /// Checks the name on every change, except for the name the item already has, which
    /// is never a problem.
    /// </summary>
    partial void OnNameChanged(string value)
    {
        // The current name is compared before checking, since it would otherwise be found as
        // already existing.
        this.Problem = this.IsCurrentName(value) ? null : this.ProblemWith(value);
    }
}
