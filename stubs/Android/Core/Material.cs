// Stand-in for Google Material (toolbar, bottom navigation, alert dialog builder, snackbar, text fields),
// MAUI Essentials' ApplicationModel and Networking, and CheeseBind's view binding.
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace Google.Android.Material.AppBar
{
    public class MaterialToolbar : AndroidX.AppCompat.Widget.Toolbar
    {
        public MaterialToolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace Google.Android.Material.Navigation
{
    public class NavigationBarView : FrameLayout
    {
        private IOnItemSelectedListener _listener;

        public NavigationBarView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (attrs.GetAttributeValue(AppNs, "menu") is { } menu)
                new MenuInflater(context).Inflate(ResourceId(menu), Menu);
            Menu.GetItem(0).SetChecked(true);
        }

        public IMenu Menu { get; } = new Menu { SingleChecked = true };

        public void SetOnItemSelectedListener(IOnItemSelectedListener listener) => _listener = listener;

        /// <summary>A tap on the item with that id.</summary>
        public void Select(int itemId)
        {
            var item = Menu.FindItem(itemId);
            if (item != null && _listener?.OnNavigationItemSelected(item) != false) item.SetChecked(true);
        }

        public interface IOnItemSelectedListener
        {
            bool OnNavigationItemSelected(IMenuItem item);
        }
    }
}

namespace Google.Android.Material.BottomNavigation
{
    public class BottomNavigationView : Google.Android.Material.Navigation.NavigationBarView
    {
        public BottomNavigationView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace Google.Android.Material.TextField
{
    public class TextInputLayout : LinearLayout
    {
        public TextInputLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public string Hint { get; set; }
    }

    public class TextInputEditText : EditText
    {
        public TextInputEditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace Google.Android.Material.Dialog
{
    public class MaterialAlertDialogBuilder : Java.Lang.Object
    {
        private string _title, _message;
        private View _view;
        private bool _cancelable = true, _multiChoice;
        private string[] _items;
        private bool[] _checked;
        private int _checkedItem = -1;
        private EventHandler<DialogClickEventArgs> _itemHandler;
        private readonly Dictionary<DialogButtonType, (string, EventHandler<DialogClickEventArgs>)> _buttons = new();

        /// <summary>
        /// The context and theme are ignored, whereas Material applies the given theme overlay to
        /// the dialog.
        /// </summary>
        public MaterialAlertDialogBuilder(Context context, int overrideThemeResId) { }

        public MaterialAlertDialogBuilder SetTitle(string title) { _title = title; return this; }
        public MaterialAlertDialogBuilder SetMessage(string message) { _message = message; return this; }
        public MaterialAlertDialogBuilder SetView(View view) { _view = view; return this; }
        public MaterialAlertDialogBuilder SetCancelable(bool cancelable) { _cancelable = cancelable; return this; }

        public MaterialAlertDialogBuilder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
        {
            _buttons[DialogButtonType.Positive] = (text, handler);
            return this;
        }

        public MaterialAlertDialogBuilder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
        {
            _buttons[DialogButtonType.Negative] = (text, handler);
            return this;
        }

        /// <summary>
        /// Items are turned into plain strings, so any styling in the spans is lost, unlike
        /// Material, which shows them styled.
        /// </summary>
        public MaterialAlertDialogBuilder SetMultiChoiceItems(ISpanned[] items, bool[] checkedItems, EventHandler<DialogMultiChoiceClickEventArgs> handler)
        {
            (_items, _checked, _multiChoice) = (items.Select(i => i.ToString()).ToArray(), checkedItems, true);
            _itemHandler = (s, e) => handler(s, (DialogMultiChoiceClickEventArgs)e);
            return this;
        }

        public MaterialAlertDialogBuilder SetSingleChoiceItems(ISpanned[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler)
        {
            (_items, _checkedItem, _itemHandler) = (items.Select(i => i.ToString()).ToArray(), checkedItem, handler);
            return this;
        }

        public AlertDialog Create() => new()
        {
            Title = _title, Message = _message, View = _view, Cancelable = _cancelable, Items = _items, CheckedItems = _checked,
            CheckedItem = _checkedItem, MultiChoice = _multiChoice, ItemHandler = _itemHandler, ButtonHandlers = new(_buttons)
        };
    }
}

namespace Google.Android.Material.Snackbar
{
    /// <summary>A message at the bottom of the screen, printed as "snackbar: ..."; the device presses its action.</summary>
    public class Snackbar : Java.Lang.Object
    {
        private string _text, _actionText;
        private Action<View> _action;
        private View _view;

        public static Snackbar Current { get; private set; }

        /// <summary>
        /// The duration is ignored and the snackbar stays current until Dismiss, PerformAction or
        /// another Show, whereas Material hides it once that duration ends.
        /// </summary>
        public static Snackbar Make(View view, string text, int duration) => new() { _view = view, _text = text };

        public Snackbar SetAction(string text, Action<View> listener)
        {
            (_actionText, _action) = (text, listener);
            return this;
        }

        public void Show()
        {
            Current = this;
            Console.WriteLine("snackbar: " + _text + (_actionText == null ? "" : " [" + _actionText + "]"));
        }

        public void Dismiss()
        {
            if (Current == this) Current = null;
        }

        public void PerformAction()
        {
            Dismiss();
            _action?.Invoke(_view);
        }
    }
}

namespace Microsoft.Maui.ApplicationModel
{
    public static class Platform
    {
        /// <summary>
        /// Does nothing here, whereas MAUI uses Init to start tracking activities; CurrentActivity
        /// below reads the top of the back stack instead.
        /// </summary>
        public static void Init(Activity activity, global::Android.OS.Bundle bundle) { }

        /// <summary>The activity on top of the back stack.</summary>
        public static Activity CurrentActivity => ActivityThread.TopActivity;
    }
}

namespace Microsoft.Maui.Networking
{
    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public static class Connectivity
    {
        /// <summary>
        /// Only Internet or None is ever reported, from one flag, whereas MAUI can also report
        /// Local, ConstrainedInternet or Unknown.
        /// </summary>
        public static NetworkAccess NetworkAccess => ActivityThread.Online ? NetworkAccess.Internet : NetworkAccess.None;
    }
}

namespace CheeseBind
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class BindViewAttribute(int resourceId) : Attribute
    {
        public int ResourceId { get; } = resourceId;
    }

    /// <summary>Sets each [BindView] field to the view with its id.</summary>
    public static class Cheeseknife
    {
        public static void Bind(Activity target) => Bind(target, target.ContentView);

        public static void Bind(object target, View view)
        {
            foreach (var (field, id) in Fields(target)) field.SetValue(target, view.FindViewById(id));
        }

        public static void Reset(object target)
        {
            foreach (var (field, _) in Fields(target)) field.SetValue(target, null);
        }

        private static IEnumerable<(FieldInfo, int)> Fields(object target) => target.GetType()
            .GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .Where(f => f.GetCustomAttribute<BindViewAttribute>() != null)
            .Select(f => (f, f.GetCustomAttribute<BindViewAttribute>().ResourceId));
    }
}
