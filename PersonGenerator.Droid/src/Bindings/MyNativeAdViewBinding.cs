using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target;
using Microsoft.Extensions.Logging;
using MvvmCross;
using System;
using Microsoft.Maui.ApplicationModel;
using PersonGenerator.Droid.Common;

namespace PersonGenerator.Droid.Bindings;

/// <summary>
/// One-way binding that puts a native ad into a list item's frame, keyed by the item id so recycled
/// views show the same ad again.
/// </summary>
public class MyNativeAdViewBinding : MvxTargetBinding<FrameLayout, Guid>
{
    private const string TAG = "MyNativeAdViewBinding";
    private readonly ILogger _logger;

    public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

    public MyNativeAdViewBinding(FrameLayout target) : base(target)
    {
        var loggerFactory = Mvx.IoCProvider.Resolve<ILoggerFactory>();
        _logger = loggerFactory.CreateLogger(GetType().Name);
    }

    protected override void SetValue(Guid uuid)
    {
        // An empty id means there is no item to bind, so the frame is left as it is.
        if (uuid == Guid.Empty)
        {
            return;
        }
        
        try
        {
            // Shown again here, as a recycled frame may have been hidden while the pool was empty.
            Target.Visibility = Android.Views.ViewStates.Visible;

            // An empty frame takes a new ad from the pool unless this id already has one cached.
            if(Target.ChildCount == 0 && !MainApplication.NativeAdManager.CachedAds.ContainsKey(uuid))
            {
                var ad = MainApplication.NativeAdManager.GetAd();
                if (ad != null)
                {
                    MainApplication.NativeAdManager.CachedAds.Add(uuid, ad);
                    Target.RemoveAllViews();
                    Target.AddView(new MyNativeAdView(Platform.CurrentActivity!, ad));
                }
                else
                {
                    // Hidden when the pool is empty, until the frame is bound again.
                    Target.Visibility = Android.Views.ViewStates.Gone;
                }
            }
            else if (MainApplication.NativeAdManager.CachedAds.ContainsKey(uuid))
            {
                // A recycled or new frame gets this id's own ad again, not the ad of its earlier
                // item.
                Target.RemoveAllViews();
                Target.AddView(new MyNativeAdView(Platform.CurrentActivity!, 
                    MainApplication.NativeAdManager.CachedAds[uuid]));
            }
            else
            {
                var ad = MainApplication.NativeAdManager.GetAd();
                if (ad != null)
                {
                    MainApplication.NativeAdManager.CachedAds.Add(uuid, ad);
                    Target.RemoveAllViews();
                    Target.AddView(new MyNativeAdView(Platform.CurrentActivity!, ad));
                }
                else
                {
                    Target.Visibility = Android.Views.ViewStates.Gone;
                }
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "");
        }
    }
}
