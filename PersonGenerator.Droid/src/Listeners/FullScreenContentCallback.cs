/*
 * Follows an interstitial ad while it is full screen. Showing sets the static
 * InterstitialAdManager.IsShowingAd flag and records the UTC display time in settings. Dismissal
 * clears the stored ad and the flag. Both dismissal and a show failure execute the command given
 * at construction, so the caller's flow continues either way.
 */
using Android.Gms.Ads;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Commands;
using PersonGenerator.Droid.Common;
using System;

namespace PersonGenerator.Droid.Listeners
{
    public class FullScreenContentCallback : Android.Gms.Ads.FullScreenContentCallback
    {
        private const string TAG = "FullScreenContentCallback";
        private readonly ILogger _logger;
        private readonly IMvxCommand _command;

        public FullScreenContentCallback(IMvxCommand command)
        {
            ILoggerFactory loggerFactory = Mvx.IoCProvider.Resolve<ILoggerFactory>();
            _logger = loggerFactory.CreateLogger(GetType().Name);

            _command = command;
        }

        public override void OnAdDismissedFullScreenContent()
        {
            base.OnAdDismissedFullScreenContent();

            _logger.LogInformation(TAG + ".OnAdDismissedFullScreenContent");

            // The dismissed ad is dropped so it is not shown a second time.
            InterstitialAdManager.InterstitialAd = null;
            InterstitialAdManager.IsShowingAd = false;

            _command.Execute();
        }

        public override void OnAdFailedToShowFullScreenContent(AdError adError)
        {
            base.OnAdFailedToShowFullScreenContent(adError);

            var exception = new Exception(TAG + ".OnAdFailedToShowFullScreenContent: " + adError.Message);
            _logger.LogError(exception, "");

            // A show failure leaves the manager's ad and flag as they are and only continues the
            // flow.
            _command.Execute();
        }

        public override void OnAdShowedFullScreenContent()
        {
            base.OnAdShowedFullScreenContent();

            _logger.LogInformation(TAG + ".OnAdShowedFullScreenContent");

            InterstitialAdManager.IsShowingAd = true;
            // This timestamp is the one FullScreenOpenAppContentCallback also writes, so both ad
            // kinds share it.
            Core.SettingsService.LastInterstitialDisplayDate = DateTime.UtcNow;
        }
    }
}
