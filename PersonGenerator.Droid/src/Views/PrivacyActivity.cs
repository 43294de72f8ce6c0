/*
 * Portrait activity that shows the privacy layout and needs two Back presses to close.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;

using PersonGenerator.Core.ViewModels;

namespace PersonGenerator.Droid.Views {
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]
    public class PrivacyActivity : BaseActivity<PrivacyViewModel> {

        protected override void OnCreate(Bundle bundle) {
            // Set before base.OnCreate; BaseActivity reads it only in OnBackPressed.
            DoubleClickToCloseView = true;
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.activity_privacy);
        }
    }
}
