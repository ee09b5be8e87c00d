using System.Runtime.CompilerServices;

namespace QuareFen.Presentation.AutomaticDialogs;

/// <summary>
/// Hands out the lock a flow must hold to show a dialog that opens on its own.
/// </summary>
public interface IAutomaticDialogs
{
    /// <summary>The window the dialogs open over; the window installs itself.</summary>
    IAutomaticDialogWindow Window { get; set; }

    /// <summary>Whether a flow holds the lock.</summary>
    bool IsLocked { get; }

    /// <summary>Waits as long as it takes for the lock.</summary>
    Task<IAutomaticDialogLock> LockAsync(CancellationToken cancellation = default, [CallerMemberName] string flowName = null!);

    /// <summary>Waits up to <paramref name="timeout"/> for the lock.</summary>
    Task<IAutomaticDialogLock> LockAsync(TimeSpan timeout, CancellationToken cancellation = default, [CallerMemberName] string flowName = null!);
}
