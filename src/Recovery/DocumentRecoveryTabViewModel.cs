/*
 * Shows a tab of recoverable documents, reopens each one the user picks, and on closing discards
 * the rest unless the user chose to review them later. Files starts as a copy of the offered list
 * and shrinks as documents are recovered. Once it is empty the tab closes itself, and TryClose
 * then has nothing to discard.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Docking.Shared;
using QuareFen.DockHost.Presentation;

namespace QuareFen.Presentation.Recovery
{
    public partial class DocumentRecoveryTabViewModel : TabContentViewModelBase
    {
        private readonly RecoverableDocuments documents;
        private readonly ILogger logger;

        public DocumentRecoveryTabViewModel(RecoverableDocuments documents, IReadOnlyList<RecoverableDocument> offered, string title, ILogger logger)
        {
            this.documents = documents ?? throw new ArgumentNullException(nameof(documents));
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
            ArgumentNullException.ThrowIfNull(offered);

            Files = new ObservableCollection<RecoverableDocument>(offered);

            SeedTitle(title);
        }

        public override bool HostsGuest => false;

        public ObservableCollection<RecoverableDocument> Files { get; }

        /// <summary>
        /// Defaults to true, so closing the tab keeps the unreviewed copies unless the user clears
        /// it.
        /// </summary>
        [ObservableProperty]
        private bool reviewFilesLater = true;

        [RelayCommand]
        public async Task Recover(RecoverableDocument document)
        {
            // Ignores documents that were already recovered or never offered, so a repeated
            // command cannot open one twice.
            if (document is null || !Files.Contains(document))
            {
                return;
            }

            // Removed before the await, so a second request made while the document opens finds it
            // gone.
            Files.Remove(document);

            IDockDestination dock = Parent;
            if (dock is not null)
            {
                await dock.OpenWithCommandLineAsync(document.CommandLine, document.Name, phase: TabLoadPhase.RestorePersisted, placement: TabPlacement.NewOrFocusedWindow);
            }
            else
            {
                logger.LogError($"Cannot recover '{document.Name}': the recovery tab has no window to open it in.");
            }

            if (Files.Count == 0)
            {
                await TryClose();
            }
        }

        public override async Task<bool> TryClose()
        {
            // Discarding is permanent, so it happens only when the user turned off later review
            // and some documents are still unpicked.
            if (!ReviewFilesLater && Files.Count > 0)
            {
                documents.Discard(Files);
            }

            return await base.TryClose();
        }
    }
}
