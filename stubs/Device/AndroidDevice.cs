// The Android device stand-in: makes the app's data folders, sets preferences, starts the app as the launcher
// does, runs typed commands on the UI thread and prints what the app shows. Tests drive it in-process.
using System.Reflection;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Google.Android.Material.Snackbar;
using Microsoft.Maui.Storage;
using MvvmCross.DroidX;
using MvvmCross.DroidX.RecyclerView;

namespace Device;

/// <summary>
/// Drives the app in-process. Start clears the recorded console lines, resets the SQLite pool,
/// optionally wipes the data and Downloads folders, and points Preferences at a JSON file. It then
/// applies the given preferences except the ad-removal one, sets the API level (34 unless given)
/// and launches the app assembly on the UI thread. Run executes one typed command on the UI thread,
/// printing any failure as an "error:" line, except "wait N", which sleeps on the calling thread.
/// Both then call Settle, which returns once the main looper is idle and no stdout line has been
/// added for 500 ms, or after 10 s.
/// </summary>
public sealed class AndroidDevice : IDisposable
{
    public const string DataDir = "/data/user/0/com.quateria.persongenerator";
    public static string Downloads => Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).Path;

    private static readonly Recorder _out = new(Console.Out), _err = new(Console.Error);
    private readonly FileSystemWatcher _watcher;

    static AndroidDevice()
    {
        Console.SetOut(_out);
        Console.SetError(_err);
        Looper.MainLooper.Prepare();
    }

    private AndroidDevice()
    {
        Directory.CreateDirectory(Downloads);
        _watcher = new FileSystemWatcher(Downloads) { EnableRaisingEvents = true };
        _watcher.Created += (_, e) => Console.WriteLine("file: " + e.FullPath);
    }

    /// <summary>What the app showed (stdout) and logged (stderr), one line each.</summary>
    public IReadOnlyList<string> Output => _out.Lines;
    public IReadOnlyList<string> Log => _err.Lines;

    /// <summary>Starts the app; a fresh device has no data from an earlier run.</summary>
    public static AndroidDevice Start(IDictionary<string, string> prefs = null, int? api = null, bool echo = false, bool fresh = false)
    {
        _out.Echo = _err.Echo = echo;
        _out.Clear();
        _err.Clear();
        SQLite.SQLiteAsyncConnection.ResetPool();
        if (fresh) Wipe(DataDir);
        if (fresh) Wipe(Downloads);
        Directory.CreateDirectory(DataDir + "/files");
        Directory.CreateDirectory(DataDir + "/shared_prefs");
        Preferences.StorageFile = DataDir + "/shared_prefs/preferences.json";
        foreach (var (key, value) in prefs ?? new Dictionary<string, string>())
            if (key == nameof(PersonGenerator.Core.SettingsService.IsDisabledAds)) Console.WriteLine("pref: the ad-removal purchase can't be preset; starting without it");
            else Preferences.Set(key, value);
        Build.VERSION.SdkInt = (BuildVersionCodes)(api ?? 34);
        if (fresh) ActivityThread.Online = true;
        ActivityThread.ExternalActivity = OpenExternal;
        var device = new AndroidDevice();
        device.OnUiThread(() => ActivityThread.Launch(Assembly.Load("PersonGenerator.Droid")));
        device.Settle();
        return device;
    }

    // A folder of an app that has just stopped may still be written to for a moment.
    private static void Wipe(string folder)
    {
        for (var attempt = 0; Directory.Exists(folder); attempt++)
            try { Directory.Delete(folder, true); }
            catch (IOException) when (attempt < 20) { Thread.Sleep(100); }
    }

    /// <summary>Runs one typed command and waits until the app is quiet again.</summary>
    public void Run(string line)
    {
        // A pause leaves the UI thread free for what the app does meanwhile.
        if (line.Trim().Split(' ') is ["wait", var ms] && int.TryParse(ms, out var pause)) Thread.Sleep(pause);
        else OnUiThread(() =>
        {
            try { Execute(line.Trim().Split(' ', 2), line); }
            catch (Exception e) { Console.WriteLine("error: " + (e.InnerException ?? e).Message); }
        });
        Settle();
    }

    /// <summary>Waits until the condition holds (checked on the UI thread); false after the timeout.</summary>
    public bool WaitFor(Func<bool> condition, int timeoutMs = 15000)
    {
        var until = DateTime.UtcNow.AddMilliseconds(timeoutMs);
        while (DateTime.UtcNow < until)
        {
            var met = false;
            OnUiThread(() => met = condition());
            if (met) return true;
            Thread.Sleep(50);
        }
        return false;
    }

    public T Find<T>(string id) where T : View => FindView(id) as T;

    /// <summary>What the "screen" command prints.</summary>
    public string Screen()
    {
        var text = "";
        OnUiThread(() => text = global::Device.Screen.Describe());
        return text;
    }

    public void Dispose()
    {
        _watcher.Dispose();
        OnUiThread(() =>
        {
            foreach (var activity in ActivityThread.Stack.Reverse().ToList()) activity.Finish();
            AlertDialog.Current?.Dismiss();
            Snackbar.Current?.Dismiss();
        });
        // The app's background work (loads, database writes) ends before the device is off.
        Settle();
        SQLite.SQLiteAsyncConnection.ResetPool();
    }

    private void Execute(string[] words, string line)
    {
        var args = words.Length > 1 ? words[1].Split(' ') : Array.Empty<string>();
        int Row() => int.Parse(args[1]);
        switch (words[0])
        {
            case "screen": Console.Write(global::Device.Screen.Describe()); break;
            case "tap": Tap(args[0], args.Length > 1 ? Row() : null); break;
            case "longtap": Find<MvxRecyclerView>(args[0]).PerformItemClick(Row(), true); break;
            case "type": ((TextView)FindView(args[0])).Text = words[1].Split(' ', 2).ElementAtOrDefault(1) ?? ""; break;
            case "menu": Menu(args[0]); break;
            case "search": ((AndroidX.AppCompat.Widget.SearchView)ActivityThread.TopActivity.Menu.FindItem(Id("menu_search")).ActionView).SetQuery(words.ElementAtOrDefault(1) ?? "", false); break;
            case "swipe": Find<MvxRecyclerView>(args[0]).Swipe(Row()); break;
            case "scroll": Find<MvxRecyclerView>(args[0]).ScrollToEnd(); break;
            case "refresh": Find<MvxSwipeRefreshLayout>(args[0]).PullToRefresh(); break;
            case "pick": AlertDialog.Current.Pick(int.Parse(args[0])); break;
            case "press": AlertDialog.Current.Press(args[0] == "positive" ? DialogButtonType.Positive : DialogButtonType.Negative); break;
            case "snackbar": Snackbar.Current?.PerformAction(); break;
            case "back":
                if (AlertDialog.Current is { } dialog) dialog.Cancel();
                else ActivityThread.TopActivity?.OnBackPressed();
                break;
            case "offline": ActivityThread.Online = false; break;
            case "online": ActivityThread.Online = true; break;
            case "background": ActivityThread.Background(); break;
            case "foreground": ActivityThread.Foreground(); break;
            default: Console.WriteLine("error: unknown command " + line); break;
        }
    }

    private void Tap(string id, int? row)
    {
        if (row is { } position)
        {
            Find<MvxRecyclerView>(id).PerformItemClick(position, false);
            return;
        }
        var nav = global::Device.Screen.Views(ActivityThread.TopActivity.ContentView).OfType<Google.Android.Material.Navigation.NavigationBarView>()
            .FirstOrDefault(n => n.Menu.FindItem(Id(id)) != null);
        if (nav != null)
        {
            nav.Select(Id(id));
            return;
        }
        var view = FindView(id) ?? throw new InvalidOperationException("no view " + id);
        if (view is CompoundButton button) button.Checked = !button.Checked;
        view.PerformClick();
    }

    private static void Menu(string id)
    {
        var activity = ActivityThread.TopActivity;
        var item = id == "home" ? new MenuItem { ItemId = Android.Resource.Id.Home } : activity.Menu.FindItem(Id(id));
        activity.PerformMenuItemSelected(item ?? throw new InvalidOperationException("no menu item " + id));
    }

    private static int Id(string name) => Application.Context.Resources.GetIdentifier(name, "id", null);

    // The open dialog's views come first, then the visible views of the top activity.
    private static View FindView(string id) => (AlertDialog.Current?.View is { } dialogView ? global::Device.Screen.Views(dialogView) : Enumerable.Empty<View>())
        .Concat(global::Device.Screen.Views(ActivityThread.TopActivity?.ContentView)).FirstOrDefault(v => v.Id == Id(id) && v.Id != 0);

    private static (Result, Intent) OpenExternal(Intent intent)
    {
        Console.WriteLine("intent: " + intent);
        if (intent.Action != Intent.ActionCreateDocument) return (Result.Canceled, null);
        var path = Path.Combine(Downloads, (string)intent.Extras[Intent.ExtraTitle]);
        File.WriteAllBytes(path, Array.Empty<byte>());
        return (Result.Ok, new Intent(Intent.ActionView).SetData(Android.Net.Uri.Parse("file://" + path)));
    }

    private void OnUiThread(Action action)
    {
        if (Looper.MainLooper.IsCurrentThread)
        {
            action();
            return;
        }
        using var done = new ManualResetEventSlim();
        Exception error = null;
        Looper.MainLooper.Post(() =>
        {
            try { action(); }
            catch (Exception e) { error = e; }
            finally { done.Set(); }
        });
        done.Wait();
        if (error != null) throw error;
    }

    /// <summary>Waits until the UI thread has been idle and nothing was printed for a while.</summary>
    private void Settle(int quietMs = 500, int timeoutMs = 10000)
    {
        var until = DateTime.UtcNow.AddMilliseconds(timeoutMs);
        var quietSince = DateTime.UtcNow;
        var count = _out.Count;
        while (DateTime.UtcNow < until)
        {
            Thread.Sleep(25);
            if (!Looper.MainLooper.IsIdle || _out.Count != count)
            {
                (quietSince, count) = (DateTime.UtcNow, _out.Count);
                continue;
            }
            if ((DateTime.UtcNow - quietSince).TotalMilliseconds >= quietMs) return;
        }
    }

    /// <summary>Keeps each line written (and passes it on when echoing).</summary>
    private sealed class Recorder(TextWriter inner) : TextWriter
    {
        private readonly List<string> _lines = new();
        private readonly StringBuilder _line = new();

        public bool Echo { get; set; }
        public override Encoding Encoding => Encoding.UTF8;
        public int Count { get { lock (_lines) return _lines.Count; } }
        public IReadOnlyList<string> Lines { get { lock (_lines) return _lines.ToList(); } }

        public void Clear() { lock (_lines) _lines.Clear(); }

        public override void Write(char value)
        {
            lock (_lines)
            {
                if (Echo) inner.Write(value);
                if (value == '\n')
                {
                    _lines.Add(_line.ToString().TrimEnd('\r'));
                    _line.Clear();
                }
                else _line.Append(value);
            }
        }

        // Whole writes are kept together, so lines from other threads do not interleave.
        public override void Write(string value)
        {
            lock (_lines) foreach (var c in value ?? "") Write(c);
        }

        public override void WriteLine(string value)
        {
            lock (_lines) Write(value + "\n");
        }

        public override void Flush() { if (Echo) inner.Flush(); }
    }
}
