/*
 * Loads one app-open ad and shows it full screen when the app process comes to the foreground. The
 * manager observes the process lifecycle, so OnStart runs when the app starts or returns from the
 * background. The loaded ad and the showing flag are static, so every instance shares them.
 * Showing uses the activity tracked by BaseAdManager. When no ad can be shown, a new load is
 * started so that a later call may succeed.
 */
using Android.Gms.Ads;
using Android.Gms.Ads.AppOpen;
using AndroidX.Lifecycle;
using Google.Ads.Mediation.Admob;
using Microsoft.Extensions.Logging;
using MvvmCross;
using Com.Applovin.Mediation.Adapters;
using Com.Vungle.Warren;
using Com.Google.Ads.Mediation.Vungle;
using PersonGenerator.Core;
using PersonGenerator.Droid.Listeners;

namespace PersonGenerator.Droid.Common;

public class AppOpenAdManager : BaseAdManager, ILifecycleObserver
{
    private const string TAG = "AppOpenManager";

    public static bool IsShowingAd { get; set; }
    public static AppOpenAd? AppOpenAd { get; set; }
    public bool IsAdAvailable => AppOpenAd != null;

    public AppOpenAdManager(MainApplication mainApplication) : base(mainApplication)
    {
        ProcessLifecycleOwner.Get().Lifecycle.AddObserver(this);
    }

    /// <summary>
    /// Returns false when an ad is already held, since no load starts and neither event will be
    /// raised. Returns true when a load was started, and the callback then receives both events.
    /// </summary>
    public bool FetchAdUpdateView(EventHandler onAdLoadedEvent, EventHandler onAdFailedToLoadEvent)
    {
        _logger.LogTrace($"{TAG}.FetchAdUpdateView");
        
        if (IsAdAvailable)
        {
            return false;
        }
        
        AppOpenAd.Load(
            _mainApplication,
            "YOUR_APP_OPEN_AD_UNIT_ID",
            GetAdRequest(),
            new MyAppOpenAdLoadCallback(onAdLoadedEvent, onAdFailedToLoadEvent));

        return true;
    }
    
    public void FetchAd()
    {
        _logger.LogTrace($"{TAG}.FetchAd");
        
        if (IsAdAvailable)
        {
            return;
        }
        
        AppOpenAd.Load(
            _mainApplication,
            "YOUR_APP_OPEN_AD_UNIT_ID",
            GetAdRequest(),
            new MyAppOpenAdLoadCallback());
    }

    /// <summary>
    /// Returns true only when the ad was handed to Show. When continueEvent is given, it goes to
    /// the full-screen callback so the caller can go on once the ad is done.
    /// </summary>
    public bool ShowAdIfAvailable(EventHandler? continueEvent = null)
    {
        _logger.LogTrace($"{TAG}.ShowAdIfAvailable");
        
        if (!IsShowingAd && IsAdAvailable)
        {
            _logger.LogInformation($"{TAG}.Will show ad.");
            
            if (continueEvent != null)
            {
                AppOpenAd!.FullScreenContentCallback = new FullScreenOpenAppContentCallback(this, continueEvent);
            }
            else
            {
                AppOpenAd!.FullScreenContentCallback = new FullScreenOpenAppContentCallback(this);
            }
       
            // Needs a started or resumed activity; currentActivity is null once the current
            // activity is destroyed.
            AppOpenAd.Show(currentActivity!);
            
            return true;
        }
            
        _logger.LogInformation($"{TAG}.Can not show ad.");
        FetchAd();

        return false;
    }

    [Lifecycle.Event.OnStart]
    [Java.Interop.Export()] 
    public void OnStart()
    {
        _logger.LogTrace($"{TAG}.OnStart");
        
        // The app-open ad is kept from following an interstitial too closely. For example, if the
        // last interstitial was shown at 10:00, no app-open ad is shown on a start before 10:02 by
        // UtcNow.
        if(SettingsService.LastInterstitialDisplayDate.AddMinutes(2) <= DateTime.UtcNow)
            ShowAdIfAvailable();
    }
}
