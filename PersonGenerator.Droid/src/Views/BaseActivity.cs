/*
 * Base for the app's MvvmCross activities. On creation it applies the theme and platform init, and
 * on every resume it refetches interstitial and native ads. It also styles the toolbar, routes the
 * toolbar's up arrow to Back, and can require two Back presses within two seconds to close.
 * BaseViewModel, logger and TAG give subclasses typed access to the view model's logger and a tag
 * taken from the runtime class name.
 */
using System.Threading.Tasks;

using Android.Gms.Ads;
using Android.OS;
using Android.Views;
using Android.Widget;

using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;

using Google.Android.Material.AppBar;

using Microsoft.Extensions.Logging;
using Microsoft.Maui.ApplicationModel;

using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;

using PersonGenerator.Core;
using PersonGenerator.Core.ViewModels;
using PersonGenerator.Droid.Common;

namespace PersonGenerator.Droid.Views {
    public abstract class BaseActivity<T> : MvxActivity<T> where T : class, IMvxViewModel {

        private bool _doubleBackToExitPressedOnce = false;

        #region Constructors

        public BaseViewModel BaseViewModel => this.ViewModel as BaseViewModel;
        public ILogger logger => BaseViewModel?.logger;
        public string TAG => GetType().Name;
        public bool DoubleClickToCloseView { get; set; }

        protected override void OnCreate(Bundle bundle) {
            AndroidHelper.SetTheme(this); //We need set theme before super.OnCreate
            base.OnCreate(bundle);

            Platform.Init(this, bundle);
        }

        protected override void OnResume() {
            base.OnResume();

            //https://stackoverflow.com/questions/26121721/reload-a-custom-fragment
            MainApplication.InterstitialAdManager.FetchAd();
            // This runs each time the activity returns to the foreground, so ads are refetched
            // after every navigation back to it. The managers are the static ones created in
            // MainApplication.OnCreate.
            MainApplication.NativeAdManager.FetchAds();
        }

        public override bool OnOptionsItemSelected(IMenuItem item) {
            BaseViewModel.logger.LogTrace(TAG + ".OnOptionsItemSelected", item.ItemId.ToString());


            // Home is the id of the up arrow, so the arrow takes the same path as the Back button,
            // including the double-press rule.
            if (item.ItemId == Android.Resource.Id.Home) {
                OnBackPressed();
                return true;
            }
            else
                return base.OnOptionsItemSelected(item);
        }

        public void SetToolbar(string title, bool isArrowVisible = false) {
            try {
                BaseViewModel.logger.LogTrace(TAG + ".SetToolbar");


                var toolbar = FindViewById<MaterialToolbar>(Resource.Id.toolbar);
                if (toolbar != null) {
                    SetSupportActionBar(toolbar);
                    SupportActionBar.SetDisplayHomeAsUpEnabled(isArrowVisible);
                    // Icons are white in night mode and primary_dark otherwise. Both the
                    // navigation and overflow icons get the tint, and the helper skips any null
                    // icon.
                    Android.Graphics.Color color = SettingsService.IsNightMode ?
                        new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.white)) :
                        new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.primary_dark));
                    AndroidHelper.SetColorFilter(toolbar.NavigationIcon, color);
                    AndroidHelper.SetColorFilter(toolbar.OverflowIcon, color);

                    SupportActionBar.SetDisplayShowTitleEnabled(false);
                    toolbar.Title = title;
                }
                else {
                    BaseViewModel.logger.LogError(TAG + " Toolbar is null");
                }
            }
            catch (System.Exception e) {
                // Errors are logged and swallowed, so toolbar setup cannot stop the activity from
                // being created.
                BaseViewModel.logger.LogError(e, "");
            }
        }

        public override void OnBackPressed() {
            BaseViewModel.logger.LogTrace(TAG + ".OnBackPressed");

            if (DoubleClickToCloseView)
                DoubleClickToClose();
            else
                base.OnBackPressed();
        }

        protected void OptimizeRecyclerView(RecyclerView recyclerView) {
            BaseViewModel.logger.LogTrace(TAG + ".OptimizeRecyclerView");

            // HasFixedSize tells RecyclerView that changes to its items do not resize it, and 20
            // offscreen item views are kept for reuse before recycling.
            recyclerView.HasFixedSize = true;
            recyclerView.SetItemViewCacheSize(20);
            recyclerView.SetLayoutManager(new SpeedyLinearLayoutManager(this, LinearLayoutManager.Vertical, false));
        }

        #endregion

        #region Private Methods

        private void DoubleClickToClose() {
            BaseViewModel.logger.LogError(TAG + ".DoubleClickToClose");

            // Example: Back at 0 s shows the toast, and Back at 1.5 s finishes the activity. A
            // press at 2.5 s shows the toast again, because the flag was reset at 2 s.
            if (_doubleBackToExitPressedOnce) {
                Finish();
                return;
            }

            this._doubleBackToExitPressedOnce = true;
            Toast.MakeText(this, "Press back again to exit", ToastLength.Short).Show();

            // The reset runs on a thread-pool task, so the flag is written off the UI thread.
            Task.Run(async () => {
                await Task.Delay(2000);
                _doubleBackToExitPressedOnce = false;
            });
        }

        private void Toolbar_LongClick(object sender, View.LongClickEventArgs e) {
            RunOnUiThread(() => {
                // Opens the Mobile Ads ad inspector, with the call posted to the UI thread.
                MobileAds.OpenAdInspector(ApplicationContext, null);
            });
        }
        #endregion
    }
}
