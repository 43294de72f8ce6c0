/*
 * Portrait activity that shows the view model's title with an up arrow and loads its Url in a
 * WebView.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Webkit;
using CheeseBind;
using Serilog;

using PersonGenerator.Core.ViewModels;

namespace PersonGenerator.Droid.Views {
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]
    public class BrowserActivity : BaseActivity<BrowserViewModel> {

        [BindView(Resource.Id.web_view)]
        WebView webView;

        protected override void OnCreate(Bundle bundle) {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.activity_browser);
            // Field binding has to follow SetContentView, because the web_view id only exists once
            // the layout is set.
            Cheeseknife.Bind(this);

            SetToolbar(ViewModel.BrowserTitle, true);
            webView.LoadUrl(ViewModel.Url);
            webView.SetWebViewClient(new WebViewClient());
        }
    }
}
