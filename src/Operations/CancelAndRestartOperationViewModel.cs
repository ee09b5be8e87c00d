using System.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using QuareFen.Threading.Tasks;

namespace QuareFen.Presentation.Operations;

/// <summary>
/// Exposes the data of a cancel and restart operation.
/// </summary>
public partial class CancelAndRestartOperationViewModel : ObservableObject
{
    private CancelAndRestartOperation cancelAndRestartOperation;

    /// <summary>
    /// Ctor.
    /// </summary>
    public CancelAndRestartOperationViewModel()
    {
        cancelAndRestartOperation = new CancelAndRestartOperation();
    }


    /// <summary>
    /// Gets or sets the value that specifies whether MS Connect application is synchronizing
    /// the entries or is waiting for the next schedule to start synchronization.
    /// </summary>
    [ObservableProperty]
    public partial bool Syncing { get; private set; }

    /// <summary>
    /// Cancels the current operation and creates a new one.
    /// </summary>
    /// <returns>Returns a <see cref="CancellationTokenSource"/> object that you may use to cancel the operation.</returns>
    public CancellationTokenSource BeginOperation()
    {
        var cancellationTokenSource = cancelAndRestartOperation.BeginOperation();
        // Read after BeginOperation so Syncing shows whatever state the operation reports now, not
        // an assumed true.
        Syncing = cancelAndRestartOperation.Processing;
        return cancellationTokenSource;
    }

    public void EndOperation(CancellationTokenSource cancellationTokenSource)
    {
        cancelAndRestartOperation.EndOperation(cancellationTokenSource);
        // Ending one token may leave another operation running, so Syncing comes from Processing
        // rather than being set to false.
        Syncing = cancelAndRestartOperation.Processing;
    }
}
