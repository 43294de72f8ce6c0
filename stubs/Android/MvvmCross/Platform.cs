// Stand-in for MvvmCross's Android platform: the setup and application, activities and fragments with their
// view model calls, the view presenter (activities by intent, tab fragments in the host's view pager), the
// view dispatcher, the single view model cache, the RecyclerView/SwipeRefreshLayout/ImageView binding views,
// and the Color and Visibility plugins.
using System.Collections;
using System.Collections.Specialized;
using System.Reflection;
using System.Windows.Input;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager.Widget;
using Microsoft.Extensions.Logging;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Converters;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.Plugin;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Platforms.Android.Core
{
    /// <summary>
    /// Imitates MvvmCross's Android layer. The application's OnCreate runs the setup, whose
    /// Initialize registers logging, the view model cache and loader, the presenter, the
    /// dispatcher, navigation, plugins, the binding registry and the converters, then initializes
    /// and registers the app. An activity takes its view model from the cache after a recreate,
    /// else loads it from the request in its intent or from its generic view model type. The
    /// presenter pairs each non-abstract activity or fragment type it finds with its first
    /// IMvxViewModel generic argument. Activities start by intent, and fragments become pages of
    /// the top activity's view pager.
    /// </summary>
    public abstract class MvxAndroidSetup
    {
        protected virtual IEnumerable<Assembly> AndroidViewAssemblies => new[] { typeof(View).Assembly, GetType().Assembly };

        protected virtual void InitializeFirstChance(IMvxIoCProvider iocProvider) =>
            iocProvider.RegisterSingleton<IMvxSingleViewModelCache>(new MvxSingleViewModelCache());

        protected virtual void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry) { }
        public virtual void LoadPlugins(IMvxPluginManager pluginManager) { }
        protected virtual ILoggerProvider CreateLogProvider() => null;
        protected virtual ILoggerFactory CreateLogFactory() => LoggerFactory.Create(_ => { });
        protected virtual IMvxAndroidViewPresenter CreateViewPresenter() => new MvxAndroidViewPresenter(AndroidViewAssemblies);
        protected abstract IMvxApplication CreateApp();

        /// <summary>Builds the container, logging, navigation, plugins, bindings and converters, then the app.</summary>
        public void Initialize(Application application)
        {
            var ioc = MvxIoCProvider.Initialize();
            ioc.RegisterSingleton(CreateLogFactory());
            if (CreateLogProvider() is { } provider) ioc.RegisterSingleton(provider);
            InitializeFirstChance(ioc);
            LayoutInflater.ViewAssemblies.AddRange(AndroidViewAssemblies.Except(LayoutInflater.ViewAssemblies));
            ioc.RegisterSingleton<IMvxViewModelLoader>(new MvxViewModelLoader());
            var presenter = CreateViewPresenter();
            ioc.RegisterSingleton(presenter);
            var dispatcher = new MvxAndroidViewDispatcher(presenter);
            ioc.RegisterSingleton<IMvxViewDispatcher>(dispatcher);
            ioc.RegisterSingleton<IMvxNavigationService>(new MvxNavigationService(ioc.Resolve<IMvxViewModelLoader>(), dispatcher, ioc));
            var plugins = new MvxPluginManager();
            ioc.RegisterSingleton<IMvxPluginManager>(plugins);
            LoadPlugins(plugins);
            var registry = new MvxTargetBindingFactoryRegistry();
            ioc.RegisterSingleton<IMvxTargetBindingFactoryRegistry>(registry);
            FillTargetFactories(registry);
            var app = CreateApp();
            var converters = new MvxValueConverterRegistry();
            converters.Fill(new[] { GetType().Assembly, app.GetType().Assembly }.Distinct());
            ioc.RegisterSingleton(converters);
            app.Initialize();
            ioc.RegisterSingleton(app);
        }
    }

    public abstract class MvxAndroidSetup<TApplication> : MvxAndroidSetup where TApplication : class, IMvxApplication, new()
    {
        protected override IMvxApplication CreateApp() => new TApplication();
    }
}

