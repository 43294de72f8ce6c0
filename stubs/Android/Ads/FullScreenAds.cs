// Stands in for Google Mobile Ads' app-open, interstitial and native ad formats: each load gives a blank ad that shows and closes at once.
using Android.App;
using Android.Content;

namespace Android.Gms.Ads.AppOpen
{
    public class AppOpenAd : Java.Lang.Object
    {
        public FullScreenContentCallback FullScreenContentCallback { get; set; }

        public static void Load(Context context, string adUnitId, AdRequest request, AppOpenAdLoadCallback loadCallback) =>
            AdsThread.DeliverLoaded(loadCallback, new AppOpenAd());

        public void Show(Activity activity) => AdsThread.Show("app open", FullScreenContentCallback);

        /// <summary>OnAdLoaded(AppOpenAd) is declared by the app's subclass and reached by reflection.</summary>
        public abstract class AppOpenAdLoadCallback : Java.Lang.Object
        {
            public virtual void OnAdFailedToLoad(LoadAdError loadAdError) { }
        }
    }
}

namespace Android.Gms.Ads.Interstitial
{
    public class InterstitialAd : Java.Lang.Object
    {
        public FullScreenContentCallback FullScreenContentCallback { get; set; }

        public static void Load(Context context, string adUnitId, AdRequest request, InterstitialAdLoadCallback loadCallback) =>
            AdsThread.DeliverLoaded(loadCallback, new InterstitialAd());

        public void Show(Activity activity) => AdsThread.Show("interstitial", FullScreenContentCallback);
    }

    /// <summary>OnAdLoaded(InterstitialAd) is declared by the app's subclass and reached by reflection.</summary>
    public abstract class InterstitialAdLoadCallback : Java.Lang.Object
    {
        public virtual void OnAdFailedToLoad(LoadAdError loadAdError) { }
    }
}

namespace Android.Gms.Ads.NativeAd
{
    /// <summary>A blank native ad.</summary>
    public class NativeAd : Java.Lang.Object
    {
        public interface IOnNativeAdLoadedListener { void OnNativeAdLoaded(NativeAd nativeAd); }
    }

    public class NativeAdOptions
    {
        public class Builder { public NativeAdOptions Build() => new NativeAdOptions(); }
    }
}
