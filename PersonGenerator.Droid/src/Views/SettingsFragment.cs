/*
 * Settings tab that reacts to two view model events. A restart request recreates the host
 * activity, and an ad request shows an interstitial or continues directly. Both handlers are
 * subscribed in OnCreate and removed in OnDestroy.
 */
using Android;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using CheeseBind;
using PersonGenerator.Core.ViewModels;
using PersonGenerator.Droid.Listeners;
using System;

namespace PersonGenerator.Droid.Views
{
    [MvvmCross.Platforms.Android.Presenters.Attributes.MvxTabLayoutPresentation(TabLayoutResourceId = Resource.Id.tab_layout,
    ViewPagerResourceId = Resource.Id.view_pager,
    ActivityHostViewModelType = typeof(MainViewModel))]
    [MvvmCross.Platforms.Android.Presenters.Attributes.MvxTabLayoutPresentation(TabLayoutResourceId = Resource.Id.tab_layout,
    ViewPagerResourceId = Resource.Id.view_pager,
    FragmentHostViewType = typeof(MainActivity))]
    [Register("SettingsFragment")]
    public class SettingsFragment : BaseFragment<SettingsViewModel>
    {
        private const int STORAGE_REQUEST_CODE = 1010;

        protected override int FragmentId
        {
            get
            {
                return Resource.Layout.fragment_settings;
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ViewModel.RestartAppEvent += RestartAppEvent_Handler;
            ViewModel.ShowAdEvent += ShowAdEvent_Handler;
        }

        public override void OnDestroy()
        {
            ViewModel.RestartAppEvent -= RestartAppEvent_Handler;
            ViewModel.ShowAdEvent -= ShowAdEvent_Handler;

            base.OnDestroy();
        }

        private void RestartAppEvent_Handler(object sender, EventArgs e)
        {
            // Recreating the activity rebuilds it and its tab fragments, so values read during
            // creation are picked up again.
            Activity.Recreate();
        }

        private void ShowAdEvent_Handler(object sender, EventArgs e)
        {
            Activity.RunOnUiThread(() =>
            {
                // Same fallback as the other tabs: if no interstitial is shown, ContinueCommand
                // runs at once.
                if (!MainApplication.InterstitialAdManager.ShowAdIfAvailable(new FullScreenContentCallback(ViewModel.ContinueCommand)))
                {
                    ViewModel.ContinueCommand.Execute();
                }
            });
        }
    }
}
