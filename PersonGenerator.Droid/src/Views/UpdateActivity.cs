/*
 * Launch screen that checks for a store update before the app moves on. If an immediate update is
 * available and allowed, the update flow starts, and its return leads to Continue. If there is no
 * update, the check fails, or setup throws, Continue is called directly. Continue fetches an
 * app-open ad, and the loaded and failed events either show the ad or call the view model's
 * Continue. If the fetch returns false, it waits two seconds and then tries to show an ad or
 * continues.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using Microsoft.Extensions.Logging;
using Xamarin.Google.Android.Play.Core.AppUpdate;
using Xamarin.Google.Android.Play.Core.Install.Model;
using PersonGenerator.Core.ViewModels;
using PersonGenerator.Droid.Common;
using PersonGenerator.Droid.Listeners;
using System;
using System.Threading.Tasks;

namespace PersonGenerator.Droid.Views
{
    [Activity(Theme = "@style/AppTheme", MainLauncher = true,
        ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    public class UpdateActivity : BaseActivity<UpdateViewModel>, Xamarin.Google.Android.Play.Core.Tasks.IOnSuccessListener, Xamarin.Google.Android.Play.Core.Tasks.IOnFailureListener
    {
        /// <summary>
        /// Matched in OnActivityResult; any result code for this request, including cancel, leads
        /// to Continue.
        /// </summary>
        private const int UPDATE_REQUEST_CODE = 1155;

        private IAppUpdateManager appUpdateManager;
        /// <summary>
        /// These events are passed to the app-open ad manager as callbacks; their handlers are
        /// attached in OnCreate.
        /// </summary>
        public EventHandler OnAdLoadedEvent { get; set; }
        public EventHandler OnAdFailedToLoadEvent { get; set; }

        protected override void OnActivityResult(int requestCode, Result resultCode, Android.Content.Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (requestCode == UPDATE_REQUEST_CODE)
            {
                Continue();
            }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.activity_update);

            OnAdLoadedEvent += OnAdLoadedEvent_Handler;
            OnAdFailedToLoadEvent += OnAdFailedToLoadEvent_Handler;

            try
            {
                // If creating the manager or querying update info throws, the launch goes on as if
                // no update were available.
                appUpdateManager = AppUpdateManagerFactory.Create(this);
                var appUpdateInfoTask = appUpdateManager.AppUpdateInfo;
                appUpdateInfoTask.AddOnSuccessListener(this);
                appUpdateInfoTask.AddOnFailureListener(this);
            }
            catch (Exception e)
            {
                Log.Error(TAG, e.Message);
                Continue();
            }
        }

        /// <summary>
        /// The base method is not called, so the back button is only logged and does not close this
        /// screen.
        /// </summary>
        public override void OnBackPressed()
        {
            logger.LogTrace("OnBackPressed");
        }

        private void OnAdLoadedEvent_Handler(object sender, EventArgs e)
        {
            logger.LogTrace("OnAdLoadedEvent_Handler");
            // If no ad can be shown, the app continues at once. Otherwise the failure event is
            // handed to the ad manager.
            if (!MainApplication.AppOpenAdManager.ShowAdIfAvailable(OnAdFailedToLoadEvent))
            {
                ViewModel.Continue();
            }
        }

        private void OnAdFailedToLoadEvent_Handler(object sender, EventArgs e)
        {
            logger.LogTrace("OnAdFailedToLoadEvent_Handler");
            ViewModel.Continue();
        }

        private void Continue()
        {
            logger.LogTrace(TAG + ".Continue");
            // If the fetch returns false, a delay runs on the thread pool for 2000 ms. The code
            // then returns to the UI thread to show an ad or continue.
            if (!MainApplication.AppOpenAdManager.FetchAdUpdateView(OnAdLoadedEvent, OnAdFailedToLoadEvent))
            {
                Task.Run(async () =>
                {
                    await Task.Delay(2000);
                    RunOnUiThread(() =>
                    {
                        if (!MainApplication.AppOpenAdManager.ShowAdIfAvailable(OnAdFailedToLoadEvent))
                        {
                            ViewModel.Continue();
                        }
                    });
                });
            }
        }

        public void OnSuccess(Java.Lang.Object appUpdateInfo)
        {
            logger.LogTrace(TAG + ".OnSuccess");

            // Any other object type is ignored, and Continue is not called from here.
            if (appUpdateInfo is AppUpdateInfo info)
            {
                if (info.UpdateAvailability() == UpdateAvailability.UpdateAvailable
                  && info.IsUpdateTypeAllowed(AppUpdateType.Immediate))
                {
                    // Starts the immediate update flow; its result comes back through
                    // OnActivityResult with UPDATE_REQUEST_CODE.
                    appUpdateManager.StartUpdateFlowForResult(info, AppUpdateType.Immediate, this, UPDATE_REQUEST_CODE);
                }
                else
                {
                    Continue();
                }
            }
        }

        public void OnFailure(Java.Lang.Exception ex)
        {
            logger.LogTrace(TAG + ".OnFailure", ex);
            logger.LogError(ex, "");
            // A failed update check still moves on, so launch is not held up by the update query.
            Continue();
        }
    }
}
