// Stands in for the mediation adapters (AdMob, AppLovin, Vungle) and Google's native ad templates.
using Android.Content;
using Android.Gms.Ads.NativeAd;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Widget;

namespace Google.Ads.Mediation.Admob { public class AdMobAdapter { } }
namespace Com.Applovin.Mediation.Adapters { public class AppLovinMediationAdapter { } }
namespace Com.Google.Ads.Mediation.Vungle { public class VungleMediationAdapter { } }

namespace Com.Applovin.Sdk
{
    public static class AppLovinPrivacySettings
    {
        /// <summary>
        /// Empty in this stub, so the consent is dropped; the AppLovin SDK records it.
        /// </summary>
        public static void SetHasUserConsent(bool hasUserConsent, Context context) { }
    }
}

namespace Com.Vungle.Warren
{
    public class Vungle
    {
        public enum Consent { OptedIn, OptedOut }
        /// <summary>
        /// Empty here too; the Vungle SDK records this consent status.
        /// </summary>
        public static void UpdateConsentStatus(Consent status, string consentMessageVersion) { }
    }
}

namespace Com.Google.Android.Ads.NativeTemplates
{
    /// <summary>The template view layouts inflate; it keeps its ad so the device's screen can show it.</summary>
    public class TemplateView : FrameLayout
    {
        public TemplateView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public NativeTemplateStyle Styles { get; private set; }
        public NativeAd NativeAd { get; private set; }
        public void SetStyles(NativeTemplateStyle styles) => Styles = styles;
        public void SetNativeAd(NativeAd nativeAd) => NativeAd = nativeAd;
    }

    public class NativeTemplateStyle
    {
        public ColorDrawable MainBackgroundColor { get; private set; }

        public class Builder
        {
            private readonly NativeTemplateStyle style = new();
            public Builder WithMainBackgroundColor(ColorDrawable color) { style.MainBackgroundColor = color; return this; }
            public NativeTemplateStyle Build() => style;
        }
    }
}
