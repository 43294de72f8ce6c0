/*
 * MvvmCross bootstrap for the Android app. It adds the view assemblies for the RecyclerView and
 * SwipeRefreshLayout widgets, registers platform services in IoC, adds two custom binding targets
 * and loads three plugins. It also routes logging through Serilog to logcat and Crashlytics, and
 * supplies a presenter that can clear the back stack. Where an override extends the framework's
 * default, it calls the base first so the defaults exist before the additions.
 */
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.DroidX;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Platforms.Android.Core;
using System.Reflection;
using System.Collections.Generic;
using MvvmCross.Plugin;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Plugin.Color.Platforms.Android;
using MvvmCross.Plugin.Visibility.Platforms.Android;
using PersonGenerator.Droid.Bindings;
using PersonGenerator.Droid.Services;
using PersonGenerator.Core;
using PersonGenerator.Core.Services;
using PersonGenerator.Droid.Views;
using Microsoft.Extensions.Logging;
using Serilog;
using Serilog.Extensions.Logging;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.ViewModels;
using Android.OS;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Widget;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Plugin.Messenger;

namespace PersonGenerator.Droid {
    public class Setup : MvxAndroidSetup<Core.App> {

        protected override IEnumerable<Assembly> AndroidViewAssemblies {
            get {
                // Adding these assemblies lets layout inflation resolve the MvvmCross RecyclerView
                // and SwipeRefreshLayout widgets by name.
                return new List<Assembly>(base.AndroidViewAssemblies) {
                    typeof(MvxRecyclerView).Assembly,
                    typeof(MvxSwipeRefreshLayout).Assembly,
                };
            }
        }

        protected override void InitializeFirstChance(IMvxIoCProvider iocProvider) {
            base.InitializeFirstChance(iocProvider);

            // RegisterType builds a new instance on each resolve, unlike the singleton below,
            // which is one shared instance.
            Mvx.IoCProvider.RegisterType<IPopupService, PopupService>();
            Mvx.IoCProvider.RegisterType<IHelperService, HelperService>();
            Mvx.IoCProvider.RegisterType<IDatabaseService, DatabaseService>();
            Mvx.IoCProvider.RegisterType<ICsvService, CsvService>();
            Mvx.IoCProvider.RegisterSingleton<MvvmCross.Platforms.Android.Views.IMvxSingleViewModelCache>(new OverrideSingleViewModelCache());//fix bug of memory leak
        }

        protected override void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry) {
            base.FillTargetFactories(registry);

            // Makes TintColor and NativeAd usable as binding target names in layouts, on ImageView
            // and FrameLayout respectively.
            registry.RegisterCustomBindingFactory<ImageView>("TintColor", (view) => new TintColorMvxTargetBinding(view));
            registry.RegisterCustomBindingFactory<FrameLayout>("NativeAd", (view) => new MyNativeAdViewBinding(view));
        }

		public override void LoadPlugins(IMvxPluginManager pluginManager) {
            base.LoadPlugins(pluginManager);

            // The true argument forces the plugin to load even if it was not discovered
            // automatically.
            pluginManager.EnsurePluginLoaded<MvvmCross.Plugin.Visibility.Platforms.Android.Plugin>(true);//https://github.com/MvvmCross/MvvmCross-Community-Plugins/tree/main/src/MvvmCross.Plugin.Visibility.Platforms
            pluginManager.EnsurePluginLoaded<MvvmCross.Plugin.Messenger.Plugin>(true);
            pluginManager.EnsurePluginLoaded<MvvmCross.Plugin.Color.Platforms.Android.Plugin>(true);
        }

        protected override ILoggerProvider CreateLogProvider() {
            return new SerilogLoggerProvider();
        }

        protected override ILoggerFactory CreateLogFactory() {
            var crashlyticsLogger = new CrashlyticsLogger(null);

            // Debug is the minimum level, so Verbose events reach neither logcat nor the
            // Crashlytics sink.
            Serilog.Log.Logger = new Serilog.LoggerConfiguration()
               .MinimumLevel.Debug()
               .WriteTo.AndroidLog()
               .WriteTo.Sink(crashlyticsLogger)
               .CreateLogger();
            // The factory is created without its own logger, so it writes through the static
            // Log.Logger assigned above, and that assignment must come first.
            return new SerilogLoggerFactory();
        }

        protected override MvvmCross.Platforms.Android.Presenters.IMvxAndroidViewPresenter CreateViewPresenter() {
            return new CustomViewPresenter(this.AndroidViewAssemblies);
        }

        #region Custom Presenter

        private class CustomViewPresenter : MvxAndroidViewPresenter {
            public CustomViewPresenter(IEnumerable<Assembly> androidViewAssemblies) : base(androidViewAssemblies) {
            }

            protected override Android.Content.Intent CreateIntentForRequest(MvxViewModelRequest request) {
                var intent = base.CreateIntentForRequest(request);

                // Check if we need to clear the back stack
                if (request.PresentationValues != null
                    && request.PresentationValues.ContainsKey("ClearBackStack")
                    && request.PresentationValues["ClearBackStack"] == "True") {
                    // This branch runs only when ClearBackStack maps to the exact string "True";
                    // "true" or a missing key leaves the base intent unchanged. Together these
                    // flags make the target the only activity in a fresh task, so pressing Back
                    // from it leaves the app.
                    intent.AddFlags(Android.Content.ActivityFlags.ClearTop); // Clear all activities above the target activity
                    intent.AddFlags(Android.Content.ActivityFlags.NewTask); // Start the target activity in a new task
                    intent.AddFlags(Android.Content.ActivityFlags.ClearTask); // Clear all tasks 
                }

                return intent;
            }
        }
        #endregion
    }
}
