namespace QuareFen.Presentation.LibrariesUsed;

using System.IO;

/// <summary>
/// One Libraries resource file: the stream it is read from, and its name.
/// </summary>
public readonly struct NoticeSource
{
    /// <summary>
    /// The stream is held as given; nothing here opens, positions or disposes it.
    /// </summary>
    public NoticeSource(Stream content, string name)
    {
        Content = content;
        Name = name;
    }

    public Stream Content { get; }

    public string Name { get; }
}
