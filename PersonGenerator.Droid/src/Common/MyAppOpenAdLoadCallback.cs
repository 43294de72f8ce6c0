/*
 * Receives the result of an app-open ad load. On success it logs, puts the ad in the static
 * AppOpenAdManager.AppOpenAd slot and raises OnAdLoadedEvent. On failure it logs the load error's
 * message wrapped in an exception and raises OnAdFailedToLoadEvent. Both constructors resolve the
 * logger factory from the MvvmCross IoC container, so the container must be set up before an
 * instance is created.
 */
using Android.Gms.Ads;
using Android.Gms.Ads.AppOpen;
using Android.Gms.Ads.Hack;
using Microsoft.Extensions.Logging;
using MvvmCross;
using System;

namespace PersonGenerator.Droid.Common
{
    public class MyAppOpenAdLoadCallback : FixedAppOpenAdLoadCallback
    {
        private readonly string TAG = "MyAppOpenAdLoadCallback";
        private readonly ILogger _logger;

        public EventHandler OnAdLoadedEvent { get; set; }
        public EventHandler OnAdFailedToLoadEvent { get; set; }

        /// <summary>
        /// Leaves both event handlers null; a caller can assign them through the properties before
        /// the load completes.
        /// </summary>
        public MyAppOpenAdLoadCallback()
        {
            ILoggerFactory loggerFactory = Mvx.IoCProvider.Resolve<ILoggerFactory>();
            _logger = loggerFactory.CreateLogger(GetType().Name);
        }

        public MyAppOpenAdLoadCallback(EventHandler onAdLoadedEvent, EventHandler onAdFailedToLoadEvent)
        {
            ILoggerFactory loggerFactory = Mvx.IoCProvider.Resolve<ILoggerFactory>();
            _logger = loggerFactory.CreateLogger(GetType().Name);

            OnAdLoadedEvent = onAdLoadedEvent;
            OnAdFailedToLoadEvent = onAdFailedToLoadEvent;
        }

        public override void OnAdLoaded(AppOpenAd appOpenAd)
        {
            base.OnAdLoaded(appOpenAd);

            _logger.LogInformation(TAG + ".OnAdLoaded");

            // The ad goes into a static slot shared with FullScreenOpenAppContentCallback, which
            // sets it back to null once the ad is dismissed.
            AppOpenAdManager.AppOpenAd = appOpenAd;
            // Handlers are optional; with none assigned, the ad is still stored.
            OnAdLoadedEvent?.Invoke(this, EventArgs.Empty);
        }

        public override void OnAdFailedToLoad(LoadAdError loadAdError)
        {
            base.OnAdFailedToLoad(loadAdError);

            var exception = new Exception(TAG + ".OnAdFailedToLoad: " + loadAdError.Message);
            _logger.LogError(exception, "");

            OnAdFailedToLoadEvent?.Invoke(this, EventArgs.Empty);
        }
    }
}