namespace MvvmCross.Platforms.Android.Views
{
    public abstract class MvxAndroidApplication : Application
    {
        protected MvxAndroidApplication() { }
        protected MvxAndroidApplication(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public abstract class MvxAndroidApplication<TMvxAndroidSetup, TApplication> : MvxAndroidApplication
        where TMvxAndroidSetup : MvvmCross.Platforms.Android.Core.MvxAndroidSetup<TApplication>, new()
        where TApplication : class, IMvxApplication, new()
    {
        protected MvxAndroidApplication() { }
        protected MvxAndroidApplication(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public override void OnCreate()
        {
            base.OnCreate();
            new TMvxAndroidSetup().Initialize(this);
        }
    }

    public interface IMvxSingleViewModelCache
    {
        void Cache(IMvxViewModel toCache, Bundle bundle);
        IMvxViewModel GetAndClear(Bundle bundle);
    }

    /// <summary>Keeps the view model of an activity that is being recreated.</summary>
    public class MvxSingleViewModelCache : IMvxSingleViewModelCache
    {
        private const string Key = "__mvxVMCacheKey";
        private IMvxViewModel _viewModel;

        public void Cache(IMvxViewModel toCache, Bundle bundle)
        {
            _viewModel = toCache;
            bundle.PutString(Key, "cached");
        }

        public IMvxViewModel GetAndClear(Bundle bundle)
        {
            var viewModel = _viewModel;
            _viewModel = null;
            return bundle?.GetString(Key) != null ? viewModel : null;
        }
    }

    public abstract class MvxActivity : AndroidX.AppCompat.App.AppCompatActivity, IMvxBindingContextOwner
    {
        internal const string RequestExtra = "mvx.request";

        public MvxBindingContext BindingContext { get; } = new MvxTaskBasedBindingContext();

        public object DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }

        public IMvxViewModel ViewModel
        {
            get => DataContext as IMvxViewModel;
            set => DataContext = value;
        }

        protected virtual Type ViewModelType => null;

        /// <summary>The view model comes from the single view model cache on a recreate, else from the
        /// navigation request, else it is made for the activity's view model type.</summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            ViewModel = Mvx.IoCProvider.Resolve<IMvxSingleViewModelCache>().GetAndClear(bundle)
                ?? Mvx.IoCProvider.Resolve<IMvxViewModelLoader>().LoadViewModel(
                    Intent?.Extras.GetValueOrDefault(RequestExtra) as MvxViewModelRequest ?? new MvxViewModelRequest(ViewModelType), null);
            ViewModel?.ViewCreated();
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            Mvx.IoCProvider.Resolve<IMvxSingleViewModelCache>().Cache(ViewModel, outState);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            ViewModel?.ViewDestroy(IsFinishing);
            BindingContext.Dispose();
        }

        public override void SetContentView(int layoutResID) => SetContentView(this.BindingInflate(layoutResID, null));
    }

    public abstract class MvxActivity<TViewModel> : MvxActivity where TViewModel : class, IMvxViewModel
    {
        protected override Type ViewModelType => typeof(TViewModel);

        public new TViewModel ViewModel
        {
            get => (TViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }
    }
}

namespace MvvmCross.Platforms.Android.Views.Fragments
{
    public class MvxFragment : AndroidX.Fragment.App.Fragment, IMvxBindingContextOwner
    {
        public MvxBindingContext BindingContext { get; } = new MvxTaskBasedBindingContext();

        public object DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }

