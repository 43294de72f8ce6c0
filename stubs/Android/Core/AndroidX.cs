// Stand-in for the AndroidX libraries the app names: AppCompat (activity, action bar, toolbar, alert dialog,
// search view), Fragment, Core, RecyclerView (with a visible window that the device scrolls), ViewPager,
// CoordinatorLayout, SwipeRefreshLayout and Lifecycle's process observer.
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidX.Fragment.App
{
    public class FragmentActivity : Activity { }

    public class Fragment : Java.Lang.Object
    {
        private bool _userVisibleHint = true;

        public FragmentActivity Activity { get; internal set; }
        public Context Context => Activity;
        public View View { get; private set; }

        public virtual bool UserVisibleHint
        {
            get => _userVisibleHint;
            set => _userVisibleHint = value;
        }

        public FragmentActivity RequireActivity() => Activity ?? throw new InvalidOperationException("Fragment not attached to an activity.");

        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }

        /// <summary>Attaches the fragment to the activity and creates its view, as the fragment manager does.</summary>
        public View Attach(FragmentActivity activity, ViewGroup container)
        {
            // Only OnCreate, OnCreateView and OnViewCreated run, in that order; the real fragment
            // manager also calls OnAttach, OnStart and OnResume.
            Activity = activity;
            activity.Fragments.Add(this);
            OnCreate(null);
            View = OnCreateView(activity.LayoutInflater, container, null);
            OnViewCreated(View, null);
            return View;
        }

        internal void PerformDestroy()
        {
            OnDestroyView();
            View = null;
            OnDestroy();
            Activity = null;
        }
    }
}

namespace AndroidX.AppCompat.App
{
    public class ActionBar : Java.Lang.Object
    {
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { }
        public void SetDisplayShowTitleEnabled(bool showTitle) { }
    }

    public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
        public ActionBar SupportActionBar { get; private set; }
        public AndroidX.AppCompat.Widget.Toolbar Toolbar { get; private set; }

        public void SetSupportActionBar(AndroidX.AppCompat.Widget.Toolbar toolbar)
        {
            Toolbar = toolbar;
            SupportActionBar = new ActionBar();
        }
    }

    /// <summary>A dialog: shown ones are printed as "dialog: ..." and the device presses their buttons and items.</summary>
    public class AlertDialog : Java.Lang.Object, IDialogInterface
    {
        private IDialogInterfaceOnShowListener _onShow;
        private readonly Dictionary<int, Button> _buttons = new();

        /// <summary>The dialog on screen, if any.</summary>
        public static AlertDialog Current { get; private set; }

        public string Title { get; init; }
        public string Message { get; init; }
        public View View { get; init; }
        public string[] Items { get; init; }
        public bool[] CheckedItems { get; init; }
        public int CheckedItem { get; set; } = -1;
        public bool MultiChoice { get; init; }
        public bool Cancelable { get; init; } = true;
        public Dictionary<DialogButtonType, (string Text, EventHandler<DialogClickEventArgs> Handler)> ButtonHandlers { get; init; } = new();
        public EventHandler<DialogClickEventArgs> ItemHandler { get; init; }

        public Button GetButton(int whichButton) => ButtonHandlers.ContainsKey((DialogButtonType)whichButton)
            ? _buttons.TryGetValue(whichButton, out var b) ? b : _buttons[whichButton] = new Button(Application.Context, null)
            : null;

        public void SetOnShowListener(IDialogInterfaceOnShowListener listener) => _onShow = listener;

        public void Show()
        {
            Current = this;
            Console.WriteLine("dialog: " + Title + (Message == null ? "" : " | " + Message.Trim()));
            _onShow?.OnShow(this);
        }

        /// <summary>
        /// Hide clears Current just as Dismiss does; the real Hide only hides the window, so Show
        /// can bring it back, and the real Cancel also calls the cancel listener.
        /// </summary>
        public void Hide() => Dismiss();
        public void Cancel() => Dismiss();

        public void Dismiss()
        {
            if (Current == this) Current = null;
        }

        /// <summary>A tap on the item at that index.</summary>
        public void Pick(int which)
        {
            if (MultiChoice)
            {
                CheckedItems[which] = !CheckedItems[which];
                ItemHandler?.Invoke(this, new DialogMultiChoiceClickEventArgs(which, CheckedItems[which]));
            }
            else
            {
                CheckedItem = which;
                ItemHandler?.Invoke(this, new DialogClickEventArgs(which));
            }
        }

        /// <summary>A tap on a button: its handler runs and the dialog closes.</summary>
        public void Press(DialogButtonType button)
        {
            if (!ButtonHandlers.TryGetValue(button, out var entry)) return;
            entry.Handler?.Invoke(this, new DialogClickEventArgs((int)button));
            Dismiss();
        }
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public string Title { get; set; }
        public Drawable NavigationIcon { get; } = new() { Name = "navigation" };
        public Drawable OverflowIcon { get; } = new() { Name = "overflow" };
    }

    /// <summary>The search field of an action bar: a text field, a close button and a magnifier icon.</summary>
    public class SearchView : LinearLayout
    {
        private readonly EditText _text;

        public SearchView(Context context) : base(context)
        {
            _text = new EditText(context) { Id = Id("search_src_text") };
            AddView(new ImageView(context) { Id = Id("search_mag_icon") });
            AddView(_text);
            AddView(new ImageView(context) { Id = Id("search_close_btn") });
        }

        public event EventHandler<QueryTextChangeEventArgs> QueryTextChange;
        public int MaxWidth { get; set; }
        public int ImeOptions { get; set; }

        /// <summary>
        /// The submit flag is ignored; the real search view also submits the query when it is true.
        /// </summary>
        public void SetQuery(string query, bool submit)
        {
            _text.Text = query;
            QueryTextChange?.Invoke(this, new QueryTextChangeEventArgs(query));
        }

        private int Id(string name) => Context.Resources.GetIdentifier(name, "id", Context.PackageName);

        public class QueryTextChangeEventArgs(string newText) : EventArgs
        {
            public string NewText { get; } = newText;
        }
    }
}

