// Stand-in for MvvmCross's binding layer on Android: "local:MvxBind" expressions on inflated views, bound to
// a data context by property path (following property changes, on the UI thread), with value converters,
// the custom target binding factories a setup registers, and the Visibility plugin's converter base.
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows.Input;
using Android.OS;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Converters;

namespace MvvmCross.Binding
{
    public enum MvxBindingMode { Default, TwoWay, OneWay, OneTime, OneWayToSource }
}

namespace MvvmCross.Binding.Bindings.Target
{
    public interface IMvxTargetBinding : IDisposable
    {
        Type TargetValueType { get; }
        MvxBindingMode DefaultMode { get; }
        void SetValue(object value);
        /// <summary>Raised when the view changes the value itself (two-way bindings).</summary>
        event EventHandler<object> ValueChanged;
    }

    public abstract class MvxTargetBinding : IMvxTargetBinding
    {
        public abstract Type TargetValueType { get; }
        public virtual MvxBindingMode DefaultMode => MvxBindingMode.OneWay;
        public abstract void SetValue(object value);
        public event EventHandler<object> ValueChanged;
        protected void FireValueChanged(object value) => ValueChanged?.Invoke(this, value);
        public virtual void Dispose() { }
    }

    public abstract class MvxTargetBinding<TTarget, TValue> : MvxTargetBinding where TTarget : class
    {
        protected MvxTargetBinding(TTarget target) { Target = target; }

        protected TTarget Target { get; }
        public override Type TargetValueType => typeof(TValue);

        public override void SetValue(object value) => SetValue(value is TValue typed ? typed : default);
        protected abstract void SetValue(TValue value);
    }
}

namespace MvvmCross.Binding.Bindings.Target.Construction
{
    public interface IMvxTargetBindingFactoryRegistry
    {
        void RegisterFactory(Type targetType, string targetName, Func<object, IMvxTargetBinding> factory);
        bool TryCreateBinding(object target, string targetName, out IMvxTargetBinding binding);
    }

    public class MvxTargetBindingFactoryRegistry : IMvxTargetBindingFactoryRegistry
    {
        private readonly Dictionary<(Type, string), Func<object, IMvxTargetBinding>> _factories = new();

        public void RegisterFactory(Type targetType, string targetName, Func<object, IMvxTargetBinding> factory) => _factories[(targetType, targetName)] = factory;

        /// <summary>Finds a factory for the target's class or one of its base classes.</summary>
        public bool TryCreateBinding(object target, string targetName, out IMvxTargetBinding binding)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
                if (_factories.TryGetValue((type, targetName), out var factory))
                {
                    binding = factory(target);
                    return true;
                }
            binding = null;
            return false;
        }
    }

    public static class MvxTargetBindingFactoryRegistryExtensions
    {
        public static void RegisterCustomBindingFactory<TView>(this IMvxTargetBindingFactoryRegistry registry, string customName, Func<TView, IMvxTargetBinding> creator)
            where TView : class => registry.RegisterFactory(typeof(TView), customName, view => creator((TView)view));
    }
}

namespace MvvmCross.Converters
{
    public interface IMvxValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public abstract class MvxValueConverter<TFrom> : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => Convert((TFrom)value, targetType, parameter, culture);
        protected virtual object Convert(TFrom value, Type targetType, object parameter, CultureInfo culture) => value;
    }

    public abstract class MvxValueConverter<TFrom, TTo> : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => Convert((TFrom)value, targetType, parameter, culture);
        protected virtual TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture) => default;
    }

    /// <summary>Converters by the name bindings use: the class name less "ValueConverter" or "Converter".</summary>
    public class MvxValueConverterRegistry
    {
        private readonly Dictionary<string, IMvxValueConverter> _converters = new();

        public void Fill(IEnumerable<Assembly> assemblies)
        {
            foreach (var type in assemblies.SelectMany(a => a.GetTypes()).Where(t => !t.IsAbstract && typeof(IMvxValueConverter).IsAssignableFrom(t)))
                _converters[type.Name.Replace("ValueConverter", "").Replace("Converter", "")] = (IMvxValueConverter)Activator.CreateInstance(type);
        }

        public IMvxValueConverter Find(string name) => name != null && _converters.TryGetValue(name, out var converter) ? converter : null;
    }
}

