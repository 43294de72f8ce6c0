/*
 * A ViewPager whose swipe paging can be switched off. While it is disabled, both touch handling
 * and touch interception return false, so the pager neither consumes nor steals touches.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.ViewPager.Widget;

namespace PersonGenerator.Droid.Common;

public class CustomViewPager : ViewPager
{
    public bool IsEnabled { get; set; }

    public CustomViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
    {
        IsEnabled = true;
    }

    public override bool OnTouchEvent(MotionEvent e)
    {
        return IsEnabled && base.OnTouchEvent(e);
    }

    public override bool OnInterceptTouchEvent(MotionEvent ev)
    {
        return IsEnabled && base.OnInterceptTouchEvent(ev);
    }

    /// <summary>
    /// Does the same as setting IsEnabled; it applies to the next touch event.
    /// </summary>
    public void SetPagingEnabled(bool isEnabled)
    {
        IsEnabled = isEnabled;
    }
}
