/*
 * Pairs a settings category key with a page view model that is created on first use, and loads
 * that view model once before its first activation; every activation and deactivation is then
 * passed to it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace QuareFen.Presentation.Settings
{
    public class SettingsCategoryDefinition<T>
    {
        private readonly T category;
        /// <summary>
        /// Lazy keeps the factory from running until ViewModel is first read, and
        /// IsViewModelCreated reports whether that has happened.
        /// </summary>
        private Lazy<ISettingsPageViewModel> viewModelLazy;
        private bool isLoaded;

        public SettingsCategoryDefinition(T category, Func<ISettingsPageViewModel> viewModelFactory)
        {
            this.category = category;
            viewModelLazy = new Lazy<ISettingsPageViewModel>(viewModelFactory);
        }

        public T Name
        {
            get => category;
        }

        public ISettingsPageViewModel ViewModel
        {
            get => viewModelLazy.Value;
        }

        public bool IsViewModelCreated
        {
            get => viewModelLazy.IsValueCreated;
        }

        public async Task ActivateAsync(CancellationToken cancellationToken)
        {
            if (!isLoaded)
            {
                // Set before the await, so a second activation during loading does not load again,
                // and a load that throws is not retried.
                isLoaded = true;
                await ViewModel.LoadAsync(cancellationToken);
            }

            await ViewModel.ActivateAsync(cancellationToken);
        }

        public virtual Task DeactivateAsync(CancellationToken cancellationToken)
        {
            // Reading ViewModel here creates it if no activation has yet, without loading it.
            return ViewModel.DeactivateAsync(cancellationToken);
        }
    }
}
