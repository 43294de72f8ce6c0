// Stands in for Google Mobile Ads' core (com.google.android.gms.ads): every load succeeds with a blank ad.
using Android.Content;
using Android.Gms.Ads.Initialization;
using Android.OS;
using Android.Widget;

namespace Android.Gms.Ads
{
    /// <summary>Posts to the UI thread, where the SDK calls back.</summary>
    internal static class AdsThread
    {
        public static void Post(Action action) => new Handler(Looper.MainLooper).Post(action);

        /// <summary>A blank full-screen ad: it shows, and closes at once.</summary>
        public static void Show(string format, FullScreenContentCallback callback)
        {
            Console.WriteLine($"ad: {format} shown");
            callback?.OnAdShowedFullScreenContent();
            Post(() => callback?.OnAdDismissedFullScreenContent());
        }

        /// <summary>Calls the app's own public OnAdLoaded(ad), as the Java side's registered method does.</summary>
        public static void DeliverLoaded(object callback, object ad) => Post(() =>
            callback.GetType().GetMethod("OnAdLoaded", new[] { ad.GetType() })
                ?.Invoke(callback, System.Reflection.BindingFlags.DoNotWrapExceptions, null, new[] { ad }, null));
    }

    public static class MobileAds
    {
        /// <summary>
        /// Calls back at once, before returning; the real SDK calls back later, once the adapters
        /// have started.
        /// </summary>
        public static void Initialize(Context context, IOnInitializationCompleteListener listener) =>
            listener?.OnInitializationComplete(new Status());

        public static void OpenAdInspector(Context context, IOnAdInspectorClosedListener listener)
        {
            Console.WriteLine("ad: ad inspector shown");
            AdsThread.Post(() => listener?.OnAdInspectorClosed(null));
        }

        private sealed class Status : IInitializationStatus { }
    }

    public interface IOnAdInspectorClosedListener { void OnAdInspectorClosed(AdInspectorError error); }

    public class AdError : Java.Lang.Object
    {
        public AdError(string message) { Message = message; }
        public string Message { get; }
    }

    public class LoadAdError : AdError { public LoadAdError(string message) : base(message) { } }

    public class AdInspectorError : AdError { public AdInspectorError(string message) : base(message) { } }

    public class AdRequest
    {
        public class Builder
        {
            /// <summary>
            /// Both arguments are ignored; the real builder keeps the extras for that adapter's
            /// requests.
            /// </summary>
            public Builder AddNetworkExtrasBundle(Java.Lang.Class adapterClass, Bundle networkExtras) => this;
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdSize
    {
        public AdSize(int width, int height) { Width = width; Height = height; }
        public int Width { get; }
        /// <summary>
        /// Adaptive banner heights come from a stub formula, 15% of the width kept within 50 to 90:
        /// width 360 gives 54 and width 700 gives 90, while the real SDK derives the height from
        /// the device.
        /// </summary>
        public int Height { get; }

        /// <summary>Anchored adaptive banners are 50 to 90 dp high.</summary>
        public static AdSize GetCurrentOrientationAnchoredAdaptiveBannerAdSize(Context context, int width) =>
            new AdSize(width, Math.Clamp(width * 15 / 100, 50, 90));
    }

    public abstract class AdListener : Java.Lang.Object
    {
        public virtual void OnAdClicked() { }
        public virtual void OnAdLoaded() { }
        public virtual void OnAdFailedToLoad(LoadAdError loadAdError) { }
    }

    public abstract class FullScreenContentCallback : Java.Lang.Object
    {
        public virtual void OnAdDismissedFullScreenContent() { }
        public virtual void OnAdFailedToShowFullScreenContent(AdError adError) { }
        public virtual void OnAdShowedFullScreenContent() { }
    }

    /// <summary>A banner view; its load gives a blank ad.</summary>
    public class AdView : FrameLayout
    {
        public AdView(Context context) : base(context) { }
        public string AdUnitId { get; set; }
        public AdSize AdSize { get; set; }
        public AdListener AdListener { get; set; }

        public void LoadAd(AdRequest request) => AdsThread.Post(() =>
        {
            Console.WriteLine("ad: banner loaded");
            AdListener?.OnAdLoaded();
        });
    }

    public class AdLoader
    {
        private readonly NativeAd.NativeAd.IOnNativeAdLoadedListener listener;
        private AdLoader(NativeAd.NativeAd.IOnNativeAdLoadedListener listener) { this.listener = listener; }

        public void LoadAds(AdRequest request, int maxNumberOfAds) => AdsThread.Post(() =>
        {
            for (var i = 0; i < maxNumberOfAds; i++) listener?.OnNativeAdLoaded(new NativeAd.NativeAd());
        });

        public class Builder
        {
            private NativeAd.NativeAd.IOnNativeAdLoadedListener listener;
            public Builder(Context context, string adUnitId) { }
            public Builder ForNativeAd(NativeAd.NativeAd.IOnNativeAdLoadedListener onNativeAdLoadedListener) { listener = onNativeAdLoadedListener; return this; }
            /// <summary>
            /// The listener is dropped here; the real loader reports load events to it.
            /// </summary>
            public Builder WithAdListener(AdListener adListener) => this;
            public Builder WithNativeAdOptions(NativeAd.NativeAdOptions options) => this;
            public AdLoader Build() => new AdLoader(listener);
        }
    }
}

namespace Android.Gms.Ads.Initialization
{
    public interface IOnInitializationCompleteListener { void OnInitializationComplete(IInitializationStatus p0); }
    public interface IInitializationStatus { }
}

// MainApplication only imports these two namespaces; each needs a type for its using to compile.
namespace Android.Gms.Ads.FullScreenContent { internal class Placeholder { } }
namespace Android.Gms.Ads.Rewarded { internal class Placeholder { } }
