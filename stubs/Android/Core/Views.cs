// Stand-in for Android.Views: the view tree (ids, visibility, click events), the layout inflater that builds
// views from the app's layout XML, and menus built from its menu XML.
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public class View : Java.Lang.Object
    {
        public const string AndroidNs = "http://schemas.android.com/apk/res/android";
        public const string AppNs = "http://schemas.android.com/apk/res-auto";

        public View(Context context) { Context = context; }

        public View(Context context, IAttributeSet attrs) : this(context)
        {
            Attributes = attrs;
            Id = ResourceId(attrs?.GetAttributeValue(AndroidNs, "id"));
            if (attrs?.GetAttributeValue(AndroidNs, "visibility") is { } visibility)
                Visibility = Enum.Parse<ViewStates>(visibility, true);
        }

        public Context Context { get; }
        /// <summary>The attributes the view was inflated with (bindings read them).</summary>
        public IAttributeSet Attributes { get; }
        /// <summary>
        /// A view inflated without an id, or built in code, has Id 0 here, unlike Android, where an
        /// unset id is NO_ID (-1), so FindViewById(0) can match such a view.
        /// </summary>
        public int Id { get; set; }
        public ViewStates Visibility { get; set; }
        public ViewGroup Parent { get; internal set; }
        public string ContentDescription { get; set; }
        public Android.Graphics.Color? BackgroundColor { get; private set; }

        public event EventHandler Click;
        public event EventHandler<LongClickEventArgs> LongClick;

        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        public bool PerformLongClick()
        {
            LongClick?.Invoke(this, new LongClickEventArgs(true));
            return LongClick != null;
        }

        public void SetBackgroundColor(Android.Graphics.Color color) => BackgroundColor = color;
        /// <summary>
        /// Always true here, whereas Android returns false when the view cannot take focus, for
        /// instance when it is not focusable or not visible.
        /// </summary>
        public bool RequestFocus() => true;

        public virtual View FindViewById(int id) => Id == id ? this : null;
        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;

        /// <summary>Resolves "@+id/name", "@id/name", "@drawable/name" ... to the app's resource id.</summary>
        public static int ResourceId(string reference)
        {
            if (reference == null || !reference.StartsWith('@')) return 0;
            var parts = reference.TrimStart('@', '+').Split('/');
            return Android.Content.Res.Resources.App.GetIdentifier(parts[1], parts[0], null);
        }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled) { Handled = handled; }
            public bool Handled { get; set; }
        }
    }

    public class ViewGroup : View
    {
        private readonly List<View> _children = new();

        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public IReadOnlyList<View> Children => _children;
        public virtual int ChildCount => _children.Count;

        public View GetChildAt(int index) => _children[index];

        public virtual void AddView(View child)
        {
            // A child that already has a parent is moved here, while Android throws
            // IllegalStateException for such a child until it is removed from its old parent.
            child.Parent?._children.Remove(child);
            _children.Add(child);
            child.Parent = this;
        }

        public void RemoveView(View child)
        {
            if (_children.Remove(child)) child.Parent = null;
        }

        public void RemoveAllViews()
        {
            foreach (var child in _children) child.Parent = null;
            _children.Clear();
        }

        public override View FindViewById(int id) => base.FindViewById(id) ?? _children.Select(c => c.FindViewById(id)).FirstOrDefault(v => v != null);
    }

    public class MotionEvent : Java.Lang.Object { }

    /// <summary>Builds views from the app's layout XML: element names are view class names (Java-style for library views).</summary>
    public class LayoutInflater : Java.Lang.Object
    {
        private static readonly Dictionary<string, Type> _types = new(StringComparer.OrdinalIgnoreCase);
        private static readonly string[] _prefixes = { "Android.Widget.", "Android.Views.", "Android.Webkit.", "MvvmCross.Platforms.Android.Binding.Views." };

        /// <summary>Where view classes are looked up; the MvvmCross setup adds its Android view assemblies.</summary>
        public static List<Assembly> ViewAssemblies { get; } = new() { typeof(View).Assembly };

        public LayoutInflater(Context context) { Context = context; }

        public Context Context { get; }

        public static LayoutInflater From(Context context) => new(context);

        /// <summary>Inflates the layout; with a root the layout is added to it and the root is returned.</summary>
        public View Inflate(int resource, ViewGroup root)
        {
            var view = Create(Context.Resources.GetXml(resource));
            if (root == null) return view;
            root.AddView(view);
            return root;
        }

        public View Create(XElement element)
        {
            // Only view class elements are resolved here: merge and include elements end in this
            // exception, while Android's inflater handles them.
            var type = Resolve(element.Name.LocalName) ?? throw new InvalidOperationException("Unknown view class " + element.Name.LocalName);
            var view = (View)Activator.CreateInstance(type, Context, new XmlAttributeSet(element));
            foreach (var child in element.Elements()) ((ViewGroup)view).AddView(Create(child));
            return view;
        }

        public static Type Resolve(string name)
        {
            lock (_types)
            {
                if (_types.Count == 0 || !_types.ContainsKey(name))
                {
                    var all = ViewAssemblies.Append(Android.App.ActivityThread.AppAssembly).Where(a => a != null).Distinct()
                        .SelectMany(a => a.GetTypes()).Where(t => typeof(View).IsAssignableFrom(t)).ToList();
                    var names = name.Contains('.') ? new[] { name, name.StartsWith("com.") ? name[4..] : name } : _prefixes.Select(p => p + name);
                    _types[name] = names.Select(n => all.FirstOrDefault(t => string.Equals(t.FullName, n, StringComparison.OrdinalIgnoreCase))).FirstOrDefault(t => t != null);
                }
                return _types[name];
            }
        }

        private sealed class XmlAttributeSet(XElement element) : IAttributeSet
        {
            public string GetAttributeValue(string namespaceUri, string name) => (string)element.Attribute(XName.Get(name, namespaceUri ?? ""));
        }
    }

    public interface IMenu
    {
        IMenuItem FindItem(int id);
        IMenuItem GetItem(int index);
        int Size();
        void Clear();
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        string Title { get; }
        Drawable Icon { get; }
        View ActionView { get; }
        bool IsChecked { get; }
        IMenuItem SetChecked(bool @checked);
    }

    public class Menu : Java.Lang.Object, IMenu
    {
        public List<IMenuItem> Items { get; } = new();
        /// <summary>Whether checking one item unchecks the others (a navigation bar's menu).</summary>
        public bool SingleChecked { get; set; }

        public IMenuItem FindItem(int id) => Items.FirstOrDefault(i => i.ItemId == id);
        public IMenuItem GetItem(int index) => Items[index];
        public int Size() => Items.Count;
        public void Clear() => Items.Clear();
    }

    public class MenuItem : Java.Lang.Object, IMenuItem
    {
        public int ItemId { get; init; }
        public string Title { get; init; }
        public Drawable Icon { get; init; }
        public View ActionView { get; init; }
        public bool IsChecked { get; private set; }

        public Menu Owner { get; init; }

        public IMenuItem SetChecked(bool @checked)
        {
            if (@checked && Owner?.SingleChecked == true)
                foreach (var item in Owner.Items.OfType<MenuItem>()) item.IsChecked = false;
            IsChecked = @checked;
            return this;
        }
    }

    /// <summary>Adds the items of a menu XML resource to a menu.</summary>
    public class MenuInflater : Java.Lang.Object
    {
        private readonly Context _context;

        public MenuInflater(Context context) { _context = context; }

        public void Inflate(int menuRes, IMenu menu)
        {
            XNamespace android = View.AndroidNs, app = View.AppNs;
            // Only item elements directly under the menu root are read: items inside group
            // elements and submenus are left out, unlike Android's MenuInflater.
            foreach (var item in _context.Resources.GetXml(menuRes).Elements("item"))
            {
                var actionViewClass = (string)item.Attribute(app + "actionViewClass");
                ((Menu)menu).Items.Add(new MenuItem
                {
                    Owner = (Menu)menu,
                    ItemId = View.ResourceId((string)item.Attribute(android + "id")),
                    Title = (string)item.Attribute(android + "title"),
                    Icon = item.Attribute(android + "icon") is { } icon ? new Drawable { Name = icon.Value.Split('/').Last() } : null,
                    ActionView = actionViewClass == null ? null : (View)Activator.CreateInstance(LayoutInflater.Resolve(actionViewClass), _context)
                });
            }
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction { Done = 6 }

    public enum ShowFlags { Implicit = 1 }

    public class InputMethodManager : Java.Lang.Object
    {
        /// <summary>
        /// Does nothing here; Android asks the input method to show the soft keyboard for the view.
        /// </summary>
        public void ShowSoftInput(View view, ShowFlags flags) { }
    }
}
