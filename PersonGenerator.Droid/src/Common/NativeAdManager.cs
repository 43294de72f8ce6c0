/*
 * Keeps a pool of up to five native ads and hands them out in turn. FetchAds asks for just enough
 * ads to fill the pool on a background task, and each loaded ad is appended to Ads. GetAd cycles
 * through the pool. CachedAds pins an ad to an item id, so a recycled view can show the same ad
 * again.
 */
using Android.Gms.Ads;
using Android.Gms.Ads.NativeAd;
using Google.Ads.Mediation.Admob;
using Microsoft.Extensions.Logging;
using MvvmCross;
using PersonGenerator.Core;
using Com.Applovin.Mediation.Adapters;
using Com.Vungle.Warren;
using Com.Google.Ads.Mediation.Vungle;
using Android.Content;
using Android.OS;

namespace PersonGenerator.Droid.Common;

public class NativeAdManager : BaseAdManager, NativeAd.IOnNativeAdLoadedListener
{
    /// <summary>
    /// Next pool slot to hand out; it wraps to 0 when it passes the end.
    /// </summary>
    private int index = 0;
    
    public List<NativeAd> Ads { get; set; } = new List<NativeAd>();
    public Dictionary<Guid, NativeAd> CachedAds { get; set; } = new Dictionary<Guid, NativeAd>();
    private const string TAG = "NativeAdManager";

    public NativeAdManager(MainApplication mainApplication) : base(mainApplication)
    {
        
    }

    public void FetchAds()
    {
        Task.Run(() =>
        {
            // Requests only the shortfall: with 3 ads held, 2 are asked for. Ads are never
            // removed, so a full pool stops further loading.
            if (!SettingsService.IsDisabledAds && Ads.Count < 5)
            {
                new AdLoader.Builder(_mainApplication, "YOUR_NATIVE_AD_UNIT_ID")
                    .ForNativeAd(this)                
                    .WithAdListener(new MyAdListener(_logger))
                    .WithNativeAdOptions(new NativeAdOptions.Builder().Build())
                    .Build().LoadAds(GetAdRequest(), 5 - Ads.Count);
            }
        });
    }

    public NativeAd? GetAd()
    {
        _logger.LogTrace($"{TAG}.GetAd");
        
        // Example with 3 ads: index 3 wraps to 0, Ads[0] is returned and index becomes 1. With an
        // empty pool, index is set to 0 and the next check returns null.
        if (index > Ads.Count - 1)
        {
            index = 0;
        }
        
        if (Ads.Count - 1 < index)
        {
            return null;
        }
        
        return Ads[index++];
    }

    public void OnNativeAdLoaded(NativeAd nativeAd)
    {
        Ads.Add(nativeAd);
    }
    
    private class MyAdListener : Android.Gms.Ads.AdListener
    {
        protected readonly ILogger _logger;
        private const string TAG = "NativeAdManager.MyAdListener";
        
        public MyAdListener(ILogger logger)
        {
            _logger = logger;
        }
        
        public override void OnAdFailedToLoad(Android.Gms.Ads.LoadAdError loadAdError)
        {
            base.OnAdFailedToLoad(loadAdError);

            _logger.LogInformation($"{TAG}.{nameof(OnAdFailedToLoad)}", loadAdError);
        }
    }
}
