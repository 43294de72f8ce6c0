/*
 * Frame layout that inflates a native ad template layout into itself and hands the given NativeAd
 * to the template view, styled with a white background.
 */
using Android.Content;
using Android.Gms.Ads.NativeAd;
using Android.Graphics.Drawables;
using Android.Widget;
using Com.Google.Android.Ads.NativeTemplates;

namespace PersonGenerator.Droid
{
    public class MyNativeAdView : FrameLayout {
        public MyNativeAdView(Context context, NativeAd nativeAd) : base(context) {
            Init(nativeAd);
        }

        private void Init(NativeAd nativeAd) {
            var inflater = Context.GetSystemService(Context.LayoutInflaterService) as Android.Views.LayoutInflater;
            // Passing this view as the root attaches the layout and returns this frame, so the
            // cast yields the view itself.
            var frameLayout = inflater.Inflate(Resource.Layout.native_ad_1, this) as FrameLayout;

            var templateView = frameLayout.FindViewById<TemplateView>(Resource.Id.my_template);
            templateView.SetStyles(new NativeTemplateStyle.Builder().WithMainBackgroundColor(new ColorDrawable(Android.Graphics.Color.White)).Build());
            templateView.SetNativeAd(nativeAd);
        }
    }
}
