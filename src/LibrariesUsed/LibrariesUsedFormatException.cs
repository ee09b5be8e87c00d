/*
 * Format error raised when a notice fragment cannot be turned into the page; it can wrap the XML
 * error that caused it.
 */
namespace QuareFen.Presentation.LibrariesUsed;

public sealed class LibrariesUsedFormatException : FormatException
{
    public LibrariesUsedFormatException(string message)
        : base(message)
    {
    }

    public LibrariesUsedFormatException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