namespace AndroidX.Core.View
{
    public interface IMenuProvider
    {
        void OnCreateMenu(IMenu menu, MenuInflater menuInflater);
        bool OnMenuItemSelected(IMenuItem menuItem);
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static int GetColor(Context context, int id) => context.Resources.GetColor(id);
    }
}

namespace AndroidX.CoordinatorLayout.Widget
{
    public class CoordinatorLayout : ViewGroup
    {
        public CoordinatorLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace AndroidX.SwipeRefreshLayout.Widget
{
    public class SwipeRefreshLayout : ViewGroup
    {
        public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public bool Refreshing { get; set; }
    }
}

namespace AndroidX.RecyclerView.Widget
{
    public class RecyclerView : ViewGroup
    {
        /// <summary>How many rows fit on the screen.</summary>
        public const int VisibleRows = 10;

        private readonly List<OnScrollListener> _scrollListeners = new();

        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public bool HasFixedSize { get; set; }
        public LayoutManager Layout { get; private set; }
        public int FirstVisiblePosition { get; private set; }
        internal ItemTouchHelper.Callback TouchCallback { get; set; }

        /// <summary>
        /// A fixed window of VisibleRows rows: 25 items with FirstVisiblePosition 0 give 10, and 3
        /// items give 3; the real count is the rows laid out on screen.
        /// </summary>
        public override int ChildCount => Math.Min(VisibleRows, Math.Max(0, (GetAdapter()?.ItemCount ?? 0) - FirstVisiblePosition));

        public virtual Adapter GetAdapter() => null;
        public virtual ViewHolder GetViewHolder(int position) => null;

        public void SetItemViewCacheSize(int size) { }

        public void SetLayoutManager(LayoutManager layout)
        {
            Layout = layout;
            layout.RecyclerView = this;
        }

        public void AddOnScrollListener(OnScrollListener listener) => _scrollListeners.Add(listener);
        public void ClearOnScrollListeners() => _scrollListeners.Clear();

        /// <summary>A fling to the end of the list: the listeners hear of the scroll.</summary>
        public void ScrollToEnd()
        {
            var count = GetAdapter()?.ItemCount ?? 0;
            // dy counts rows here, where real listeners get pixels: 25 items from position 0 give
            // dy 15 and FirstVisiblePosition 15; a list of 10 or fewer rows gives dy 0.
            var dy = Math.Max(0, count - VisibleRows) - FirstVisiblePosition;
            FirstVisiblePosition += dy;
            foreach (var listener in _scrollListeners.ToList()) listener.OnScrolled(this, 0, dy);
        }

        /// <summary>A swipe on the row at that position: the attached touch helper's callback hears of it.</summary>
        public void Swipe(int position) => TouchCallback?.OnSwiped(GetViewHolder(position), ItemTouchHelper.Left);

        public abstract class Adapter : Java.Lang.Object
        {
            public abstract int ItemCount { get; }
        }

        public class ViewHolder : Java.Lang.Object
        {
            public ViewHolder(View itemView) { ItemView = itemView; }
            public View ItemView { get; }
        }

        public class State : Java.Lang.Object { }

        public abstract class OnScrollListener : Java.Lang.Object
        {
            public virtual void OnScrolled(RecyclerView recyclerView, int dx, int dy) { }
        }

