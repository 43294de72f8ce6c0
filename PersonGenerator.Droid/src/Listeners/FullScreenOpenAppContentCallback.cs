/*
 * Follows an app-open ad while it is full screen. Showing sets AppOpenAdManager.IsShowingAd and
 * records the display time in the same LastInterstitialDisplayDate setting used by interstitials.
 * Dismissal clears the static ad and flag, asks the manager instance to fetch the next ad, then
 * raises ContinueEvent. A show failure only logs and raises ContinueEvent, so the caller moves on
 * whether or not the ad appeared.
 */
using Android.Gms.Ads;
using Microsoft.Extensions.Logging;
using MvvmCross;
using PersonGenerator.Droid.Common;
using System;

namespace PersonGenerator.Droid.Listeners
{
    public class FullScreenOpenAppContentCallback : Android.Gms.Ads.FullScreenContentCallback
    {
        private readonly string TAG = "FullScreenOpenAppContentCallback";
        private readonly ILogger _logger;
        private readonly AppOpenAdManager _appOpenManager;

        public EventHandler ContinueEvent { get; set; }

        public FullScreenOpenAppContentCallback(AppOpenAdManager appOpenManager)
        {
            ILoggerFactory loggerFactory = Mvx.IoCProvider.Resolve<ILoggerFactory>();
            _logger = loggerFactory.CreateLogger(GetType().Name);

            _appOpenManager = appOpenManager;
        }

        /// <summary>
        /// Chains to the first constructor so the logger and manager are set before the handler is
        /// stored.
        /// </summary>
        public FullScreenOpenAppContentCallback(AppOpenAdManager appOpenManager, EventHandler continueEvent)
            : this(appOpenManager)
        {
            ContinueEvent = continueEvent;
        }

        public override void OnAdDismissedFullScreenContent()
        {
            base.OnAdDismissedFullScreenContent();

            _logger.LogInformation(TAG + ".OnAdDismissedFullScreenContent");

            // The slot is cleared before FetchAd runs, so a new ad that MyAppOpenAdLoadCallback
            // puts into this same static slot is not wiped by this line.
            AppOpenAdManager.AppOpenAd = null;
            AppOpenAdManager.IsShowingAd = false;
            _appOpenManager.FetchAd();

            // Raised last, after the next fetch has been started.
            ContinueEvent?.Invoke(this, EventArgs.Empty);
        }

        public override void OnAdFailedToShowFullScreenContent(AdError adError)
        {
            base.OnAdFailedToShowFullScreenContent(adError);

            var exception = new Exception(TAG + ".OnAdFailedToShowFullScreenContent: " + adError.Message);
            _logger.LogError(exception, "");

            ContinueEvent?.Invoke(this, EventArgs.Empty);
        }

        public override void OnAdShowedFullScreenContent()
        {
            base.OnAdShowedFullScreenContent();

            _logger.LogInformation(TAG + ".OnAdShowedFullScreenContent");

            // Shares the interstitial timestamp, so an app-open display counts as the most recent
            // full-screen ad.
            Core.SettingsService.LastInterstitialDisplayDate = DateTime.UtcNow;
            AppOpenAdManager.IsShowingAd = true;
        }
    }
}
