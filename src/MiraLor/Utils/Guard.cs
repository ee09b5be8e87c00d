namespace MiraLor.Utils;

/// <summary>
/// Throws when a condition holds.
/// </summary>
public static class Guard
{
    /// <summary>Throws a <typeparamref name="TException"/> with <paramref name="message"/> when <paramref name="condition"/> is true.</summary>
    public static void Against<TException>(bool condition, string message)
        where TException : Exception
    {
        if (condition)
            throw (TException)Activator.CreateInstance(typeof(TException), message)!;
    }
}
