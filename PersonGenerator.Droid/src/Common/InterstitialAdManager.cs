/*
 * Loads and shows one interstitial ad, using static state shared with its load callback. FetchAd
 * marks a load as in flight so that repeated calls do not start parallel loads. The callback
 * stores the ad and clears that mark. Showing needs a loaded ad, and a failed show starts a new
 * fetch.
 */
using Android.Gms.Ads.Interstitial;
using Microsoft.Extensions.Logging;
using MvvmCross;
using Microsoft.Maui.ApplicationModel;

namespace PersonGenerator.Droid.Common;

public class InterstitialAdManager : BaseAdManager
{
    private const string TAG = "InterstitialAdManager";

    public static bool IsShowingAd { get; set; }
    public static InterstitialAd? InterstitialAd { get; set; }
    public static bool IsAdAvailable => InterstitialAd != null;
    public static bool IsAdLoading { get; set; } = false;

    public InterstitialAdManager(MainApplication mainApplication) : base(mainApplication)
    {
        
    }

    public void FetchAd()
    {
        _logger.LogTrace($"{TAG}.FetchAd");
        
        // Returns early while an ad is held or a load is in flight; the load callback resets
        // IsAdLoading on both success and failure.
        if (IsAdAvailable || IsAdLoading)
        {
            return;
        }
        
        IsAdLoading = true;
        
        // Loads against Platform.CurrentActivity, while showing uses the activity tracked by the
        // base class.
        InterstitialAd.Load(
            Platform.CurrentActivity!,
            "YOUR_INTERSTITIAL_AD_UNIT_ID",
            GetAdRequest(),
            new MyInterstitialAdLoadCallback());
    }

    /// <summary>
    /// The caller supplies the full-screen callback. Returns true only when Show was called;
    /// otherwise a fetch is started for a later try.
    /// </summary>
    public bool ShowAdIfAvailable(Android.Gms.Ads.FullScreenContentCallback callback)
    {
        _logger.LogTrace($"{TAG}.ShowAdIfAvailable");
        
        if (!IsShowingAd && IsAdAvailable)
        {
            _logger.LogInformation($"{TAG}.Will show ad.");
            
            InterstitialAd!.FullScreenContentCallback = callback;
        
            InterstitialAd.Show(currentActivity!);
            
            return true;
        }
            
        _logger.LogInformation($"{TAG}.Can not show ad.");
        FetchAd();

        return false;
    }
}
