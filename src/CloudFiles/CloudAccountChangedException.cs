namespace QuareFen.Presentation.CloudFiles;

/// <summary>the signed-in account changed while a folder was being listed</summary>
public sealed class CloudAccountChangedException : Exception
{
    /// <summary>
    /// ToFailure hides this exception from the user, so the message only reaches logs or debuggers.
    /// </summary>
    public CloudAccountChangedException()
        : base("The signed-in account changed while a TelreZo folder was being listed.")
    { }

    public CloudAccountChangedException(string message) : base(message)
    { }

    public CloudAccountChangedException(string message, Exception innerException) : base(message, innerException)
    { }
}
