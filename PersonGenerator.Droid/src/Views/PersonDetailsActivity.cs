/*
 * Shows a person's details screen bound to PersonDetailsViewModel, with three tab image buttons
 * over three recycler views and a favourite toggle in the toolbar menu. OnCreate binds the views,
 * registers the activity as its own menu provider and subscribes to two view model events;
 * OnDestroy undoes these in reverse, so the handlers don't outlive the activity. The tab event
 * recolours the buttons to mark the selected tab, and the ad event hands ContinueCommand to an
 * interstitial ad callback or runs it directly when no ad is shown.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.View;
using CheeseBind;
using Microsoft.Extensions.Logging;
using PersonGenerator.Core;
using PersonGenerator.Core.ViewModels;
using PersonGenerator.Droid.Services;
using System;

namespace PersonGenerator.Droid.Views
{
    /// <summary>
    /// SingleTop reuses an instance already at the top of the task instead of stacking a second
    /// details screen.
    /// </summary>
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]
    public class PersonDetailsActivity : BaseActivity<PersonDetailsViewModel>, IMenuProvider
    {
        /// <summary>
        /// Cheeseknife fills these fields during Bind; they are unset before OnCreate reaches that
        /// call.
        /// </summary>
        [BindView(Resource.Id.userImageButton)]
        ImageButton userImageButton;
        [BindView(Resource.Id.emailImageButton)]
        ImageButton emailImageButton;
        [BindView(Resource.Id.locationImageButton)]
        ImageButton locationImageButton;
        [BindView(Resource.Id.recyclerView_1)]
        MvvmCross.DroidX.RecyclerView.MvxRecyclerView userDataRecyclerView;
        [BindView(Resource.Id.recyclerView_2)]
        MvvmCross.DroidX.RecyclerView.MvxRecyclerView emailDataRecyclerView;
        [BindView(Resource.Id.recyclerView_3)]
        MvvmCross.DroidX.RecyclerView.MvxRecyclerView locationDataRecyclerView;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.PersonDetailsActivity);
            // Must follow SetContentView, because binding looks up these ids in the inflated
            // layout.
            Cheeseknife.Bind(this);
            SetToolbar("Personal details", true);

            AddMenuProvider(this);

            OptimizeRecyclerView(userDataRecyclerView);
            OptimizeRecyclerView(emailDataRecyclerView);
            OptimizeRecyclerView(locationDataRecyclerView);

            // Subscribed only after binding, since the tab handler touches the bound buttons.
            ViewModel.RefreshTabButtonsEvent += RefreshTabButtonsEvent_Handler;
            ViewModel.ShowAdEvent += ShowAdEvent_Handler;
        }

        protected override void OnDestroy()
        {
            RemoveMenuProvider(this);

            ViewModel.ShowAdEvent -= ShowAdEvent_Handler;
            ViewModel.RefreshTabButtonsEvent -= RefreshTabButtonsEvent_Handler;

            base.OnDestroy();
        }

        public void OnCreateMenu(IMenu menu, MenuInflater inflater)
        {
            Log.Debug(TAG, "OnCreateMenu");

            try
            {
                inflater.Inflate(Resource.Menu.person_details, menu);
                // The icon mirrors the current favourite flag: red when set, grey otherwise.
                var color = ViewModel.Model.IsFavorite ? Android.Graphics.Color.Red : Android.Graphics.Color.Gray;
                // FindItem returns null when the menu has no favourite item, and ?. then passes a
                // null icon instead of throwing.
                AndroidHelper.SetColorFilter(menu.FindItem(Resource.Id.action_favorite)?.Icon, color);
            }
            catch (Exception ex)
            {
                // Failures go both to logcat and to the view model's logger; the menu is left as
                // far as it got.
                Log.Error(TAG, ex.Message);
                ViewModel.logger.LogError(ex.Message);
            }
        }

        public bool OnMenuItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.action_favorite)
            {
                // The state is toggled first, so the colour below reflects the new value.
                ViewModel.UpdateFavoriteState();
                AndroidHelper.SetColorFilter(item.Icon, ViewModel.Model.IsFavorite ? Android.Graphics.Color.Red : Android.Graphics.Color.Gray);
                return true;
            }

            // False lets other handlers process items this activity does not own.
            return false;
        }

        private void RefreshTabButtonsEvent_Handler(object sender, ButtonEventArgs e)
        {
            // All three buttons are reset to a transparent background and a theme tint before one
            // is highlighted, so only a single tab ever looks selected.
            userImageButton.SetBackgroundColor(Android.Graphics.Color.Transparent);
            emailImageButton.SetBackgroundColor(Android.Graphics.Color.Transparent);
            locationImageButton.SetBackgroundColor(Android.Graphics.Color.Transparent);

            // Night mode picks nightModeColor, otherwise normalModeColor; the same colour serves
            // as the idle tint and the selected background.
            int imageResource = SettingsService.IsNightMode ? Resource.Color.nightModeColor : Resource.Color.normalModeColor;
            userImageButton.SetColorFilter(new(AndroidX.Core.Content.ContextCompat.GetColor(this, imageResource)));
            emailImageButton.SetColorFilter(new(AndroidX.Core.Content.ContextCompat.GetColor(this, imageResource)));
            locationImageButton.SetColorFilter(new(AndroidX.Core.Content.ContextCompat.GetColor(this, imageResource)));

            // The chosen button is inverted to a theme-coloured background with a white icon; a
            // value matching no case leaves all three in the reset state.
            switch (e.TabButton)
            {
                case TabButton.userButton:
                    userImageButton.SetBackgroundColor(new(AndroidX.Core.Content.ContextCompat.GetColor(this, imageResource)));
                    userImageButton.SetColorFilter(Android.Graphics.Color.White);
                    break;

                case TabButton.emailButton:
                    emailImageButton.SetBackgroundColor(new(AndroidX.Core.Content.ContextCompat.GetColor(this, imageResource)));
                    emailImageButton.SetColorFilter(Android.Graphics.Color.White);
                    break;

                case TabButton.locationButton:
                    locationImageButton.SetBackgroundColor(new(AndroidX.Core.Content.ContextCompat.GetColor(this, imageResource)));
                    locationImageButton.SetColorFilter(Android.Graphics.Color.White);
                    break;
            }
        }

        private void ShowAdEvent_Handler(object sender, EventArgs e)
        {
            // The work runs on the UI thread whichever thread raised the event.
            RunOnUiThread(() =>
            {
                // When ShowAdIfAvailable returns false no ad took over, so ContinueCommand runs at
                // once; otherwise the command is handed to the ad callback.
                if (!MainApplication.InterstitialAdManager.ShowAdIfAvailable(new Listeners.FullScreenContentCallback(ViewModel.ContinueCommand)))
                    ViewModel.ContinueCommand.Execute();
            });
        }
    }
}
