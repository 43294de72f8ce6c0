/*
 * Base class for the ad managers. It registers itself for activity lifecycle callbacks so it
 * always holds the most recently started or resumed activity, which subclasses need in order to
 * show full-screen ads. It also builds the ad request that all the managers use, carrying the
 * stored consent setting to AdMob, AppLovin and Vungle.
 */
using Android.App;
using Android.Gms.Ads;
using Android.OS;
using Google.Ads.Mediation.Admob;
using MvvmCross;
using Microsoft.Extensions.Logging;
using PersonGenerator.Core;
using Com.Applovin.Mediation.Adapters;
using Com.Vungle.Warren;
using Com.Google.Ads.Mediation.Vungle;
using Com.Applovin.Sdk;

namespace PersonGenerator.Droid.Common;

public class BaseAdManager : Java.Lang.Object, Application.IActivityLifecycleCallbacks
{
    protected readonly ILogger _logger;
    protected MainApplication _mainApplication;
    /// <summary>
    /// Null until an activity starts, and null again after that activity is destroyed.
    /// </summary>
    protected Activity? currentActivity;
        
    public BaseAdManager(MainApplication mainApplication)
    {
        var loggerFactory = Mvx.IoCProvider.Resolve<ILoggerFactory>();
        _logger = loggerFactory.CreateLogger(GetType().Name);
        
        _mainApplication = mainApplication;
        _mainApplication.RegisterActivityLifecycleCallbacks(this);
    }
    
    public void OnActivityCreated(Activity activity, Bundle? savedInstanceState)
    {
            
    }

    public void OnActivityPaused(Activity activity)
    {
            
    }

    public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
    {
            
    }

    public void OnActivityStopped(Activity activity)
    {
            
    }

    public void OnActivityDestroyed(Activity activity)
    {
        // Only the current activity's own destruction clears the reference; it is set again on the
        // next start or resume.
        if (currentActivity == activity)
        {
            currentActivity = null;
        }
    }

    public void OnActivityResumed(Activity activity)
    {
        currentActivity = activity;
    }

    public void OnActivityStarted(Activity activity)
    {
        currentActivity = activity;
    }
    
    /// <summary>
    /// Each call also pushes the consent setting to AppLovin and Vungle. An Npa of "0" means
    /// consent was given, and any other value opts out. The same extras bundle goes to all three
    /// mediation adapters.
    /// </summary>
    public static AdRequest GetAdRequest()
    {
        var extras = new Bundle();
        extras.PutString("npa", SettingsService.Npa);

        AppLovinPrivacySettings.SetHasUserConsent(SettingsService.Npa == "0", Android.App.Application.Context);
        Vungle.UpdateConsentStatus(SettingsService.Npa == "0" ? Vungle.Consent.OptedIn : Vungle.Consent.OptedOut, "1.0.0");
        
        return new AdRequest.Builder()
            .AddNetworkExtrasBundle(Java.Lang.Class.FromType(typeof(AdMobAdapter)), extras)
            .AddNetworkExtrasBundle(Java.Lang.Class.FromType(typeof(AppLovinMediationAdapter)), extras)
            .AddNetworkExtrasBundle(Java.Lang.Class.FromType(typeof(VungleMediationAdapter)), extras)
            .Build();
    }
}
