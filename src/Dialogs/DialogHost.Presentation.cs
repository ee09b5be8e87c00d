namespace QuareFen.Presentation.Dialogs
{
    /// <summary>
    /// One showing of a dialog, for the presenter to present and to close.
    /// </summary>
    /// <remarks>
    /// Not disposable - a host is only ever <see cref="Close"/>d.
    /// </remarks>
    public sealed class DialogHost
    {
        private readonly IEnumerable<IDialogRegistration> registrations;
        /// <summary>
        /// Continuations run asynchronously, so code awaiting Closed never runs inline inside the
        /// Close call.
        /// </summary>
        private TaskCompletionSource<bool> closed = new(TaskCreationOptions.RunContinuationsAsynchronously);

        public DialogHost(IEnumerable<IDialogRegistration> registrations)
        {
            ArgumentNullException.ThrowIfNull(registrations);
            this.registrations = registrations;
        }

        /// <summary>
        /// The dialogs this host can show.
        /// </summary>
        public IEnumerable<IDialogRegistration> Registrations => this.registrations;

        public DialogOwner Owner { get; } = new DialogOwner();

        public DialogChain Chain { get; internal set; } = new DialogChain();

        public object View { get; set; }

        /// <summary>Completed by <see cref="Close"/>.</summary>
        public Task Closed => this.closed.Task;

        /// <summary>False again after <see cref="Reopen"/>.</summary>
        public bool IsClosed { get; private set; }

        /// <summary>
        /// Whether this showing of the dialog produced a result.
        /// </summary>
        public bool HasResult { get; private set; }

        /// <remarks>
        /// A dialog has exactly one answer: the first one given before it closes is kept.
        /// </remarks>
        public void SetResult(object result)
        {
            // Once a result has been set, or the host has closed, later answers are ignored.
            if (this.HasResult || this.IsClosed)
                return;

            this.Result = result;
            this.HasResult = true;
        }

        public object Result { get; private set; }

        public void Close()
        {
            this.IsClosed = true;
            // TrySetResult makes repeated Close calls harmless.
            this.closed.TrySetResult(true);
        }

        /// <summary>
        /// Opens the host again for another showing of the dialog after it was closed.
        /// </summary>
        public void Reopen()
        {
            if (!this.IsClosed)
                return;

            this.IsClosed = false;
            this.HasResult = false;
            this.Result = null;
            // A new source is needed because a completed task cannot be reset. Anyone still
            // awaiting the old Closed task has already been released.
            this.closed = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        }
    }
}
