/*
 * Receives the result of an interstitial load and writes it into InterstitialAdManager's static
 * state. On success the ad is stored so IsAdAvailable becomes true. On both outcomes IsAdLoading
 * is cleared, which lets FetchAd start another load.
 */
using Android.Gms.Ads;
using Android.Gms.Ads.Hack;
using Android.Gms.Ads.Interstitial;
using Android.OS;
using Google.Ads.Mediation.Admob;
using Microsoft.Extensions.Logging;
using MvvmCross;
using PersonGenerator.Core;
using Com.Applovin.Mediation.Adapters;
using Com.Vungle.Warren;
using Com.Google.Ads.Mediation.Vungle;

namespace PersonGenerator.Droid.Common;

public class MyInterstitialAdLoadCallback : FixedInterstitialAdLoadCallback
{
    private readonly string TAG = "MyInterstitialAdLoadCallback";
    private readonly ILogger _logger;
    
    public MyInterstitialAdLoadCallback()
    {
        var loggerFactory = Mvx.IoCProvider.Resolve<ILoggerFactory>();
        _logger = loggerFactory.CreateLogger(GetType().Name);
    }
    
    public override void OnAdLoaded(InterstitialAd interstitialAd)
    {
        base.OnAdLoaded(interstitialAd);
        _logger.LogInformation($"{TAG}.OnAdLoaded");
        
        InterstitialAdManager.InterstitialAd = interstitialAd;
        // Cleared only after the ad is stored, so a FetchAd call in between sees either the
        // loading mark or the ad.
        InterstitialAdManager.IsAdLoading = false;
    }

    public override void OnAdFailedToLoad(LoadAdError loadAdError)
    {
        base.OnAdFailedToLoad(loadAdError);
        var exception = new Exception($"{TAG}.OnAdFailedToLoad: " + loadAdError.Message);
        _logger.LogError(exception, "");
        
        // Without this reset, every later FetchAd would return early and no interstitial would
        // load again.
        InterstitialAdManager.IsAdLoading = false;
    }
}