        public IMvxViewModel ViewModel
        {
            get => DataContext as IMvxViewModel;
            set => DataContext = value;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            ViewModel?.ViewCreated();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            ViewModel?.ViewDestroy();
            BindingContext.Dispose();
        }
    }
}

namespace MvvmCross.Platforms.Android.Binding.BindingContext
{
    public static class MvxAndroidBindingContextHelpers
    {
        /// <summary>Inflates the layout and binds its "MvxBind" attributes to the owner's data context.</summary>
        public static View BindingInflate(this IMvxBindingContextOwner owner, int resourceId, ViewGroup viewGroup)
        {
            var context = owner as Context ?? (owner as AndroidX.Fragment.App.Fragment)?.Activity ?? Application.Context;
            var view = LayoutInflater.From(context).Inflate(resourceId, viewGroup);
            owner.BindingContext.Bind(view);
            return view;
        }
    }
}

namespace MvvmCross.Platforms.Android.Presenters.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class MvxActivityPresentationAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class MvxTabLayoutPresentationAttribute : Attribute
    {
        public int TabLayoutResourceId { get; set; }
        public int ViewPagerResourceId { get; set; }
        public Type ActivityHostViewModelType { get; set; }
        public Type FragmentHostViewType { get; set; }
    }
}

namespace MvvmCross.Platforms.Android.Presenters
{
    public interface IMvxAndroidViewPresenter
    {
        Task<bool> Show(MvxViewModelRequest request);
    }

    /// <summary>Shows activities by intent and tab fragments as pages of their host activity's view pager.</summary>
    public class MvxAndroidViewPresenter : IMvxAndroidViewPresenter
    {
        private readonly List<Type> _views;

        public MvxAndroidViewPresenter(IEnumerable<Assembly> androidViewAssemblies)
        {
            _views = androidViewAssemblies.Append(ActivityThread.AppAssembly).Distinct().SelectMany(a => a.GetTypes())
                .Where(t => !t.IsAbstract && (typeof(MvxActivity).IsAssignableFrom(t) || typeof(MvxFragment).IsAssignableFrom(t))).ToList();
        }

        public virtual Task<bool> Show(MvxViewModelRequest request)
        {
            var view = ViewType(request.ViewModelType);
            if (typeof(Activity).IsAssignableFrom(view))
            {
                var from = (Context)ActivityThread.TopActivity ?? Application.Context;
                ActivityThread.StartActivity(from, CreateIntentForRequest(request), -1);
                return Task.FromResult(true);
            }

            var host = ActivityThread.TopActivity as MvxActivity;
            // Only tab-layout placement is handled here. A fragment with no
            // MvxTabLayoutPresentation attribute matching the top activity makes First throw,
            // whereas MvvmCross's presenter also places fragments by its other presentation
            // attributes.
            var attribute = view.GetCustomAttributes<MvxTabLayoutPresentationAttribute>()
                .First(a => a.ActivityHostViewModelType == host?.ViewModel?.GetType() || a.FragmentHostViewType == host?.GetType());
            var pager = host.FindViewById<ViewPager>(attribute.ViewPagerResourceId);
            var adapter = (MvxFragmentPagerAdapter)(pager.Adapter ??= new MvxFragmentPagerAdapter());
            var fragment = (MvxFragment)Activator.CreateInstance(view);
            fragment.ViewModel = Mvx.IoCProvider.Resolve<IMvxViewModelLoader>().LoadViewModel(request, null);
            adapter.Add(fragment, host, pager);
            return Task.FromResult(true);
        }

        protected virtual Intent CreateIntentForRequest(MvxViewModelRequest request) =>
            new Intent(Application.Context, ViewType(request.ViewModelType)).PutExtra(MvxActivity.RequestExtra, request);

        private Type ViewType(Type viewModelType) => _views.FirstOrDefault(v => ViewModelTypeOf(v) == viewModelType)
            ?? throw new InvalidOperationException("No view for " + viewModelType.Name);

        private static Type ViewModelTypeOf(Type view)
        {
            for (var type = view; type != null; type = type.BaseType)
                if (type.IsGenericType && type.GetGenericArguments()[0] is var argument && typeof(IMvxViewModel).IsAssignableFrom(argument))
                    return argument;
            return null;
        }

        /// <summary>The pages of a view pager: every page is created at once; the shown one has the user visible hint.</summary>
        private sealed class MvxFragmentPagerAdapter : PagerAdapter
        {
            private readonly List<MvxFragment> _fragments = new();

            public override int Count => _fragments.Count;

