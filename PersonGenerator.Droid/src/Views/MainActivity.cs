/*
 * Hosts the three tabs in a view pager with swiping turned off, driven by bottom navigation. A tap
 * flows from the navigation item to SetCurrentItem and then to OnPageSelected, which sets the
 * toolbar title and checks the matching item. When ads are enabled, it also shows a banner, and on
 * resume it may ask for a store review. The favorites CSV is written in OnActivityResult after the
 * user picks a file. It reads FavoriteFragment.Instance, so the favorites view must have been
 * created by then.
 */
using Android.App;
using Android.Content.PM;
using Android.Gms.Ads;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.ViewPager.Widget;
using CheeseBind;
using Google.Android.Material.BottomNavigation;
using Google.Android.Material.Navigation;
using Microsoft.Extensions.Logging;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using PersonGenerator.Core;
using PersonGenerator.Core.Models;
using PersonGenerator.Core.ViewModels;
using PersonGenerator.Droid.Common;
using PersonGenerator.Droid.Listeners;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;

namespace PersonGenerator.Droid.Views
{
    [MvxActivityPresentation]
    [Activity(Theme = "@style/AppTheme",
        ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    public class MainActivity : BaseActivity<MainViewModel>, ViewPager.IOnPageChangeListener,
        NavigationBarView.IOnItemSelectedListener
    {
        /// <summary>
        /// Matched in OnActivityResult to recognise the result of the create-file request.
        /// </summary>
        public const int CREATE_FILE_REQUEST_CODE = 12;

        /// <summary>
        /// Assigned at the end of OnCreate, so it is null until the activity is fully set up.
        /// </summary>
        public static MainActivity Instance { get; set; }
        private AdView adView;

        [BindView(Resource.Id.view_pager)]
        private CustomViewPager viewPager;

        [BindView(Resource.Id.menu_navigation)]
        public BottomNavigationView bottomNavigation;

        [BindView(Resource.Id.coordinator_layout)]
        public CoordinatorLayout coordinatorLayout;

        [BindView(Resource.Id.ad_view_container)]
        private FrameLayout bannerContainer;
        public ConsentManager ConsentManager { get; set; }

        protected override void OnCreate(Bundle bundle)
        {
            DoubleClickToCloseView = true;
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.activity_main);
            Cheeseknife.Bind(this);
            ViewModel.ShowInitialViewModelsCommand.Execute();
            // With three tabs, a limit of 3 keeps every page alive when switching, so no tab's
            // fragment is torn down and rebuilt.
            viewPager.OffscreenPageLimit = 3;
            // Swiping is off, so pages change only through the bottom navigation.
            viewPager.SetPagingEnabled(false);
            viewPager.AddOnPageChangeListener(this);
            bottomNavigation.SetOnItemSelectedListener(this);

            // When ads are disabled, no consent manager or banner is created, and ConsentManager
            // stays null.
            if (!SettingsService.IsDisabledAds)
            {
                ConsentManager = new ConsentManager(this);
                ConsentManager.RequestConsentInfoUpdate();
                SetBannerAd(bannerContainer, ref adView);
            }

            Instance = this;
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Android.Content.Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Cancelled results and other request codes are ignored. A matching OK result with no
            // URI, or one whose write throws, ends at the "Cannot create file." toast.
            if (resultCode == Result.Ok && requestCode == CREATE_FILE_REQUEST_CODE)
            {
                if (data.Data != null)
                {
                    try
                    {
                        // Opens the document the user chose for writing ("w") through the content
                        // resolver; a null descriptor also falls through to the failure toast.
                        var documentFile = ContentResolver.OpenFileDescriptor(data.Data, "w");

                        if (documentFile != null)
                        {
                            var outputStream = new Java.IO.FileOutputStream(documentFile.FileDescriptor);

                            try
                            {
                                var csv = new List<string>();
                                // The header columns are PersonCsv's property names, joined with
                                // commas in the order TypeDescriptor returns them.
                                var properties = TypeDescriptor.GetProperties(typeof(PersonCsv)).OfType<PropertyDescriptor>();
                                var header = String.Join(",", properties.ToList().Select(x => x.Name));
                                csv.Add(header);

                                var list = FavoriteFragment.Instance.ViewModel.Results.Select(x=>x.Person).Select(x => new PersonCsv(x)).ToList();
                                // Each row is built by splitting the header back into names and
                                // reading each property by reflection, so values line up with the
                                // header columns. For example, properties Name and Age give
                                // "Name,Age" and then "Ann,30". Null values become empty fields.
                                var newLines = list.Select(row => string.Join(",", header.Split(',').Select(a => row.GetType().GetProperty(a).GetValue(row))));
                                csv.AddRange(newLines);

                                foreach (var line in csv)
                                {
                                    // Encoded as UTF-8, so names with accents or other scripts stay intact.
                                    outputStream.Write(System.Text.Encoding.UTF8.GetBytes(line));
                                    outputStream.Write(System.Text.Encoding.UTF8.GetBytes("\n"));
                                }
                            }
                            finally
                            {
                                // Closed even when writing fails, so the data written is flushed
                                // and no handle is left open.
                                outputStream.Close();
                                documentFile.Close();
                            }

                            // On success, the toast is shown and the method returns, skipping the
                            // failure toast below.
                            ViewModel.ShowToast("File has been successfully saved in downloads folder.", true);
                            return;
                        }
                    }
                    catch (Exception e)
                    {
                        // The exception is only logged at debug level; control then falls through
                        // to the failure toast.
                        Log.Debug(TAG, e.Message);
                    }
                }

                ViewModel.ShowToast("Cannot create file.", false);
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            RequestReview();
        }

        /// <summary>
        /// Maps each navigation item to page 0, 1 or 2, and the page change then triggers
        /// OnPageSelected. It returns true even for unknown ids, so the tapped item is shown as
        /// selected.
        /// </summary>
        public bool OnNavigationItemSelected(IMenuItem menuItem)
        {
            switch (menuItem.ItemId)
            {
                case Resource.Id.tab_generator:
                    viewPager.SetCurrentItem(0, false);
                    break;
                case Resource.Id.tab_favorite:
                    viewPager.SetCurrentItem(1, false);
                    break;
                case Resource.Id.tab_settings:
                    viewPager.SetCurrentItem(2, false);
                    break;
            }
            return true;
        }

        public void OnPageScrollStateChanged(int state)
        {
        }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
        }

        /// <summary>
        /// Page positions must match the order of the bottom menu items, because the same index
        /// checks the navigation item. A position outside 0–2 leaves the title unchanged.
        /// </summary>
        public void OnPageSelected(int position)
        {
            switch (position)
            {
                case 0:
                    SetToolbar("Generator", false);
                    break;
                case 1:
                    SetToolbar("Favorite", false);
                    break;
                case 2:
                    SetToolbar("Settings", false);
                    break;
            }
            bottomNavigation.Menu.GetItem(position).SetChecked(true);
        }

        /// <summary>
        /// Creates the banner, adds it to the container, sizes it with AndroidHelper, attaches the
        /// listener and starts loading. The ref parameter stores the new view back in the adView
        /// field.
        /// </summary>
        protected void SetBannerAd(FrameLayout bannerContainer, ref AdView adView)
        {
            logger.LogTrace(TAG + ".SetBannerAd");

            adView = new AdView(this);
            adView.AdUnitId = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";
            bannerContainer.AddView(adView);
            adView.AdSize = AndroidHelper.GetAdSize(this);
            adView.AdListener = new BannerAdListener(adView, this);
            adView.LoadAd(BaseAdManager.GetAdRequest());
        }

        private void RequestReview()
        {
            // Prompts at most once per calendar day and only after more than 10 runs. For example,
            // with 11 runs and a stored date of yesterday, the prompt is shown and today's time is
            // saved. A second resume today then fails the "earlier than today" check.
            if (SettingsService.LastRequestReviewDate < DateTime.Today && SettingsService.AppRunCount > 10)
            {
                SettingsService.LastRequestReviewDate = DateTime.Now;
                Plugin.StoreReview.CrossStoreReview.Current.RequestReview(false);
            }
        }
    }
}
