/*
 * Shows the saved-people tab as a recycler list with swipe-to-dismiss. While the tab is visible,
 * it adds a search, sort, filter, export and remove-all menu to the host activity. Search text
 * goes straight to the view model. The view model's delete and ad events come back through
 * handlers that post their work to the UI thread. Export checks for data and hands the current
 * people to the view model. MainActivity later writes the CSV by reading this fragment's results
 * through the static Instance, which is set once the view exists.
 */
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using CheeseBind;
using Microsoft.Extensions.Logging;
using MvvmCross.DroidX.RecyclerView;
using PersonGenerator.Core;
using PersonGenerator.Core.Models;
using PersonGenerator.Core.ViewModels;
using PersonGenerator.Droid.Common;
using PersonGenerator.Droid.Listeners;
using System;
using System.Linq;
using static AndroidX.AppCompat.Widget.SearchView;
using SearchView = AndroidX.AppCompat.Widget.SearchView;

namespace PersonGenerator.Droid.Views
{
    [MvvmCross.Platforms.Android.Presenters.Attributes.MvxTabLayoutPresentation(TabLayoutResourceId = Resource.Id.tab_layout,
    ViewPagerResourceId = Resource.Id.view_pager,
    ActivityHostViewModelType = typeof(MainViewModel))]
    [MvvmCross.Platforms.Android.Presenters.Attributes.MvxTabLayoutPresentation(TabLayoutResourceId = Resource.Id.tab_layout,
    ViewPagerResourceId = Resource.Id.view_pager,
    FragmentHostViewType = typeof(MainActivity))]
    [Register("FavoriteFragment")]
    public class FavoriteFragment : BaseFragment<FavoriteViewModel>, AndroidX.Core.View.IMenuProvider
    {
        private const int STORAGE_REQUEST_CODE = 1011;

        [BindView(Resource.Id.recycler_view)]
        MvxRecyclerView recyclerView;

        /// <summary>
        /// Set at the end of OnViewCreated and read by MainActivity when it writes the exported
        /// CSV, so it stays null until a favorites view has been created.
        /// </summary>
        public static FavoriteFragment Instance { get; set; }
        public SearchView searchView;

