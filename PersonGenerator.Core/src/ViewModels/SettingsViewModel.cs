/*
 * Backs the settings screen: it keeps gender and country checkbox lists built from
 * SettingsService, reads stored favorites for a CSV export, and runs the rate, contact, about,
 * privacy, email and in-app purchase actions. The export, gender and countries commands do not
 * apply their change directly; they record their own name in selectedProcess and call TryShowAd,
 * and only when that returns false do they run ContinueCommand at once. ContinueCommand then picks
 * the change to apply by that recorded name. The checkbox lists are shared between the popups and
 * ContinueCommand, and a cancelled popup rebuilds them from the stored settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using PersonGenerator.Core.Models;

namespace PersonGenerator.Core.ViewModels
{
    public class SettingsViewModel : BaseViewModel
    {
        /// <summary>
        /// Reads favorites for the export; it is built in the constructor over the base class
        /// Connection.
        /// </summary>
        private readonly IRepository<FavoriteEntity> _favoriteRepository;

        /// <summary>
        /// Name of the command whose change is waiting for ContinueCommand, set just before
        /// TryShowAd; null until one of the export, gender or countries commands reaches that
        /// point, in which case the switch in ContinueCommand matches no case.
        /// </summary>
        private string selectedProcess;

        /// <summary>
        /// The same list objects are handed to the popup and later read by ContinueCommand, so
        /// their IsChecked flags carry the user's pending choice.
        /// </summary>
        private List<CheckBoxModel> genderCheckBoxModels;
        private List<CheckBoxModel> countryCheckBoxModels;

        /// <summary>
        /// Favorites loaded by ExportToCsvCommand and kept so ContinueCommand can export them after
        /// the ad step.
        /// </summary>
        private List<FavoriteModel> people;

        #region Constructors
        public SettingsViewModel(ILoggerFactory logProvider, IMvxNavigationService navigationService) : base(logProvider, navigationService)
        {
            // Building the lists here means the gender and countries popups show the stored
            // selection the first time they open.
            _favoriteRepository = new Repository<FavoriteEntity>(Connection);

            RefreshCheckBoxModels();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Replaces both lists with new ones whose IsChecked comes from SettingsService, for
        /// example "de" is ticked only if CountryCodes contains "de", so any unsaved ticks in the
        /// old lists are dropped.
        /// </summary>
        private void RefreshCheckBoxModels()
        {
            logger.LogTrace(TAG + "." + nameof(RefreshCheckBoxModels));

            // StringValue is the enum name, which is what ContinueCommand writes back into
            // SelectedGender and what GenderIcon tests for.
            genderCheckBoxModels = new()
            {
                new("Male", Gender.Male.ToString(), SettingsService.SelectedGender.Contains(Gender.Male.ToString())),
                new("Female", Gender.Female.ToString(), SettingsService.SelectedGender.Contains(Gender.Female.ToString())),
            };

            // Each entry pairs a display name with the code stored in CountryCodes; adding a
            // country only needs a new line here.
            countryCheckBoxModels = new()
            {
                new("Australia", "au", SettingsService.CountryCodes.Contains("au")),
                new("Brazil", "br", SettingsService.CountryCodes.Contains("br")),
                new("Canada", "ca", SettingsService.CountryCodes.Contains("ca")),
                new("Denmark", "dk", SettingsService.CountryCodes.Contains("dk")),
                new("Finland", "fi", SettingsService.CountryCodes.Contains("fi")),
                new("France", "fr", SettingsService.CountryCodes.Contains("fr")),
                new("Germany", "de", SettingsService.CountryCodes.Contains("de")),
                new("Great Britain", "gb", SettingsService.CountryCodes.Contains("gb")),
                new("Ireland", "ie", SettingsService.CountryCodes.Contains("ie")),
                new("Iran", "ir", SettingsService.CountryCodes.Contains("ir")),
                new("New Zealand", "nz", SettingsService.CountryCodes.Contains("nz")),
                new("Netherlands", "nl", SettingsService.CountryCodes.Contains("nl")),
                new("Norway", "no", SettingsService.CountryCodes.Contains("no")),
                new("Switzerland", "ch", SettingsService.CountryCodes.Contains("ch")),
                new("Spain", "es", SettingsService.CountryCodes.Contains("es")),
                new("Turkey", "tr", SettingsService.CountryCodes.Contains("tr")),
                new("United States", "us", SettingsService.CountryCodes.Contains("us")),
            };
        }
        #endregion

        #region Commands
        private IMvxAsyncCommand _exportToCsvCommand;
        public IMvxAsyncCommand ExportToCsvCommand => _exportToCsvCommand ??= new MvxAsyncCommand(async () =>
        {
            logger.LogTrace(TAG + "." + nameof(ExportToCsvCommand));

            // Loads every stored favorite and wraps each in a FavoriteModel, whose Person is what
            // gets exported.
            List<FavoriteEntity> entityModels = (await _favoriteRepository.Get<List<FavoriteEntity>>());
            people = entityModels.Select(x => { return new FavoriteModel(x); }).ToList();

            // With no favorites the command stops before selectedProcess is set, so no ad is tried
            // and nothing is exported.
            if (!people.Any())
            {
                ShowToast("No data to export");

                logger.LogInformation(TAG + "." + nameof(ExportToCsvCommand), "No data to export");

                return;
            }

            selectedProcess = nameof(ExportToCsvCommand);

            // When TryShowAd returns true, ContinueCommand is not run from here.
            if (!TryShowAd())
            {
                ContinueCommand.Execute();
            }
        });

        private IMvxCommand _rateAppCommand;
        public IMvxCommand RateAppCommand => _rateAppCommand ??= new MvxCommand(() =>
        {
            logger.LogTrace(TAG + "." + nameof(RateAppCommand));

            helperService.ShowMarket();
        });

        private IMvxAsyncCommand _privacyPolicyCommand;
        public IMvxAsyncCommand PrivacyPolicyCommand => _privacyPolicyCommand ??= new MvxAsyncCommand(async () =>
        {
            logger.LogTrace(TAG + "." + nameof(PrivacyPolicyCommand));

            // The key chosen by IsNightMode is the page address and the value is the title, passed
            // as one entry to BrowserViewModel.
            Dictionary<string, string> data = new()
            {
                { SettingsService.IsNightMode ? "https://www.app-studio.example/apps/person-generator/privacy-policy-dark.html" : "https://www.app-studio.example/apps/person-generator/privacy-policy.html", "Privacy Policy" },
            };

            await NavigationService.Navigate<BrowserViewModel, Dictionary<string, string>>(data);
        });

        private IMvxCommand _aboutCommand;
        public IMvxCommand AboutCommand => _aboutCommand ??= new MvxCommand(() =>
        {
            logger.LogTrace(TAG + "." + nameof(AboutCommand));

            // The leading line break puts the version on its own line under the title; the close
            // action does nothing.
            popupService.ShowPopup("Person Generator", "\r\nVersion: " + helperService.VersionName, "Close", () => { });
        });

        private IMvxCommand _contactCommand;
        public IMvxCommand ContactCommand => _contactCommand ??= new MvxCommand(() =>
        {
            logger.LogTrace(TAG + "." + nameof(ContactCommand));

            helperService.SendMail("contact@app-studio.example", "Message from PersonGenerator");
        });

        private IMvxCommand _genderCommand;
        public IMvxCommand GenderCommand => _genderCommand ??= new MvxCommand(() =>
        {
            logger.LogTrace(TAG + "." + nameof(GenderCommand));

            popupService.ShowCheckBoxPopup(
                title: "Gender",
                models: genderCheckBoxModels,
                buttonAction: () =>
                {
                    selectedProcess = nameof(GenderCommand);

                    if (!TryShowAd())
                    {
                        ContinueCommand.Execute();
                    }
                },
                cancelAction: () =>
                {
                    RefreshCheckBoxModels();
                }
            );
        });

        private IMvxCommand _countriesCommand;
        public IMvxCommand CountriesCommand => _countriesCommand ??= new MvxCommand(() =>
        {
            logger.LogTrace(TAG + "." + nameof(CountriesCommand));

            popupService.ShowCheckBoxPopup(
                title: "Countries",
                models: countryCheckBoxModels,
                buttonAction: () =>
                {
                    selectedProcess = nameof(CountriesCommand);

                    if (!TryShowAd())
                    {
                        ContinueCommand.Execute();
                    }
                },
                cancelAction: () =>
                {
                    RefreshCheckBoxModels();
                }
            );
        });

        private IMvxCommand _setEmailCommand;
        public IMvxCommand SetEmailCommand => _setEmailCommand ??= new MvxCommand(() =>
        {
            logger.LogTrace(TAG + "." + nameof(SetEmailCommand));

            popupService.ShowInputPopup(
                title: "Email value",
                message: "Input value",
                buttonText: "OK",
                action: () =>
                {
                    // The entered text is saved as-is, and the generator is told to reload so it
                    // uses the new email.
                    SettingsService.SelectedEmail = popupService.InputText;

                    messenger.Publish(new ReloadGeneratorMessage(this));
                },
                inputType: InputType.Text,
                defaultValue: SettingsService.SelectedEmail
            );
        });

        private IMvxCommand _continueCommand;
        public IMvxCommand ContinueCommand => _continueCommand ??= new MvxCommand(() =>
        {
            logger.LogTrace(TAG + "." + nameof(ContinueCommand), selectedProcess);

            // Applies the change named by selectedProcess; an unmatched value only hides the
            // loader.
            switch (selectedProcess)
            {
                case nameof(ExportToCsvCommand):
                    // Exports the favorites cached by ExportToCsvCommand, so people must have been
                    // filled before this case is reached.
                    ExportToCsv(people.Select(x => x.Person).ToList());
                    break;
                case nameof(GenderCommand):
                    // Saves the checked enum names, for example ticking only Female stores the
                    // single entry "Female".
                    SettingsService.SelectedGender = genderCheckBoxModels.Where(x => x.IsChecked).Select(x => x.StringValue).ToList();

                    // GenderIcon reads SelectedGender, so it is raised after the save for the view
                    // to show the new icon.
                    RaisePropertyChanged(nameof(GenderIcon));

                    messenger.Publish(new ReloadGeneratorMessage(this));
                    break;
                case nameof(CountriesCommand):
                    // An empty list is stored if every country is unticked.
                    SettingsService.CountryCodes = countryCheckBoxModels.Where(x => x.IsChecked).Select(x => x.StringValue).ToList();

                    messenger.Publish(new ReloadGeneratorMessage(this));
                    break;
            }

            // Runs after every case, including when no case matched.
            loaderService.HideLoading();
        });

        private IMvxAsyncCommand _restorePurchaseCommand;
        public IMvxAsyncCommand RestorePurchaseCommand => _restorePurchaseCommand ??= new MvxAsyncCommand(async () =>
        {
            logger.LogTrace(TAG + "." + nameof(ContinueCommand), RestorePurchaseCommand);

            // Both purchase commands stop with a toast when offline, before the loader is shown.
            if (!helperService.IsConnected)
            {
                ShowToast("Network connection error");

                return;
            }

            // Disposing the handle at the end of the using block closes the loader, also on the
            // early return inside it.
            using (var _ = loaderService.Loading("Restoring purchase..."))
            {
                // The stored ads flag is overwritten with the billing check result, so a failed
                // restore sets it to false.
                SettingsService.IsDisabledAds = await billingService.CheckIsPurchased();

                ShowToast(SettingsService.IsDisabledAds ? "Purchase has been restored" : "Purchase could not be restored");

                if (SettingsService.IsDisabledAds)
                {
                    // The restart event is raised only when the purchase is found.
                    RestartAppEvent?.Invoke(this, EventArgs.Empty);
                }
            }
        });

        private IMvxAsyncCommand _removeAdsCommand;
        public IMvxAsyncCommand RemoveAdsCommand => _removeAdsCommand ??= new MvxAsyncCommand(async () =>
        {
            logger.LogTrace(TAG + "." + nameof(ContinueCommand), RemoveAdsCommand);

            if (!helperService.IsConnected)
            {
                ShowToast("Network connection error");

                return;
            }

            using (var _ = loaderService.Loading("Removing ads..."))
            {
                PurchaseResult result = await billingService.PurchaseItem();
                switch (result)
                {
                    // This case returns before the check at the end of the block, so this path
                    // does not raise RestartAppEvent; the loader still closes as the using block
                    // exits.
                    case PurchaseResult.Purchased:
                        Log.LogDebug(TAG, "Purchased");

                        SettingsService.IsDisabledAds = true;

                        ShowToast("Payment confirmed. Thank You.", true);
                        return;
                    case PurchaseResult.BillingUnavailable:
                        ShowToast("Payments appear to be unavailable, please try again later.", true);
                        break;
                    case PurchaseResult.UserCancelled:
                        ShowToast("The purchase has been cancelled.", true);
                        break;
                    case PurchaseResult.AppStoreUnavailable:
                        ShowToast("Currently, the app store appears to be unavailable. Please try again later.", true);
                        break;
                    case PurchaseResult.PaymentNotAllowed:
                        ShowToast("Payment does not appear to be enabled, please try again.", true);
                        break;
                    case PurchaseResult.PaymentInvalid:
                        ShowToast("Your payment appears to be invalid, please try again.", true);
                        break;
                    case PurchaseResult.ServiceUnavailable:
                        ShowToast("Connection error, please try again.", true);
                        break;
                    case PurchaseResult.GeneralError:
                        ShowToast("Unknown error, please try again.", true);
                        break;
                    case PurchaseResult.AlreadyOwned:
                        // An item that is already owned is handled by running the restore command,
                        // which shows its own toast.
                        RestorePurchaseCommand.Execute();
                        break;
                }

                // Reached by every result except Purchased; the restart event fires only if the
                // ads flag is true at this point.
                if (SettingsService.IsDisabledAds)
                {
                    RestartAppEvent?.Invoke(this, EventArgs.Empty);
                }
            }
        });
        #endregion

        #region Properties
        public bool IsNightMode
        {
            get => SettingsService.IsNightMode;
            // Changing the theme saves it and then raises the restart event.
            set
            {
                SettingsService.IsNightMode = value;
                RestartAppEvent?.Invoke(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Derives the icon from SelectedGender: both names present gives "ic_gender", no "Male"
        /// gives "ic_female" (also when the list is empty), otherwise "ic_male".
        /// </summary>
        public string GenderIcon
        {
            get
            {
                return SettingsService.SelectedGender.Contains(Gender.Male.ToString()) && SettingsService.SelectedGender.Contains(Gender.Female.ToString()) ? "ic_gender"
                    : !SettingsService.SelectedGender.Contains(Gender.Male.ToString()) ? "ic_female"
                    : "ic_male";
            }
        }
        #endregion
    }
}
