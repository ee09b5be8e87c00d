namespace QuareFen.Presentation.Dialogs
{
    /// <summary>
    /// Whether anything is already showing as a dialog, handed from a dialog to the dialog
    /// it opens. A new <see cref="DialogHost"/> starts the chain.
    /// </summary>
    public sealed class DialogChain
    {
        /// <summary>
        /// Changed with Interlocked, so dialogs on other threads can enter and leave without losing
        /// a count.
        /// </summary>
        private int openDialogs;

        /// <summary>How many dialogs are showing in this chain.</summary>
        public int OpenDialogs => Volatile.Read(ref openDialogs);

        /// <summary>
        /// Paired with Leave in a finally, so the count goes back down even when presenting throws.
        /// </summary>
        internal void Enter() => Interlocked.Increment(ref openDialogs);

        internal void Leave() => Interlocked.Decrement(ref openDialogs);
    }

    /// <summary>
    /// The dialog a chain is opened over: a view and a window.
    /// </summary>
    public sealed class DialogOwner
    {
        public object View { get; set; }

        public object Window { get; set; }
    }
}
