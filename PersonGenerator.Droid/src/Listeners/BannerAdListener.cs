/*
 * Reacts to banner ad events. It logs clicks, makes the banner view visible once an ad loads, and
 * on a failed load logs the error and schedules one retry a minute later. The retry waits on a
 * thread-pool task and posts the new load back to the UI thread through the activity. A retry that
 * fails raises the failure callback again, so retries repeat about once a minute while loads keep
 * failing and the device is online.
 */
using Android.Gms.Ads;
using Android.Views;
using Microsoft.Extensions.Logging;
using MvvmCross;
using System;
using System.Threading.Tasks;
using PersonGenerator.Droid.Common;
using Android.App;
using Microsoft.Maui.Networking;

namespace PersonGenerator.Droid.Listeners
{
    public class BannerAdListener : AdListener
    {
        private readonly ILogger _logger;
        private readonly AdView _banner;
        private readonly Activity _context;
        private readonly string TAG = "BannerAdListener";

        public BannerAdListener(AdView banner, Activity context)
        {
            ILoggerFactory loggerFactory = Mvx.IoCProvider.Resolve<ILoggerFactory>();
            _logger = loggerFactory.CreateLogger(GetType().Name);

            _banner = banner;
            _context = context;
        }

        public override void OnAdClicked()
        {
            base.OnAdClicked();
            _logger.LogInformation(TAG + ".OnAdClicked");
        }

        public override void OnAdLoaded()
        {
            base.OnAdLoaded();

            _logger.LogInformation(TAG + ".OnAdLoaded");

            // The banner is shown only after an ad has loaded, so it can stay hidden while empty.
            if (_banner.Visibility != ViewStates.Visible)
                _banner.Visibility = ViewStates.Visible;
        }

        public override void OnAdFailedToLoad(LoadAdError loadAdError)
        {
            base.OnAdFailedToLoad(loadAdError);

            var exception = new Exception(TAG + ".OnAdFailedToLoad: " + loadAdError.Message);
            _logger.LogError(exception, "");

            // Fire-and-forget: the task is discarded and any exception in it is swallowed by the
            // empty catch.
            _ = Task.Run(async () =>
            {
                try
                {
                    // Connectivity is checked once, before the delay; if offline at failure time
                    // no retry is scheduled at all.
                    if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                    {
                        await Task.Delay(TimeSpan.FromMinutes(1));
                        // LoadAd touches the view, so it must run on the UI thread rather than the
                        // pool thread that waited.
                        _context.RunOnUiThread(() => _banner.LoadAd(BaseAdManager.GetAdRequest()));
                    }
                }
                catch { }
            });
        }
    }
}