namespace MvvmCross.UI
{
    public enum MvxVisibility { Visible, Collapsed, Hidden }
}

namespace MvvmCross.Plugin.Visibility
{
    public interface IMvxNativeVisibility
    {
        object ToNative(MvvmCross.UI.MvxVisibility visibility);
    }

    /// <summary>Gives the platform's visibility for a value, through the plugin's native visibility.</summary>
    public abstract class MvxBaseVisibilityValueConverter<T> : MvxValueConverter<T>
    {
        protected override object Convert(T value, Type targetType, object parameter, CultureInfo culture) =>
            Mvx.IoCProvider.Resolve<IMvxNativeVisibility>().ToNative(Convert(value, parameter, culture));

        protected abstract MvvmCross.UI.MvxVisibility Convert(T value, object parameter, CultureInfo culture);
    }
}

namespace MvvmCross.Binding.BindingContext
{
    public interface IMvxBindingContextOwner
    {
        MvxBindingContext BindingContext { get; }
    }

    /// <summary>Holds a view tree's bindings and the object they read; a new data context rebinds them all.</summary>
    public class MvxBindingContext : IDisposable
    {
        private readonly List<MvxPropertyBinding> _bindings = new();
        private object _dataContext;

        public object DataContext
        {
            get => _dataContext;
            set
            {
                _dataContext = value;
                foreach (var binding in _bindings) binding.SetSource(value);
            }
        }

        /// <summary>Applies the "MvxBind" attribute of each view in the tree.</summary>
        public void Bind(View view)
        {
            if (view.Attributes?.GetAttributeValue(View.AppNs, "MvxBind") is { } text)
                foreach (var description in text.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                {
                    var binding = new MvxPropertyBinding(view, description);
                    _bindings.Add(binding);
                    binding.SetSource(_dataContext);
                }
            if (view is ViewGroup group)
                foreach (var child in group.Children) Bind(child);
        }

        public void Dispose()
        {
            foreach (var binding in _bindings) binding.Dispose();
            _bindings.Clear();
        }
    }

    public class MvxTaskBasedBindingContext : MvxBindingContext { }

    /// <summary>One "Target Path, Converter=Name, ConverterParameter=Value, Mode=TwoWay" binding.</summary>
    internal sealed class MvxPropertyBinding : IDisposable
    {
        private readonly string[] _path;
        private readonly IMvxValueConverter _converter;
        private readonly string _parameter;
        private readonly IMvxTargetBinding _target;
        private readonly List<INotifyPropertyChanged> _observed = new();
        private object _source;

        public MvxPropertyBinding(View view, string description)
        {
            var parts = description.Split(',', StringSplitOptions.TrimEntries);
            var head = parts[0].Split(' ', 2, StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
            var options = parts.Skip(1).Select(p => p.Split('=', 2, StringSplitOptions.TrimEntries)).ToDictionary(p => p[0], p => p[1]);
            _path = head.Length < 2 || head[1] == "." ? Array.Empty<string>() : head[1].Split('.');
            _converter = Mvx.IoCProvider.Resolve<MvxValueConverterRegistry>().Find(options.GetValueOrDefault("Converter"));
            _parameter = options.GetValueOrDefault("ConverterParameter");
            _target = Mvx.IoCProvider.Resolve<IMvxTargetBindingFactoryRegistry>().TryCreateBinding(view, head[0], out var custom) ? custom : MvxViewTargetBinding.Create(view, head[0]);
            // Only TwoWay changes anything here: OneTime and OneWayToSource bindings still follow
            // source changes into the view, while MvvmCross sets a OneTime target once and never
            // sets a OneWayToSource target from the source.
            if (options.GetValueOrDefault("Mode") == "TwoWay" || _target.DefaultMode == MvxBindingMode.TwoWay)
                _target.ValueChanged += (_, value) => WriteSource(value);
        }

        public void SetSource(object source)
        {
            _source = source;
            Update();
        }

        // Follows the path, watching each object on it, and sets the target on the UI thread.
        private void Update()
        {
            foreach (var observed in _observed) observed.PropertyChanged -= OnPropertyChanged;
            _observed.Clear();
            var value = _source;
            foreach (var name in _path)
            {
                // Nothing is set while the path cannot be followed (no source yet, or a null on the way).
                if (value == null) return;
                if (value is INotifyPropertyChanged notifying)
                {
                    notifying.PropertyChanged += OnPropertyChanged;
                    _observed.Add(notifying);
                }
                value = value.GetType().GetProperty(name)?.GetValue(value);
            }
            if (_converter != null) value = _converter.Convert(value, _target.TargetValueType, _parameter, CultureInfo.CurrentUICulture);
            Looper.MainLooper.Run(() => _target.SetValue(value));
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || _path.Contains(e.PropertyName)) Update();
        }

