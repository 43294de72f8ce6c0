// Stand-in for Android.Content (contexts, intents, clipboard, dialogs' interfaces, the content resolver),
// Android.Content.PM and Android.Content.Res: resources are read by name from the app's Resource class and
// the XML files shipped inside its assembly, as from an APK.
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string LayoutInflaterService = "layout_inflater";
        public const string ClipboardService = "clipboard";
        public const string InputMethodService = "input_method";

        private static readonly ClipboardManager _clipboard = new();

        public virtual Resources Resources => Resources.App;
        public string PackageName => Resources.Manifest.Attribute("package")?.Value;
        public PackageManager PackageManager { get; } = new();
        public ContentResolver ContentResolver { get; } = new();
        public Context ApplicationContext => Application.Context;
        public int ThemeResId { get; private set; }

        public virtual void SetTheme(int resid) => ThemeResId = resid;

        public object GetSystemService(string name) => name switch
        {
            LayoutInflaterService => new Android.Views.LayoutInflater(this),
            ClipboardService => _clipboard,
            InputMethodService => new Android.Views.InputMethods.InputMethodManager(),
            _ => null
        };

        public virtual void StartActivity(Intent intent) => ActivityThread.StartActivity(this, intent, -1);
    }

    [Flags]
    public enum ActivityFlags { ClearTop = 0x4000000, NewTask = 0x10000000, ClearTask = 0x8000 }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionCreateDocument = "android.intent.action.CREATE_DOCUMENT";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string ExtraTitle = "android.intent.extra.TITLE";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";

        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) : this(action) { Data = uri; }
        /// <summary>
        /// The package context is ignored and only the type is kept, whereas Android builds a
        /// component name from the context's package and the class.
        /// </summary>
        public Intent(Context packageContext, Type type) { ComponentType = type; }

        public string Action { get; }
        public Android.Net.Uri Data { get; private set; }
        public ActivityFlags Flags { get; private set; }
        public Type ComponentType { get; }
        public string Type { get; private set; }
        public List<string> Categories { get; } = new();
        public Dictionary<string, object> Extras { get; } = new();

        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent AddCategory(string category) { Categories.Add(category); return this; }
        public Intent SetType(string type) { Type = type; return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public Intent PutExtra(string name, object value) { Extras[name] = value; return this; }

        public override string ToString() => string.Join(" ", new[] { Action, Data?.ToString(), Type }.Where(x => x != null)
            .Concat(Extras.Select(x => x.Key.Split('.').Last() + "=" + (x.Value is string[] a ? string.Join(",", a) : x.Value))));
    }

    public class ActivityNotFoundException : Java.Lang.Exception
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }

    public class ClipData : Java.Lang.Object
    {
        public string Text { get; private init; }
        /// <summary>
        /// The label is dropped, whereas Android keeps it in the clip's description.
        /// </summary>
        public static ClipData NewPlainText(string label, string text) => new() { Text = text };
    }

    public class ClipboardManager : Java.Lang.Object
    {
        public ClipData PrimaryClip { get; set; }
    }

    public class ContentResolver : Java.Lang.Object
    {
        /// <summary>
        /// The mode is ignored and nothing is opened or checked: the descriptor only carries the
        /// URI's path, whereas Android resolves the URI through its provider and throws when it
        /// cannot be opened.
        /// </summary>
        public Android.OS.ParcelFileDescriptor OpenFileDescriptor(Android.Net.Uri uri, string mode) =>
            new() { FileDescriptor = new Java.IO.FileDescriptor { Path = uri.Path } };
    }

    public enum DialogButtonType { Positive = -1, Negative = -2 }

    public interface IDialogInterface
    {
        void Cancel();
        void Dismiss();
    }

    public interface IDialogInterfaceOnShowListener
    {
        void OnShow(IDialogInterface dialog);
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public class DialogMultiChoiceClickEventArgs : DialogClickEventArgs
    {
        public DialogMultiChoiceClickEventArgs(int which, bool isChecked) : base(which) { IsChecked = isChecked; }
        public bool IsChecked { get; }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Portrait = 1 }

    public enum LaunchMode { Multiple, SingleTop }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; init; }
    }

    public class PackageManager : Java.Lang.Object
    {
        private const string AndroidNs = "{http://schemas.android.com/apk/res/android}";

        /// <summary>
        /// Both arguments are ignored and the app's own manifest is read, whereas Android throws
        /// NameNotFoundException for a package that is not installed.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, int flags) =>
            new() { VersionName = Resources.Manifest.Attribute(AndroidNs + "versionName")?.Value };
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public static Resources App { get; } = new();

        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new();

        private static Type ResourceClass => ActivityThread.AppAssembly.GetTypes().First(t => t.Name == "Resource" && !t.IsNested);

        internal static XElement Manifest => Load("AndroidManifest.xml");

        /// <summary>The id of the named resource of that type (e.g. "drawable", "id", "style"), or 0.</summary>
        public int GetIdentifier(string name, string defType, string defPackage) =>
            ResourceClass.GetNestedType(char.ToUpper(defType[0]) + defType[1..])?.GetField(name.Replace('.', '_')) is { } field ? (int)field.GetRawConstantValue() : 0;

        /// <summary>
        /// An unknown id gives null here, whereas Android throws Resources.NotFoundException.
        /// </summary>
        public string GetResourceEntryName(int resid) => Entry(resid)?.Name;

        public string GetResourceTypeName(int resid) => Entry(resid)?.DeclaringType.Name.ToLowerInvariant();

        private static FieldInfo Entry(int resid) => ResourceClass.GetNestedTypes()
            .SelectMany(t => t.GetFields()).FirstOrDefault(f => f.IsLiteral && f.GetRawConstantValue() is int v && v == resid);

        /// <summary>The XML file of a layout, menu, ... resource, as shipped in the app's assembly.</summary>
        internal XElement GetXml(int resid) => Load(GetResourceTypeName(resid) + "/" + GetResourceEntryName(resid) + ".xml");

        /// <summary>A value declared in the values folder, e.g. ("color", "white").</summary>
        internal XElement GetValue(string type, string name) => ActivityThread.AppAssembly.GetManifestResourceNames()
            .Where(n => n.StartsWith("values/")).SelectMany(n => Load(n).Elements(type))
            .FirstOrDefault(e => (string)e.Attribute("name") == name);

        public int GetColor(int resid)
        {
            // A color that is not found gives 0 here, whereas Android throws
            // Resources.NotFoundException.
            var text = GetValue("color", GetResourceEntryName(resid))?.Value.Trim().TrimStart('#') ?? "0";
            return (int)Convert.ToUInt32(text.Length == 6 ? "FF" + text : text, 16);
        }

        private static XElement Load(string name)
        {
            using var stream = ActivityThread.AppAssembly.GetManifestResourceStream(name);
            return stream == null ? null : XElement.Load(stream);
        }
    }

    public class ColorStateList : Java.Lang.Object
    {
        public Android.Graphics.Color DefaultColor { get; private init; }
        public static ColorStateList ValueOf(Android.Graphics.Color color) => new() { DefaultColor = color };
    }
}
