namespace QuareFen.Windows;

/// <summary>
/// The platform's share sheet or mail client.
/// </summary>
public interface IDataShareService
{
    /// <summary>Hands a link, with the name of what it leads to, to the share sheet.</summary>
    Task ShareUriAsync(Uri uri, string title);

    /// <summary>Hands the file at <paramref name="path"/> to the mail client as a new message's attachment, with <paramref name="title"/> as its subject.</summary>
    Task ShareFileAsync(string path, string title);
}
