using System;

using Android.Runtime;
using Android.Gms.Ads.Interstitial;

/*
 * The same fix as FixedAppOpenAdLoadCallback, for interstitial ads: InterstitialAdLoadCallback has an
 * OnAdLoaded method that the binding does not resolve, so this class registers onAdLoaded manually.
 */
namespace Android.Gms.Ads.Hack {
    /// <summary>
    /// Base for interstitial load callbacks: subclasses override OnAdLoaded here, because this class
    /// registers the Java onAdLoaded method itself instead of relying on the inherited binding.
    /// </summary>
    public abstract class FixedInterstitialAdLoadCallback : InterstitialAdLoadCallback
    {
        private static Delegate cb_onAdLoaded;

        [Register("onAdLoaded", "(Lcom/google/android/gms/ads/interstitial/InterstitialAd;)V", "GetOnAdLoadedHandler")]
        public virtual void OnAdLoaded(InterstitialAd interstitialAd){
        }

        private static Delegate GetOnAdLoadedHandler() {
            if (cb_onAdLoaded == null)
                cb_onAdLoaded = JNINativeWrapper.CreateDelegate(new Action<IntPtr, IntPtr, IntPtr>(n_onAdLoaded));
            return cb_onAdLoaded;
        }

        private static void n_onAdLoaded(IntPtr jnienv, IntPtr native__this, IntPtr native_p0) {
            var callback = Java.Lang.Object.GetObject<FixedInterstitialAdLoadCallback>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var interstitialAd = Java.Lang.Object.GetObject<InterstitialAd>(native_p0, JniHandleOwnership.DoNotTransfer);
            callback.OnAdLoaded(interstitialAd);
        }
    }
}
