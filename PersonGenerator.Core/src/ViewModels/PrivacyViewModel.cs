/*
 * Drives the privacy consent screen. One command opens the policy page in the browser view, and
 * ContinueCommand moves on to the main screen only after IsPrivacyPolicyConfirmed is true.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;

namespace PersonGenerator.Core.ViewModels;

public class PrivacyViewModel : BaseViewModel
{
    public PrivacyViewModel(ILoggerFactory logProvider, IMvxNavigationService navigationService) : base(logProvider, navigationService)
    {
    }

    private IMvxAsyncCommand _showPrivacyPolicyCommand;
    public IMvxAsyncCommand ShowPrivacyPolicyCommand
    {
        get => _showPrivacyPolicyCommand ?? (_showPrivacyPolicyCommand = new MvxAsyncCommand(async () =>
        {
            logger.LogTrace($"{TAG}.ShowPrivacyPolicyCommand");

            // The single dictionary entry pairs the page address with its title; the dark page is
            // chosen when SettingsService.IsNightMode is set.
            await NavigationService.Navigate<BrowserViewModel, Dictionary<string, string>>(new Dictionary<string, string>
            {
                { SettingsService.IsNightMode ? "https://www.privacy-host.example/apps/person-generator/privacy-policy-dark.html" : "https://www.privacy-host.example/apps/person-generator/privacy-policy.html", "Privacy Policy" }
            });
        }));
    }

    private IMvxAsyncCommand _continueCommand;
    public IMvxAsyncCommand ContinueCommand
    {
        get => _continueCommand ?? (_continueCommand = new MvxAsyncCommand(async () =>
        {
            logger.LogTrace($"{TAG}.ContinueCommand");

            if (!IsPrivacyPolicyConfirmed)
            {
                popupService.ShowToast("Please approve the privacy policy to continue", false);
                return;
            }

            // Stored before navigating, so UpdateViewModel sends later runs straight to the main
            // screen; Constants.ClearBackStackBundle goes with the navigation.
            SettingsService.IsPrivacyConfirmed = true;
            await NavigationService.Navigate<MainViewModel>(Constants.ClearBackStackBundle);
        }));
    }

    private bool _isPrivacyPolicyConfirmed;
    public bool IsPrivacyPolicyConfirmed
    {
        get => _isPrivacyPolicyConfirmed;
        set => SetProperty(ref _isPrivacyPolicyConfirmed, value);
    }
}