        protected override int FragmentId
        {
            get
            {
                return Resource.Layout.fragment_favorite;
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Subscribed in OnCreate and removed in OnDestroy, so the view model stops calling
            // back into a fragment that has been destroyed.
            ViewModel.DeleteItemEvent += DeleteItemEvent_Handler;
            ViewModel.ShowAdEvent += ShowAdEvent_Handler;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            OptimizeRecyclerView(recyclerView);

            // This runs here rather than in OnCreate because the recycler view only exists once
            // the fragment's view is created; the touch helper must be attached to that view.
            var touchHelper = new ItemTouchHelper(new SwipeToDismissTouchHelperCallback());
            touchHelper.AttachToRecyclerView(recyclerView);
            Instance = this;
        }

        /// <summary>
        /// Called by the host only while this fragment is registered as a menu provider (see
        /// UserVisibleHint). Any exception during inflation or styling is logged, and the menu may
        /// be left partly set up.
        /// </summary>
        public void OnCreateMenu(IMenu menu, MenuInflater inflater)
        {
            Log.Debug(TAG, "OnCreateMenu");
            try
            {
                inflater.Inflate(Resource.Menu.favorite_menu, menu);

                var actionViewItem = menu.FindItem(Resource.Id.menu_search);
                searchView = actionViewItem.ActionView.JavaCast<SearchView>();
                // Without this, the expanded search field is capped at the SearchView's default
                // width; int.MaxValue lets it span the toolbar.
                searchView.MaxWidth = int.MaxValue;
                searchView.QueryTextChange += SearchView_QueryTextChange;
                // hide keyboard on tap action
                searchView.ImeOptions = (int)ImeAction.Done;

                // The color follows the night-mode setting, so the search text, hint and both
                // icons below match the toolbar in either theme.
                var color = SettingsService.IsNightMode
                  ? new Android.Graphics.Color(AndroidX.Core.Content.ContextCompat.GetColor(Activity, Resource.Color.button_text_color_dark))
                  : new Android.Graphics.Color(AndroidX.Core.Content.ContextCompat.GetColor(Activity, Resource.Color.button_text_color_light));

                // These are inner children of the AppCompat SearchView; each lookup is
                // null-checked so a missing child is skipped instead of throwing.
                var searchTextView = (EditText)searchView.FindViewById(Resource.Id.search_src_text);
                if (searchTextView != null)
                {
                    searchTextView.SetTextColor(ColorStateList.ValueOf(color));
                    searchTextView.SetHintTextColor(ColorStateList.ValueOf(color));
                }

                var searchCloseIcon = (ImageView)searchView.FindViewById(Resource.Id.search_close_btn);
                if (searchCloseIcon != null)
                {
                    searchCloseIcon.SetColorFilter(color, PorterDuff.Mode.SrcAtop);
                }

                var icon = (ImageView)searchView.FindViewById(Resource.Id.search_mag_icon);
                if (icon != null)
                {
                    icon.SetColorFilter(color, PorterDuff.Mode.SrcAtop);
                }
            }
            catch (Exception e)
            {
                Log.Error(TAG, e.Message);
            }
        }

        /// <summary>
        /// Adds the menu provider when the tab becomes visible and removes it when it is hidden, so
        /// only the visible tab contributes menu items. With no activity attached, only the base
        /// flag is stored.
        /// </summary>
        public override bool UserVisibleHint
        {
            get => base.UserVisibleHint;
            set
            {
                if (Activity != null)
                {
                    if (value)
                    {
                        RequireActivity().AddMenuProvider(this);
                    }
                    else
                    {
                        RequireActivity().RemoveMenuProvider(this);
                    }
                }
                base.UserVisibleHint = value;
            }
        }

        /// <summary>
        /// Returning true marks the item as handled; false lets other menu providers or the
        /// activity handle ids this fragment does not own.
        /// </summary>
        public bool OnMenuItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.menu_sort:
                    ViewModel.ShowSortOptions();
                    return true;
                case Resource.Id.menu_filter:
                    ViewModel.ShowFilterOptions();
                    return true;
                case Resource.Id.menu_export:
                    ExportToCsv();
                    return true;
                case Resource.Id.menu_remove_all:
                    ViewModel.RemoveAll();
                    return true;
                default:
                    return false;
            }
        }

        public override void OnDestroy()
        {
            ViewModel.DeleteItemEvent -= DeleteItemEvent_Handler;
            ViewModel.ShowAdEvent -= ShowAdEvent_Handler;

            base.OnDestroy();
        }

        private void SearchView_QueryTextChange(object sender, QueryTextChangeEventArgs e)
        {
            // Every text change searches with the full current text, including an empty string
            // when the field is cleared.
            ViewModel.Search(e.NewText);
        }

        private void ExportToCsv()
        {
            // With no items, the user gets a toast and the view model's export is never called.
            if (ViewModel.IsNoAddedItems)
            {
                ViewModel.ShowToast("No data to export", false);
                logger.LogInformation(TAG + ".ExportToCsv", "No data to export");
                return;
            }

            // Only each result's Person is passed, so the export covers exactly what Results holds
            // at that moment.
            ViewModel.ExportToCsv(ViewModel.Results.Select(x => x.Person).ToList());
        }

        private void DeleteItemEvent_Handler(object sender, StringEventArgs e)
        {
            // The snackbar is posted to the UI thread because the handler works with the
            // activity's views.
            Activity.RunOnUiThread(() =>
            {
                // The snackbar is anchored to MainActivity's coordinator layout, so this cast
                // requires that host. It lasts 10 seconds (10 000 ms), and its Undo action calls
                // RestoreRemovedItem.
                ViewModel.ShowSnackbar((Activity as MainActivity).coordinatorLayout, e.Value + " has removed",
                (int)TimeSpan.FromSeconds(10).TotalMilliseconds, "Undo", () =>
                {
                    ViewModel.RestoreRemovedItem();
                });
            });
        }

        private void ShowAdEvent_Handler(object sender, EventArgs e)
        {
            Activity.RunOnUiThread(() =>
            {
                // If no interstitial is shown, ContinueCommand runs right away. Otherwise the
                // command is handed to the ad callback.
                if (!MainApplication.InterstitialAdManager.ShowAdIfAvailable(new FullScreenContentCallback(ViewModel.ContinueCommand)))
                {
                    ViewModel.ContinueCommand.Execute();
                }
            });
        }
    }
}
