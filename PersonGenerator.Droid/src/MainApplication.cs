using Android.App;
using Android.Gms.Ads;
using Android.Gms.Ads.FullScreenContent;
using Android.Gms.Ads.Initialization;
using Android.Gms.Ads.Rewarded;

using AndroidX.AppCompat.App;

using MvvmCross.Platforms.Android.Views;

using PersonGenerator.Droid.Common;

namespace PersonGenerator.Droid {
    [Application]
    public class MainApplication : MvxAndroidApplication<PersonGenerator.Droid.Setup, PersonGenerator.Core.App>, IOnInitializationCompleteListener  {

        #region Constructors

        public MainApplication() {

        }

        public MainApplication(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) {

        }
        #endregion

        public override void OnCreate() {
            base.OnCreate();

            // Dialogs need the application context, so this runs before any view can show a popup.
            Acr.UserDialogs.UserDialogs.Init(this);

            // Google recommends to call this method at app start time
            // This method initializes the Mobile Ads SDK and loads ads based on the SDK's configuration.
            // To improve ad loading performance, you should call this method as early as possible in your app's lifecycle, preferably in Application.onCreate().
            // This method is thread safe and only executes once per app process despite multiple calls.
            MobileAds.Initialize(this, this);

            //On app start we will load ad because when funcion will be activate, then it will start reload new ad
            AppOpenAdManager = new AppOpenAdManager(this);
            // The managers are static and created before any activity starts, because
            // BaseActivity.OnResume calls them with no null check.
            InterstitialAdManager = new InterstitialAdManager(this);
            NativeAdManager = new NativeAdManager(this);
        }

        public void OnInitializationComplete(IInitializationStatus p0) {

        }

        #region Properties

        public static AppOpenAdManager AppOpenAdManager { get; set; }
        public static InterstitialAdManager InterstitialAdManager { get; set; }
        public static NativeAdManager NativeAdManager { get; set; }


        #endregion
    }
}