        public abstract class SmoothScroller : Java.Lang.Object
        {
            public int TargetPosition { get; set; }
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
            public RecyclerView RecyclerView { get; internal set; }

            public virtual void SmoothScrollToPosition(RecyclerView recyclerView, State state, int position) { }
            /// <summary>
            /// Both do nothing here, so FirstVisiblePosition stays put; the real layout manager
            /// scrolls.
            /// </summary>
            public void StartSmoothScroll(SmoothScroller smoothScroller) { }
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Vertical = 1;

        public LinearLayoutManager(Context context) { }
        public LinearLayoutManager(Context context, int orientation, bool reverseLayout) { }
        public LinearLayoutManager(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) { }

        /// <summary>
        /// An empty attached list still gives FirstVisiblePosition here, not the -1 the real method
        /// gives when no item is visible.
        /// </summary>
        public int FindFirstVisibleItemPosition() => RecyclerView?.FirstVisiblePosition ?? -1;
    }

    public class LinearSmoothScroller : RecyclerView.SmoothScroller
    {
        public LinearSmoothScroller(Context context) { }

        /// <summary>
        /// Always points down (Y = 1); the real scroller points up when the target lies above the
        /// visible rows.
        /// </summary>
        public virtual Android.Graphics.PointF ComputeScrollVectorForPosition(int targetPosition) => new() { Y = 1 };
        protected virtual float CalculateSpeedPerPixel(DisplayMetrics displayMetrics) => 25f / (int)displayMetrics.DensityDpi;
    }

    public class ItemTouchHelper : Java.Lang.Object
    {
        public const int Left = 4;
        public const int Right = 8;

        private readonly Callback _callback;

        public ItemTouchHelper(Callback callback) { _callback = callback; }

        public void AttachToRecyclerView(RecyclerView recyclerView) => recyclerView.TouchCallback = _callback;

        public abstract class Callback : Java.Lang.Object
        {
            protected Callback() { }
            protected Callback(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }

            public abstract bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target);
            public abstract void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction);
        }

        public abstract class SimpleCallback : Callback
        {
            protected SimpleCallback(int dragDirs, int swipeDirs) { }
            protected SimpleCallback(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
        }
    }
}

namespace AndroidX.ViewPager.Widget
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }
        /// <summary>The page at that position becomes the one shown.</summary>
        public virtual void SetPrimaryItem(ViewGroup container, int position) { }
    }

    public class ViewPager : ViewGroup
    {
        private readonly List<IOnPageChangeListener> _listeners = new();

        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int OffscreenPageLimit { get; set; }
        public int CurrentItem { get; private set; }
        public PagerAdapter Adapter { get; set; }

        public virtual bool OnTouchEvent(MotionEvent e) => true;
        public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;

        public void AddOnPageChangeListener(IOnPageChangeListener listener) => _listeners.Add(listener);

        public void SetCurrentItem(int item, bool smoothScroll)
        {
            // Out-of-range items are ignored, where the real pager clamps them: with 3 pages, 5
            // moves the real one to page 2 but leaves this one put.
            if (item == CurrentItem || item < 0 || item >= (Adapter?.Count ?? 0)) return;
            CurrentItem = item;
            Adapter.SetPrimaryItem(this, item);
            foreach (var listener in _listeners.ToList()) listener.OnPageSelected(item);
        }

        public interface IOnPageChangeListener
        {
            void OnPageScrollStateChanged(int state);
            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
            void OnPageSelected(int position);
        }
    }
}

namespace AndroidX.Lifecycle
{
    public interface ILifecycleObserver { }

    public class Lifecycle : Java.Lang.Object
    {
        internal readonly List<ILifecycleObserver> Observers = new();

        /// <summary>
        /// A late observer gets nothing here; the real lifecycle replays events up to its current
        /// state, so one added while started gets ON_START at once.
        /// </summary>
        public void AddObserver(ILifecycleObserver observer) => Observers.Add(observer);

        public sealed class Event
        {
            [AttributeUsage(AttributeTargets.Method)]
            public sealed class OnStartAttribute : Attribute { }
        }
    }

    /// <summary>The app process's lifecycle: observers hear ON_START when the app comes to the foreground.</summary>
    public class ProcessLifecycleOwner : Java.Lang.Object
    {
        private static readonly ProcessLifecycleOwner _instance = new();

        public Lifecycle Lifecycle { get; } = new();

        public static ProcessLifecycleOwner Get() => _instance;

        internal static void Dispatch(Type eventAttribute)
        {
            foreach (var observer in _instance.Lifecycle.Observers.ToList())
            foreach (var method in observer.GetType().GetMethods().Where(m => m.GetCustomAttribute(eventAttribute) != null))
                method.Invoke(observer, null);
        }
    }
}
