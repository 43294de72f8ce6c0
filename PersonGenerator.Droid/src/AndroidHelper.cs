/*
 * Static helpers that pick the app theme from the night-mode setting, tint drawables in a way that
 * works on both old and new Android versions, and size the adaptive banner ad from the screen
 * width.
 */
using Android.Content;
using Android.Gms.Ads;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;

using PersonGenerator.Core;

namespace PersonGenerator.Droid
{
    public class AndroidHelper {
        #region Public Methods

        public static void SetTheme(Context context) {
            // The theme is the night or day style resource; a zero id is skipped, which leaves the
            // context's current theme as it is.
            int theme = GetCurrentTheme();
            if (theme != 0)
                context.SetTheme(theme);
        }

        public static int GetCurrentTheme() {
            if (SettingsService.IsNightMode)
                return Resource.Style.Theme_App_Night;
            else
                return Resource.Style.Theme_App;
        }

        public static void SetColorFilter(Drawable drawable, Color color) {
            // API 29 and up use BlendModeColorFilter, and older versions fall back to the
            // PorterDuff overload. A null drawable does nothing on either path.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Q) {
                drawable?.SetColorFilter(new BlendModeColorFilter(color, BlendMode.SrcAtop));
            }
            else {
                drawable?.SetColorFilter(color, PorterDuff.Mode.SrcAtop);
            }
        }

        public static AdSize GetAdSize(Context context) {
            // Determine the screen width (less decorations) to use for the ad width.
            int adWidthPixels = context.Resources.DisplayMetrics.WidthPixels;

            float density = context.Resources.DisplayMetrics.Density;
            // Converts pixels to dp and truncates the result: 1080 px at density 2.625 gives
            // 411.43, so the ad width is 411 dp.
            var adWidth = (int)(adWidthPixels / density);

            return AdSize.GetCurrentOrientationAnchoredAdaptiveBannerAdSize(context, adWidth);
        }

        #endregion
    }
}
