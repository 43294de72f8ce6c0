// Stand-in for Android.App: the application and activity classes with their lifecycle, and ActivityThread,
// which (as on Android) launches activities, keeps the back stack, finishes, recreates and delivers results.
using System.Reflection;
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidX.Core.View;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
        public Android.Content.PM.LaunchMode LaunchMode { get; set; }
    }

    public enum Result { Canceled = 0, Ok = -1 }

    public class Application : Context
    {
        internal readonly List<IActivityLifecycleCallbacks> Callbacks = new();

        public Application() { }
        public Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }

        public static Context Context { get; internal set; }

        public virtual void OnCreate() { }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => Callbacks.Add(callback);

        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityStarted(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityStopped(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityDestroyed(Activity activity);
        }
    }

    public class Activity : Context
    {
        internal readonly List<IMenuProvider> MenuProviders = new();
        internal readonly List<AndroidX.Fragment.App.Fragment> Fragments = new();
        internal Activity ResultTo;
        internal int RequestCode = -1;

        public Intent Intent { get; internal set; }
        public bool IsFinishing { get; internal set; }
        public string Title { get; set; }
        public View ContentView { get; private set; }
        public IMenu Menu { get; } = new Menu();
        public LayoutInflater LayoutInflater => new(this);
        public MenuInflater MenuInflater => new(this);

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnSaveInstanceState(Bundle outState) { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        public virtual void OnBackPressed() => Finish();
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        public virtual void SetContentView(int layoutResID) => SetContentView(LayoutInflater.Inflate(layoutResID, null));
        public virtual void SetContentView(View view) => ContentView = view;

        public View FindViewById(int id) => ContentView?.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;

        public void RunOnUiThread(Action action) => Looper.MainLooper.Run(action);

        public void Finish() => ActivityThread.Finish(this);
        public void Recreate() => ActivityThread.Recreate(this);
        public void StartActivityForResult(Intent intent, int requestCode) => ActivityThread.StartActivity(this, intent, requestCode);

        public void AddMenuProvider(IMenuProvider provider)
        {
            if (!MenuProviders.Contains(provider)) MenuProviders.Add(provider);
            InvalidateMenu();
        }

        public void RemoveMenuProvider(IMenuProvider provider)
        {
            MenuProviders.Remove(provider);
            InvalidateMenu();
        }

        /// <summary>Builds the menu again from every registered provider, as the activity does on invalidation.</summary>
        public void InvalidateMenu()
        {
            Menu.Clear();
            foreach (var provider in MenuProviders.ToList()) provider.OnCreateMenu(Menu, MenuInflater);
        }

        /// <summary>A tap on a menu item: the providers first, then the activity.</summary>
        public bool PerformMenuItemSelected(IMenuItem item) =>
            MenuProviders.ToList().Any(p => p.OnMenuItemSelected(item)) || OnOptionsItemSelected(item);

        internal void PerformCreate(Bundle state) => OnCreate(state);
        internal void PerformStart() => OnStart();
        internal void PerformResume() => OnResume();
        internal void PerformPause() => OnPause();
        internal void PerformStop() => OnStop();
        internal void PerformDestroy() => OnDestroy();
        internal void PerformSaveInstanceState(Bundle state) => OnSaveInstanceState(state);
        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
    }

    /// <summary>Runs the app's activities on the main looper, as Android's activity thread does.</summary>
    public static class ActivityThread
    {
        private static readonly List<Activity> _stack = new();
        private static int _started;

        public static Assembly AppAssembly { get; private set; }
        public static Application Application { get; private set; }
        public static IReadOnlyList<Activity> Stack => _stack;
        public static Activity TopActivity => _stack.LastOrDefault();

        /// <summary>Whether the device has a network connection (Connectivity reads it).</summary>
        public static bool Online { get; set; } = true;

        /// <summary>Answers intents that no activity of the app handles (the device prints them).</summary>
        public static Func<Intent, (Result, Intent)> ExternalActivity { get; set; } = _ => (Result.Canceled, null);

        /// <summary>Creates the [Application] class, calls OnCreate and starts the MainLauncher activity.</summary>
        public static void Launch(Assembly appAssembly)
        {
            AppAssembly = appAssembly;
            var types = appAssembly.GetTypes();
            Application = (Application)Activator.CreateInstance(types.First(t => t.GetCustomAttribute<ApplicationAttribute>() != null));
            Application.Context = Application;
            Application.OnCreate();
            var launcher = types.First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            StartActivity(Application, new Intent(Application, launcher), -1);
        }

        public static void StartActivity(Context from, Intent intent, int requestCode)
        {
            if (intent.ComponentType == null)
            {
                var (result, data) = ExternalActivity(intent);
                if (requestCode >= 0 && from is Activity caller)
                    Looper.MainLooper.Post(() => caller.PerformActivityResult(requestCode, result, data));
                return;
            }

            var attribute = intent.ComponentType.GetCustomAttribute<ActivityAttribute>();
            // The process stays started while one activity replaces another.
            var running = _stack.Count > 0;
            if (running) _started++;
            if (intent.Flags.HasFlag(ActivityFlags.ClearTask))
                foreach (var activity in _stack.AsEnumerable().Reverse().ToList()) Finish(activity, false);
            else if (intent.Flags.HasFlag(ActivityFlags.ClearTop) && _stack.FindLastIndex(a => a.GetType() == intent.ComponentType) is var index and >= 0)
                foreach (var activity in _stack.Skip(index).Reverse().ToList()) Finish(activity, false);
            else if (attribute?.LaunchMode == Android.Content.PM.LaunchMode.SingleTop && TopActivity?.GetType() == intent.ComponentType)
            {
                // The existing top activity is left as it is; on Android it would also get the new
                // intent through OnNewIntent.
                _started--;
                return;
            }

            var previous = TopActivity;
            if (previous != null) Pause(previous);
            var created = (Activity)Activator.CreateInstance(intent.ComponentType);
            created.Intent = intent;
            created.ResultTo = requestCode >= 0 ? from as Activity : null;
            created.RequestCode = requestCode;
            Create(created, null, attribute);
            if (previous != null) Stop(previous);
            if (running) _started--;
        }

        private static void Create(Activity activity, Bundle state, ActivityAttribute attribute)
        {
            _stack.Add(activity);
            if (attribute?.Theme != null)
                activity.SetTheme(activity.Resources.GetIdentifier(attribute.Theme.Split('/').Last(), "style", null));
            activity.PerformCreate(state);
            Each(c => c.OnActivityCreated(activity, state));
            Start(activity);
            Resume(activity);
        }

        /// <summary>Finishes the activity and brings the one below it back.</summary>
        public static void Finish(Activity activity) => Finish(activity, true);

        private static void Finish(Activity activity, bool resumeNext)
        {
            if (!_stack.Contains(activity) || activity.IsFinishing) return;
            activity.IsFinishing = true;
            var wasTop = activity == TopActivity;
            Pause(activity);
            Stop(activity);
            Destroy(activity);
            _stack.Remove(activity);
            if (resumeNext && wasTop && TopActivity is { } next)
            {
                Start(next);
                Resume(next);
            }
            else if (resumeNext && _stack.Count == 0) Console.WriteLine("app: closed");
        }

        /// <summary>Destroys the activity and creates it again with its saved state.</summary>
        public static void Recreate(Activity activity)
        {
            var state = new Bundle();
            _started++;
            activity.PerformSaveInstanceState(state);
            Each(c => c.OnActivitySaveInstanceState(activity, state));
            Pause(activity);
            Stop(activity);
            Destroy(activity);
            var index = _stack.IndexOf(activity);
            _stack.Remove(activity);
            // Only the intent carries over: the new activity has no ResultTo, and Destroy above
            // already posted Canceled to any caller, while on Android a recreated activity can
            // still return its result.
            var created = (Activity)Activator.CreateInstance(activity.GetType());
            created.Intent = activity.Intent;
            var count = _stack.Count;
            Create(created, state, activity.GetType().GetCustomAttribute<ActivityAttribute>());
            _stack.Remove(created);
            _stack.Insert(Math.Min(index, count), created);
            _started--;
        }

        /// <summary>The user leaves the app (home) or comes back to it.</summary>
        public static void Background()
        {
            if (TopActivity is not { } top) return;
            Pause(top);
            Stop(top);
        }

        public static void Foreground()
        {
            if (TopActivity is not { } top) return;
            Start(top);
            Resume(top);
        }

        private static void Start(Activity activity)
        {
            activity.PerformStart();
            Each(c => c.OnActivityStarted(activity));
            // Only ON_START reaches process observers in this stub; the real ProcessLifecycleOwner
            // also dispatches ON_RESUME, ON_PAUSE and ON_STOP.
            if (_started++ == 0) AndroidX.Lifecycle.ProcessLifecycleOwner.Dispatch(typeof(AndroidX.Lifecycle.Lifecycle.Event.OnStartAttribute));
        }

        private static void Resume(Activity activity)
        {
            activity.PerformResume();
            Each(c => c.OnActivityResumed(activity));
        }

        private static void Pause(Activity activity)
        {
            activity.PerformPause();
            Each(c => c.OnActivityPaused(activity));
        }

        private static void Stop(Activity activity)
        {
            activity.PerformStop();
            Each(c => c.OnActivityStopped(activity));
            _started--;
        }

        private static void Destroy(Activity activity)
        {
            foreach (var fragment in activity.Fragments.ToList()) fragment.PerformDestroy();
            activity.Fragments.Clear();
            activity.PerformDestroy();
            Each(c => c.OnActivityDestroyed(activity));
            // The caller always gets Canceled with no data, as this stub has no SetResult; on
            // Android it gets what the finished activity passed to SetResult.
            if (activity.ResultTo is { } caller && _stack.Contains(caller))
                Looper.MainLooper.Post(() => caller.PerformActivityResult(activity.RequestCode, Result.Canceled, null));
        }

        private static void Each(Action<Application.IActivityLifecycleCallbacks> call)
        {
            foreach (var callback in Application.Callbacks.ToList()) call(callback);
        }
    }
}
