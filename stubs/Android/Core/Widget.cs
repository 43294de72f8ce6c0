// Stand-in for Android.Widget, Android.Graphics, Android.Text and Android.Webkit: the widgets the app's layouts
// and code use, colours and drawables with their tint, toasts (printed as "toast: ...") and the web view
// (printed as "web: ...").
using System.Text.RegularExpressions;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Graphics
{
    public readonly struct Color
    {
        private readonly int _argb;

        public Color(int argb) { _argb = argb; }

        public static Color White => new(unchecked((int)0xFFFFFFFF));
        public static Color Red => new(unchecked((int)0xFFFF0000));
        public static Color Gray => new(unchecked((int)0xFF888888));
        public static Color Transparent => new(0);

        public int ToArgb() => _argb;

        public override string ToString() =>
            _argb == White._argb ? "white" : _argb == Red._argb ? "red" : _argb == Gray._argb ? "gray" : _argb == 0 ? "transparent" : $"#{_argb:X8}";
    }

    public class PorterDuff : Java.Lang.Object
    {
        public enum Mode { SrcAtop = 9 }
    }

    public enum BlendMode { SrcAtop = 9 }

    public class ColorFilter : Java.Lang.Object
    {
        public Color Color { get; protected init; }
    }

    public class BlendModeColorFilter : ColorFilter
    {
        /// <summary>
        /// The mode is ignored here; only the colour is kept, as the tint of a drawable the filter
        /// is given to.
        /// </summary>
        public BlendModeColorFilter(Color color, BlendMode mode) { Color = color; }
    }

    public class PointF : Java.Lang.Object
    {
        public float X { get; set; }
        public float Y { get; set; }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        /// <summary>The drawable resource it was loaded from.</summary>
        public string Name { get; init; }
        public Color? Tint { get; private set; }

        public void SetColorFilter(ColorFilter colorFilter) => Tint = colorFilter.Color;
        public void SetColorFilter(Color color, PorterDuff.Mode mode) => Tint = color;

        public override string ToString() => Name + (Tint is { } tint ? " tint " + tint : "");
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { Color = color; }
        public Color Color { get; }
    }
}

namespace Android.Text
{
    public interface ISpanned { }

    public enum FromHtmlOptions { ModeLegacy = 0 }

    [Flags]
    public enum InputTypes { ClassText = 1, ClassNumber = 2, NumberFlagDecimal = 8192 }

    public class AfterTextChangedEventArgs : EventArgs { }

    public static class Html
    {
        /// <summary>
        /// Only strips tags: entities such as &amp;amp; stay as written and br or p tags give no
        /// line break, unlike Android's Html.fromHtml.
        /// </summary>
        public static ISpanned FromHtml(string source) => new SpannedString(Regex.Replace(source, "<[^>]*>", ""));
        public static ISpanned FromHtml(string source, FromHtmlOptions flags) => FromHtml(source);

        private sealed class SpannedString(string text) : Java.Lang.Object, ISpanned
        {
            public override string ToString() => text;
        }
    }
}

namespace Android.Widget
{
    public enum ToastLength { Short, Long }

    public class Toast : Java.Lang.Object
    {
        private string _text;

        public static Toast MakeText(Context context, string text, ToastLength duration) => new() { _text = text };

        public void Show() => Console.WriteLine("toast: " + _text);
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class TextView : View
    {
        private string _text;

        public TextView(Context context) : base(context) { }

        public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _text = attrs?.GetAttributeValue(AndroidNs, "text");
            Hint = attrs?.GetAttributeValue(AndroidNs, "hint");
        }

        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

        public string Text
        {
            get => _text;
            set
            {
                _text = value;
                AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs());
            }
        }

        public string Hint { get; set; }
        public InputTypes InputType { get; set; }
        public ColorStateList TextColor { get; private set; }

        public void SetTextColor(ColorStateList colors) => TextColor = colors;
        /// <summary>
        /// Does nothing here; Android changes the colour of the hint.
        /// </summary>
        public void SetHintTextColor(ColorStateList colors) { }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>
        /// Does nothing here; Android moves the cursor and throws when the index lies outside the
        /// text.
        /// </summary>
        public void SetSelection(int index) { }
    }

    public class Button : TextView
    {
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class CheckedTextView : TextView
    {
        public CheckedTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class CompoundButton : Button
    {
        private bool _checked;

        public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value) return;
                _checked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        public class CheckedChangeEventArgs(bool isChecked) : EventArgs
        {
            public bool IsChecked { get; } = isChecked;
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        /// <summary>
        /// Only raises CheckedChange: no radio button's Checked changes, and it fires even for the
        /// id already checked, while Android checks that button, unchecks the others and notifies
        /// only on a change.
        /// </summary>
        public void Check(int id) => CheckedChange?.Invoke(this, new CheckedChangeEventArgs(id));

        public class CheckedChangeEventArgs(int checkedId) : EventArgs
        {
            public int CheckedId { get; } = checkedId;
        }
    }

    public class SeekBar : View
    {
        public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        /// <summary>
        /// Setting Progress raises no ProgressChanged and is not clamped here, while Android's
        /// setProgress clamps it and notifies the listener with fromUser false.
        /// </summary>
        public int Progress { get; set; }

        public class ProgressChangedEventArgs : EventArgs { }
    }

    public class RatingBar : View
    {
        public RatingBar(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler<RatingBarChangeEventArgs> RatingBarChange;
        /// <summary>
        /// Setting Rating raises no RatingBarChange here, while Android notifies its listener with
        /// fromUser false.
        /// </summary>
        public float Rating { get; set; }

        public class RatingBarChangeEventArgs : EventArgs { }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }

        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (attrs?.GetAttributeValue(AndroidNs, "src") is { } src) Drawable = new Drawable { Name = src.Split('/').Last() };
        }

        public Drawable Drawable { get; private set; }
        public Color? ColorFilter { get; private set; }

        public void SetImageResource(int resId) => Drawable = resId == 0 ? null : new Drawable { Name = Context.Resources.GetResourceEntryName(resId) };
        public void SetColorFilter(Color color) => ColorFilter = color;
        public void SetColorFilter(Color color, PorterDuff.Mode mode) => ColorFilter = color;
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace Android.Webkit
{
    public class WebViewClient : Java.Lang.Object { }

    public class WebView : View
    {
        public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public string Url { get; private set; }

        public void LoadUrl(string url)
        {
            Url = url;
            Console.WriteLine("web: " + url);
        }

        public void SetWebViewClient(WebViewClient client) { }
    }
}