            public void Add(MvxFragment fragment, MvxActivity host, ViewPager pager)
            {
                _fragments.Add(fragment);
                fragment.UserVisibleHint = false;
                pager.AddView(fragment.Attach(host, pager));
                if (_fragments.Count == 1) SetPrimaryItem(pager, 0);
            }

            public override void SetPrimaryItem(ViewGroup container, int position)
            {
                for (var i = 0; i < _fragments.Count; i++)
                    if (_fragments[i].UserVisibleHint != (i == position)) _fragments[i].UserVisibleHint = i == position;
            }
        }
    }

    /// <summary>Runs navigation on the UI thread.</summary>
    public class MvxAndroidViewDispatcher : IMvxViewDispatcher
    {
        private readonly IMvxAndroidViewPresenter _presenter;

        public MvxAndroidViewDispatcher(IMvxAndroidViewPresenter presenter) { _presenter = presenter; }

        public async Task<bool> ShowViewModel(MvxViewModelRequest request)
        {
            var shown = false;
            await ExecuteOnMainThreadAsync(() => shown = _presenter.Show(request).Result);
            return shown;
        }

        /// <summary>
        /// maskExceptions is ignored. An exception from the action is thrown straight to the caller
        /// on the UI thread, or faults the returned task otherwise. MvvmCross's dispatcher catches
        /// and logs it when the flag is true.
        /// </summary>
        public Task<bool> ExecuteOnMainThreadAsync(Action action, bool maskExceptions = true)
        {
            if (Looper.MainLooper.IsCurrentThread)
            {
                action();
                return Task.FromResult(true);
            }
            var done = new TaskCompletionSource<bool>();
            Looper.MainLooper.Post(() =>
            {
                try
                {
                    action();
                    done.SetResult(true);
                }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task;
        }
    }
}

namespace MvvmCross.DroidX.RecyclerView.ItemTemplates
{
    public interface IMvxTemplateSelector
    {
        int ItemTemplateId { get; set; }
        int GetItemViewType(object forItemObject);
        int GetItemLayoutId(int fromViewType);
    }
}

namespace MvvmCross.DroidX.RecyclerView
{
    public class MvxRecyclerViewHolder : AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder
    {
        public MvxRecyclerViewHolder(View itemView, MvxBindingContext bindingContext) : base(itemView) { BindingContext = bindingContext; }

        public MvxBindingContext BindingContext { get; }
        public object DataContext => BindingContext.DataContext;
    }

    /// <summary>A list whose rows are inflated from item templates and bound to the items of ItemsSource.</summary>
    public class MvxRecyclerView : AndroidX.RecyclerView.Widget.RecyclerView
    {
        /// <summary>
        /// Every row is inflated and bound as soon as the items change, and kept here, so no view
        /// is recycled. Android's RecyclerView creates holders only for rows on screen and rebinds
        /// them while scrolling.
        /// </summary>
        private readonly List<MvxRecyclerViewHolder> _holders = new();
        private readonly RowAdapter _adapter;
        private IEnumerable _itemsSource;

        public MvxRecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _adapter = new RowAdapter(this);
            var template = ResourceId(attrs.GetAttributeValue(AppNs, "MvxItemTemplate"));
            ItemTemplateSelector = attrs.GetAttributeValue(AppNs, "MvxTemplateSelector") is { } selector
                ? (IMvxTemplateSelector)Activator.CreateInstance(Type.GetType(selector, true))
                : new SingleTemplateSelector();
            ItemTemplateSelector.ItemTemplateId = template;
        }

        public IMvxTemplateSelector ItemTemplateSelector { get; set; }
        public ICommand ItemClick { get; set; }
        public ICommand ItemLongClick { get; set; }
        public IReadOnlyList<MvxRecyclerViewHolder> Rows => _holders;

        public IEnumerable ItemsSource
        {
            get => _itemsSource;
            set
            {
                if (_itemsSource is INotifyCollectionChanged old) old.CollectionChanged -= OnCollectionChanged;
                _itemsSource = value;
                if (value is INotifyCollectionChanged changing) changing.CollectionChanged += OnCollectionChanged;
                Refresh();
            }
        }

