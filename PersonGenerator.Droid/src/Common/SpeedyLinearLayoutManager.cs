/*
 * A LinearLayoutManager whose smooth scrolls run at a fixed speed per inch of screen.
 * SmoothScrollToPosition starts a custom scroller aimed at the target position. That scroller's
 * speed comes from MILLISECONDS_PER_INCH and the display density.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using AndroidX.RecyclerView.Widget;

namespace PersonGenerator.Droid.Common;

public class SpeedyLinearLayoutManager : LinearLayoutManager
{
    /// <summary>
    /// Time to scroll one inch; a lower value scrolls faster.
    /// </summary>
    private const float MILLISECONDS_PER_INCH = 50f;
    
    public SpeedyLinearLayoutManager(Context context) : base(context)
    {
        
    }

    public SpeedyLinearLayoutManager(Context context, int orientation, bool reverseLayout) : base(context, orientation, reverseLayout)
    {
        
    }

    public SpeedyLinearLayoutManager(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
    {
        
    }

    public override void SmoothScrollToPosition(RecyclerView recyclerView, RecyclerView.State state, int position)
    {
        // TargetPosition must be set before StartSmoothScroll so the scroller knows where to go.
        var smoothScroller = new CustomLinearSmoothScroller(recyclerView.Context) { TargetPosition = position };
        StartSmoothScroll(smoothScroller);
    }

    private class CustomLinearSmoothScroller : LinearSmoothScroller
    {
        public CustomLinearSmoothScroller(Context? context) : base(context)
        {
        }

        public override PointF ComputeScrollVectorForPosition(int targetPosition)
        {
            return base.ComputeScrollVectorForPosition(targetPosition);
        }
        
        protected override float CalculateSpeedPerPixel(DisplayMetrics displayMetrics)
        {
            // Milliseconds per pixel. At 420 dpi, 50 / 420 gives about 0.119 ms per pixel, so a
            // 1000-pixel scroll takes about 119 ms.
            return MILLISECONDS_PER_INCH / (int)displayMetrics.DensityDpi;
        }
    }
}
