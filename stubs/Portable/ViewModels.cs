// Stand-in for MvvmCross's view model types (MvvmCross.ViewModels): property change notification,
// the view model lifecycle, observable collections, bundles, view model requests and the loader.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Microsoft.Extensions.Logging;
using MvvmCross.Navigation;

namespace MvvmCross.ViewModels;

public interface IMvxViewModel
{
    void ViewCreated();
    void ViewAppearing();
    void ViewAppeared();
    void ViewDisappearing();
    void ViewDisappeared();
    void ViewDestroy(bool viewFinishing = true);
    void Prepare();
    Task Initialize();
}

public interface IMvxViewModel<TParameter> : IMvxViewModel
{
    void Prepare(TParameter parameter);
}

public class MvxNotifyPropertyChanged : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>Stores the value and raises PropertyChanged, only when the value changes.</summary>
    protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(storage, value)) return false;
        storage = value;
        RaisePropertyChanged(propertyName);
        return true;
    }

    /// <summary>
    /// The event is raised at once on the calling thread. MvvmCross's version returns a Task and by
    /// default marshals the event to the main thread.
    /// </summary>
    public void RaisePropertyChanged(string propertyName)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}

public class MvxViewModel : MvxNotifyPropertyChanged, IMvxViewModel
{
    public virtual void ViewCreated() { }
    public virtual void ViewAppearing() { }
    public virtual void ViewAppeared() { }
    public virtual void ViewDisappearing() { }
    public virtual void ViewDisappeared() { }
    public virtual void ViewDestroy(bool viewFinishing = true) { }
    public virtual void Prepare() { }
    public virtual Task Initialize() => Task.CompletedTask;
}

public class MvxNavigationViewModel : MvxViewModel
{
    public MvxNavigationViewModel(ILoggerFactory logFactory, IMvxNavigationService navigationService)
    {
        LoggerFactory = logFactory;
        NavigationService = navigationService;
        Log = logFactory?.CreateLogger(GetType().Name);
    }

    protected ILogger Log { get; }
    protected ILoggerFactory LoggerFactory { get; }
    protected IMvxNavigationService NavigationService { get; }
}

public class MvxObservableCollection<T> : ObservableCollection<T>
{
    public MvxObservableCollection() { }
    public MvxObservableCollection(IEnumerable<T> items) : base(items) { }

    public void AddRange(IEnumerable<T> items) => Change(items, Items.Add);

    public void RemoveItems(IEnumerable<T> items) => Change(items, item => Items.Remove(item));

    // Applies the whole batch, then raises one Reset.
    private void Change(IEnumerable<T> items, Action<T> apply)
    {
        CheckReentrancy();
        foreach (var item in items.ToList()) apply(item);
        OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
        OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }
}

public interface IMvxBundle
{
    IDictionary<string, string> Data { get; }
}

public class MvxBundle : IMvxBundle
{
    public MvxBundle(IDictionary<string, string> data = null) => Data = data ?? new Dictionary<string, string>();

    public IDictionary<string, string> Data { get; }
}

public class MvxViewModelRequest
{
    public MvxViewModelRequest() { }
    public MvxViewModelRequest(Type viewModelType) => ViewModelType = viewModelType;

    public Type ViewModelType { get; set; }
    public IDictionary<string, string> PresentationValues { get; set; }
    public IDictionary<string, string> ParameterValues { get; set; }
}

public class MvxViewModelInstanceRequest : MvxViewModelRequest
{
    public MvxViewModelInstanceRequest(IMvxViewModel viewModelInstance) : base(viewModelInstance?.GetType())
        => ViewModelInstance = viewModelInstance;

    public IMvxViewModel ViewModelInstance { get; set; }
}

public interface IMvxViewModelLoader
{
    IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState);
}

public class MvxViewModelLoader : IMvxViewModelLoader
{
    /// <summary>
    /// An instance request gives its instance; otherwise the type is constructed through the IoC
    /// container, prepared and initialised (Initialize is waited for).
    /// </summary>
    public IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState)
    {
        if (request is MvxViewModelInstanceRequest instanceRequest && instanceRequest.ViewModelInstance != null)
            return instanceRequest.ViewModelInstance;

        var viewModel = (IMvxViewModel)Mvx.IoCProvider.IoCConstruct(request.ViewModelType);
        viewModel.Prepare();
        // savedState is ignored here. MvvmCross reloads state from it, and instead of waiting it
        // starts Initialize and keeps the running task on the view model.
        viewModel.Initialize().GetAwaiter().GetResult();
        return viewModel;
    }
}

public interface IMvxApplication
{
    void Initialize();
}

public class MvxApplication : IMvxApplication
{
    public virtual void Initialize() { }
}
