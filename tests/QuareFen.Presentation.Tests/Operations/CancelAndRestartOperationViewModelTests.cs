/*
 * Checks that each BeginOperation cancels the one before it. Syncing stays true until the latest
 * operation is ended, and PropertyChanged fires only when Syncing actually flips.
 */
using QuareFen.Presentation.Operations;

namespace QuareFen.Presentation.Tests.Operations;

public sealed class CancelAndRestartOperationViewModelTests
{
    [Fact]
    public void BeginningCancelsTheRunningOperationAndOnlyEndingTheCurrentOneStopsSyncing()
    {
        var viewModel = new CancelAndRestartOperationViewModel();
        var changes = new List<bool>();
        viewModel.PropertyChanged += (_, e) => changes.Add(viewModel.Syncing);

        var first = viewModel.BeginOperation();
        var second = viewModel.BeginOperation();
        Assert.True(first.IsCancellationRequested);
        Assert.False(second.IsCancellationRequested);

        // Ending a superseded operation leaves Syncing on, and only the latest one's end turns it
        // off, so there is exactly one change each way.
        viewModel.EndOperation(first);
        Assert.True(viewModel.Syncing);
        viewModel.EndOperation(second);

        Assert.False(viewModel.Syncing);
        Assert.Equal([true, false], changes);
    }

    [Fact]
    public void AnOperationThatEndsAsItIsCancelledLeavesTheNewOneSyncing()
    {
        var viewModel = new CancelAndRestartOperationViewModel();
        var first = viewModel.BeginOperation();
        // The first operation's work ends in a finally that runs inline with the cancel.
        first.Token.Register(() => viewModel.EndOperation(first));
        var changes = new List<bool>();
        viewModel.PropertyChanged += (_, e) => changes.Add(viewModel.Syncing);

        // Cancelling the first operation runs its EndOperation inside this call; that must neither
        // clear Syncing nor raise a change, so the only notification is the final false.
        var second = viewModel.BeginOperation();
        Assert.True(first.IsCancellationRequested);
        Assert.True(viewModel.Syncing);
        viewModel.EndOperation(second);

        Assert.Equal([false], changes);
    }
}
