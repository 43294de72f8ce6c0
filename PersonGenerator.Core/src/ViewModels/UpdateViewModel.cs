/*
 * Runs startup work on a thread-pool task and then routes to the privacy screen or the main
 * screen. When AppRunCount is 0 and a connection exists, it reads the purchase state into
 * IsDisabledAds, and it moves favorites stored as JSON in settings into the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using PersonGenerator.Core.Services;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.Threading.Tasks;
using PersonGenerator.Core.Models;

namespace PersonGenerator.Core.ViewModels;

public class UpdateViewModel : BaseViewModel
{
    public UpdateViewModel(ILoggerFactory logProvider, IMvxNavigationService navigationService) : base(logProvider, navigationService)
    {
    }

    public void Continue()
    {
        logger.LogTrace($"{TAG}.Continue");

        Task.Run(async () =>
        {
            try
            {
                // AppRunCount is raised only after this block, so the purchase check can run only
                // before the first increment.
                if (SettingsService.AppRunCount == 0 && Mvx.IoCProvider.Resolve<IHelperService>().IsConnected)
                {
                    SettingsService.IsDisabledAds = await Mvx.IoCProvider.Resolve<IBillingService>().CheckIsPurchased();
                }

                if (!string.IsNullOrEmpty(SettingsService.Favorite))
                {
                    IDatabaseService databaseService = Mvx.IoCProvider.Resolve<IDatabaseService>();
                    IRepository<FavoriteEntity> favoriteRepository = new Repository<FavoriteEntity>(databaseService.Connection);

                    await Task.WhenAll(JsonConvert.DeserializeObject<List<PersonModel>>(SettingsService.Favorite).Select(x => favoriteRepository.Insert(new FavoriteEntity(x))));
                    // Cleared only after every insert finishes; if parsing or an insert throws,
                    // the string is left in place, so the next call to Continue tries the import
                    // again.
                    SettingsService.Favorite = string.Empty;
                }
            }
            catch (Exception ex)
            {
                // A failed check or import is logged and the launch goes on, so the user is not
                // left on this screen.
                logger.LogError(ex, "");
            }

            SettingsService.AppRunCount++;

            // The return after the privacy navigation keeps the main screen from being opened as
            // well.
            if (!SettingsService.IsPrivacyConfirmed)
            {
                await NavigationService.Navigate<PrivacyViewModel>();
                return;
            }

            await NavigationService.Navigate<MainViewModel>(Constants.ClearBackStackBundle);
        });
    }
}