        private void WriteSource(object value)
        {
            var owner = _path.SkipLast(1).Aggregate(_source, (o, name) => o?.GetType().GetProperty(name)?.GetValue(o));
            // No converter is applied on the way back: the view's value is written to the source
            // unchanged, while MvvmCross passes it through the converter's ConvertBack, which this
            // stub's converter interface does not have.
            owner?.GetType().GetProperty(_path.Last())?.SetValue(owner, value);
        }

        public void Dispose()
        {
            foreach (var observed in _observed) observed.PropertyChanged -= OnPropertyChanged;
            _observed.Clear();
            _target.Dispose();
        }
    }

    /// <summary>The built-in targets: Click and LongClick run a command, Visibility, DrawableId, two-way Checked,
    /// and otherwise the view's property of that name.</summary>
    internal sealed class MvxViewTargetBinding : MvxTargetBinding
    {
        private readonly View _view;
        private readonly string _name;
        private readonly PropertyInfo _property;
        private ICommand _command;
        private bool _setting;

        private MvxViewTargetBinding(View view, string name)
        {
            (_view, _name) = (view, name);
            _property = view.GetType().GetProperty(name);
            if (name == "Click") view.Click += (_, _) => Run();
            if (name == "LongClick") view.LongClick += (_, _) => Run();
            if (name == "Checked" && view is CompoundButton button) button.CheckedChange += (_, e) => { if (!_setting) FireValueChanged(e.IsChecked); };
        }

        public static IMvxTargetBinding Create(View view, string name) => new MvxViewTargetBinding(view, name);

        public override Type TargetValueType => _name switch
        {
            "Click" or "LongClick" => typeof(ICommand),
            "DrawableId" => typeof(int),
            "Visibility" => typeof(ViewStates),
            _ => _property?.PropertyType ?? typeof(object)
        };

        public override MvxBindingMode DefaultMode => _name == "Checked" ? MvxBindingMode.TwoWay : MvxBindingMode.OneWay;

        public override void SetValue(object value)
        {
            _setting = true;
            try { Set(value); }
            finally { _setting = false; }
        }

        private void Set(object value)
        {
            switch (_name)
            {
                case "Click" or "LongClick":
                    _command = value as ICommand;
                    break;
                case "Visibility":
                    _view.Visibility = value is ViewStates states ? states : value is true ? ViewStates.Visible : ViewStates.Gone;
                    break;
                case "DrawableId":
                    ((ImageView)_view).SetImageResource(value as int? ?? 0);
                    break;
                default:
                    // An unknown target throws here, while MvvmCross only traces a warning that
                    // the target binding could not be created and leaves that binding inactive.
                    if (_property == null) throw new InvalidOperationException($"{_view.GetType().Name} has no bindable {_name}");
                    _property.SetValue(_view, _property.PropertyType == typeof(string) ? value?.ToString() : value);
                    break;
            }
        }

        private void Run()
        {
            if (_command?.CanExecute(null) == true) _command.Execute(null);
        }
    }
}
