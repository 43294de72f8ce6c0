/*
 * Infinite-scroll trigger for a RecyclerView with a LinearLayoutManager. On each scroll it raises
 * LoadMoreEvent once the last item comes within visibleThreshold items of the screen, then stays
 * quiet until the adapter's item count has grown past the count it last saw, so one batch is
 * requested at a time.
 */
using Android.Database;
using AndroidX.RecyclerView.Widget;

namespace PersonGenerator.Droid.Listeners
{
    public class XamarinRecyclerViewOnScrollListener : RecyclerView.OnScrollListener
    {
        public delegate void LoadMoreEventHandler(object sender, System.EventArgs e);

        private LinearLayoutManager LayoutManager;

        public event LoadMoreEventHandler LoadMoreEvent;

        /// <summary>
        /// Starts true, so nothing fires until the adapter first reports more than zero items.
        /// </summary>
        private bool loading = true;
        private int previousTotal = 0;
        private int visibleThreshold = 20;
        private int firstVisibleItem, visibleItemCount, totalItemCount;

        public XamarinRecyclerViewOnScrollListener(LinearLayoutManager layoutManager)
        {
            LayoutManager = layoutManager;
        }

        public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
        {
            base.OnScrolled(recyclerView, dx, dy);

            visibleItemCount = recyclerView.ChildCount;
            totalItemCount = recyclerView.GetAdapter().ItemCount;
            firstVisibleItem = LayoutManager.FindFirstVisibleItemPosition();

            // If a load adds no items the count never grows, loading stays true, and LoadMoreEvent
            // is not raised again.
            if (loading)
            {
                if (totalItemCount > previousTotal)
                {
                    loading = false;
                    previousTotal = totalItemCount;
                }
            }

            // Example: 100 items, 10 on screen, first visible at 70: 100 - 10 = 90 and 70 + 20 =
            // 90, so 90 <= 90 fires.
            if (!loading && (totalItemCount - visibleItemCount) <= (firstVisibleItem + visibleThreshold))
            {
                // Invoked without a null check, so at least one handler must be subscribed before
                // scrolling.
                LoadMoreEvent(this, null);
                loading = true;
            }
        }
    }
}