        public override Adapter GetAdapter() => _adapter;
        public override ViewHolder GetViewHolder(int position) => _holders[position];

        /// <summary>A tap on the row: the ItemClick command with its item, else the row's own click.</summary>
        public void PerformItemClick(int position, bool longClick)
        {
            var command = longClick ? ItemLongClick : ItemClick;
            var item = _holders[position].DataContext;
            if (command != null)
            {
                if (command.CanExecute(item)) command.Execute(item);
            }
            else if (longClick) _holders[position].ItemView.PerformLongClick();
            else _holders[position].ItemView.PerformClick();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Looper.MainLooper.Run(Refresh);

        // Makes one bound row per item, keeping the rows of items that are still there.
        private void Refresh()
        {
            var items = Snapshot();
            var old = _holders.ToList();
            _holders.Clear();
            foreach (var item in items)
            {
                var holder = old.FirstOrDefault(h => ReferenceEquals(h.DataContext, item));
                if (holder != null) old.Remove(holder);
                else
                {
                    var layout = ItemTemplateSelector.GetItemLayoutId(ItemTemplateSelector.GetItemViewType(item));
                    var row = LayoutInflater.From(Context).Inflate(layout, null);
                    holder = new MvxRecyclerViewHolder(row, new MvxTaskBasedBindingContext { DataContext = item });
                    holder.BindingContext.Bind(row);
                }
                _holders.Add(holder);
            }
            foreach (var holder in old) holder.BindingContext.Dispose();
        }

        private List<object> Snapshot()
        {
            for (var attempt = 0; ; attempt++)
                try { return _itemsSource?.Cast<object>().ToList() ?? new List<object>(); }
                catch (InvalidOperationException) when (attempt < 10) { Thread.Sleep(10); }
        }

        private sealed class RowAdapter(MvxRecyclerView owner) : Adapter
        {
            public override int ItemCount => owner._holders.Count;
        }

        private sealed class SingleTemplateSelector : IMvxTemplateSelector
        {
            public int ItemTemplateId { get; set; }
            public int GetItemViewType(object forItemObject) => 0;
            public int GetItemLayoutId(int fromViewType) => ItemTemplateId;
        }
    }
}

namespace MvvmCross.DroidX
{
    public class MvxSwipeRefreshLayout : AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout
    {
        public MvxSwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public ICommand RefreshCommand { get; set; }

        /// <summary>The user pulls the list down.</summary>
        public void PullToRefresh()
        {
            Refreshing = true;
            if (RefreshCommand?.CanExecute(null) == true) RefreshCommand.Execute(null);
        }
    }
}

namespace MvvmCross.Platforms.Android.Binding.Views
{
    /// <summary>
    /// ImageUrl here only stores the string and shows nothing, unlike MvvmCross's MvxImageView,
    /// which loads the picture from that address.
    /// </summary>
    public class MvxImageView : global::Android.Widget.ImageView
    {
        public MvxImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>The address of the picture shown.</summary>
        public string ImageUrl { get; set; }
    }
}

namespace MvvmCross.Plugin.Visibility.Platforms.Android
{
    public class Plugin : IMvxPlugin
    {
        public void Load() => Mvx.IoCProvider.RegisterSingleton<MvvmCross.Plugin.Visibility.IMvxNativeVisibility>(new NativeVisibility());

        private sealed class NativeVisibility : MvvmCross.Plugin.Visibility.IMvxNativeVisibility
        {
            public object ToNative(MvvmCross.UI.MvxVisibility visibility) => visibility switch
            {
                MvvmCross.UI.MvxVisibility.Visible => ViewStates.Visible,
                MvvmCross.UI.MvxVisibility.Hidden => ViewStates.Invisible,
                _ => ViewStates.Gone
            };
        }
    }
}

namespace MvvmCross.Plugin.Color.Platforms.Android
{
    public class Plugin : IMvxPlugin
    {
        /// <summary>The plugin gives native colours for MvxColor values; the app binds none, so it registers nothing.</summary>
        public void Load() { }
    }
}
