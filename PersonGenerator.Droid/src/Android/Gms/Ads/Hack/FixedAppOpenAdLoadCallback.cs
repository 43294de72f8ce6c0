using System;

using Android.App;
using Android.Runtime;
using Android.Gms.Ads.AppOpen;

/*
 * Jar.resolve description:
 *  This is problem where class inherit from a generic class doesn't resolve override method properly
 *		and cause "java.lang.AbstractMethodError: abstract method not implemented" crash.
 *		In this case AppOpenAdLoadCallback have OnAdLoaded method but calling it cause this crash
 *		title: Xamarin #64416
 *  solution: Creating a fix class that registers OnAdLoaded manually 
 */
namespace Android.Gms.Ads.Hack {
    /// <summary>
    /// Base for app-open load callbacks: subclasses override OnAdLoaded here, because this class
    /// registers the Java onAdLoaded method itself instead of relying on the inherited binding.
    /// </summary>
    public abstract class FixedAppOpenAdLoadCallback : AppOpenAd.AppOpenAdLoadCallback
    {
        private static Delegate cb_onAdLoaded;

        /// <summary>
        /// The JNI signature must match the Java method exactly; the third argument names the
        /// static connector that the runtime calls to get the native handler.
        /// </summary>
        [Register("onAdLoaded", "(Lcom/google/android/gms/ads/appopen/AppOpenAd;)V", "GetOnAdLoadedHandler")]
        public virtual void OnAdLoaded(AppOpenAd appOpenAd){
        }

        private static Delegate GetOnAdLoadedHandler() {
            // The delegate is built once and held in a static field, so later lookups reuse it and
            // it stays alive.
            if (cb_onAdLoaded == null)
                cb_onAdLoaded = JNINativeWrapper.CreateDelegate(new Action<IntPtr, IntPtr, IntPtr>(n_onAdLoaded));
            return cb_onAdLoaded;
        }

        private static void n_onAdLoaded(IntPtr jnienv, IntPtr native__this, IntPtr native_p0) {
            // DoNotTransfer leaves the JNI references owned by the Java caller; the wrappers do
            // not release them.
            var callback = Java.Lang.Object.GetObject<FixedAppOpenAdLoadCallback>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var appOpenAd = Java.Lang.Object.GetObject<AppOpenAd>(native_p0, JniHandleOwnership.DoNotTransfer);
            callback.OnAdLoaded(appOpenAd);
        }
    }
}
