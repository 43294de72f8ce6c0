// Stand-in for Android.OS, Android.Net, Android.Provider, Android.Util and Android.Database: bundles, the main
// looper (the one UI thread), the build version, storage folders, URIs and the log.
using System.Collections.Concurrent;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> _values = new();

        public void PutString(string key, string value) => _values[key] = value;
        public string GetString(string key) => GetString(key, null);
        public string GetString(string key, string defaultValue) => _values.TryGetValue(key, out var value) ? value as string : defaultValue;
    }

    public enum BuildVersionCodes { N = 24, P = 28, Q = 29, UpsideDownCake = 34 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>The device's API level; the device stand-in sets it from --api.</summary>
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.UpsideDownCake;
        }
    }

    public static class Environment
    {
        public const string DirectoryDownloads = "Download";

        /// <summary>Root of the device's shared storage.</summary>
        public static string ExternalStorageDirectory { get; set; } = "/storage/emulated/0";

        public static Java.IO.File GetExternalStoragePublicDirectory(string type) => new(Path.Combine(ExternalStorageDirectory, type));
    }

    /// <summary>The main thread's message queue: RunOnUiThread and Handler.Post from other threads queue here.</summary>
    public sealed class Looper
    {
        private readonly BlockingCollection<Action> _queue = new();
        private Thread _thread;
        private int _busy;

        public static Looper MainLooper { get; } = new();

        public bool IsCurrentThread => Thread.CurrentThread == _thread;

        /// <summary>True while nothing is queued or running.</summary>
        public bool IsIdle => _queue.Count == 0 && Volatile.Read(ref _busy) == 0;

        public void Post(Action action) => _queue.Add(action);

        /// <summary>Runs the action now when on the main thread, else queues it there.</summary>
        public void Run(Action action)
        {
            if (IsCurrentThread) action();
            else Post(action);
        }

        /// <summary>Runs the queue on a new thread for the life of the process.</summary>
        public void Prepare()
        {
            if (_thread != null) return;
            _thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        private void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(this));
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                Interlocked.Exchange(ref _busy, 1);
                try { action(); }
                catch (System.Exception e) { Console.Error.WriteLine("log: E AndroidRuntime: " + e); }
                finally { Interlocked.Exchange(ref _busy, 0); }
            }
        }

        private sealed class LooperSynchronizationContext(Looper looper) : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => looper.Post(() => d(state));
        }
    }

    public class Handler : Java.Lang.Object
    {
        private readonly Looper _looper;
        public Handler(Looper looper) { _looper = looper; }
        public bool Post(Action action) { _looper.Post(action); return true; }
    }

    public class ParcelFileDescriptor : Java.Lang.Object
    {
        public Java.IO.FileDescriptor FileDescriptor { get; init; }
        public void Close() { }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        private readonly string _text;
        private Uri(string text) { _text = text; }
        public static Uri Parse(string uriString) => new(uriString);
        public string Path => _text.StartsWith("file://") ? _text[7..] : _text;
        public override string ToString() => _text;
    }
}

namespace Android.Provider
{
    public static class DocumentsContract
    {
        public const string ExtraInitialUri = "android.provider.extra.INITIAL_URI";
    }
}

namespace Android.Util
{
    public interface IAttributeSet
    {
        string GetAttributeValue(string namespaceUri, string name);
    }

    public enum DisplayMetricsDensity { Xxhigh = 480 }

    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; } = 1080;
        public float Density { get; set; } = 3f;
        public DisplayMetricsDensity DensityDpi { get; set; } = DisplayMetricsDensity.Xxhigh;
    }

    /// <summary>Logcat: one line each on standard error.</summary>
    public static class Log
    {
        public static int Debug(string tag, string msg) => Write("D", tag, msg);
        public static int Error(string tag, string msg) => Write("E", tag, msg);

        private static int Write(string level, string tag, string msg)
        {
            Console.Error.WriteLine($"log: {level} {tag}: {msg}");
            return 0;
        }
    }
}

namespace Android.Database
{
    /// <summary>Receives change callbacks of a data set; the app only imports this namespace.</summary>
    public abstract class DataSetObserver : Java.Lang.Object
    {
        public virtual void OnChanged() { }
    }
}

namespace Android
{
    public static class Resource
    {
        public static class Id
        {
            public const int Home = 16908332;
        }
    }
}
