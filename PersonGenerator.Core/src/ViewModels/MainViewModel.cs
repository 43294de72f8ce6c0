/*
 * Root view model that shows a connection error popup when created offline. Its command opens the
 * generator, favorites and settings views together.
 */
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace PersonGenerator.Core.ViewModels
{
    public class MainViewModel : BaseViewModel
    {
        public IMvxAsyncCommand ShowInitialViewModelsCommand { get; }

        public MainViewModel(ILoggerFactory logProvider, IMvxNavigationService navigationService) : base(logProvider, navigationService) 
        {
            ShowInitialViewModelsCommand = new MvxAsyncCommand(ShowInitialViewModels);
        }

        public override void ViewCreated()
        {
            base.ViewCreated();
            if (!helperService.IsConnected)
            {
                ShowConnectionErrorPopup();
            }
        }

        private Task ShowInitialViewModels()
        {
            logger.LogTrace(TAG + "." + nameof(ShowInitialViewModels));

            // All three navigations start at once, and the returned task completes when every one
            // has finished.
            return Task.WhenAll(new List<Task>()
            {
                this.NavigationService.Navigate<GeneratorViewModel>(),
                this.NavigationService.Navigate<FavoriteViewModel>(),
                this.NavigationService.Navigate<SettingsViewModel>()
            });
        }
    }
}
