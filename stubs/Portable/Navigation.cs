// Stand-in for MvvmCross's navigation service (MvvmCross.Navigation): creates the view model, runs
// its lifecycle and hands it to the view dispatcher to be shown.
using MvvmCross.IoC;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Navigation;

public interface IMvxNavigationService
{
    Task<bool> Navigate<TViewModel>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
        where TViewModel : IMvxViewModel;

    Task<bool> Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
        where TViewModel : IMvxViewModel<TParameter>;
}

public class MvxNavigationService : IMvxNavigationService
{
    private readonly IMvxViewDispatcher _viewDispatcher;
    private readonly IMvxIoCProvider _iocProvider;

    public MvxNavigationService(IMvxViewModelLoader viewModelLoader, IMvxViewDispatcher viewDispatcher, IMvxIoCProvider iocProvider)
    {
        ViewModelLoader = viewModelLoader;
        _viewDispatcher = viewDispatcher;
        _iocProvider = iocProvider;
    }

    public IMvxViewModelLoader ViewModelLoader { get; }

    private IMvxIoCProvider IoCProvider => _iocProvider ?? Mvx.IoCProvider;

    // Resolved at use when none was given, because the dispatcher may be registered after this service.
    private IMvxViewDispatcher ViewDispatcher => _viewDispatcher ?? IoCProvider.Resolve<IMvxViewDispatcher>();

    public async Task<bool> Navigate<TViewModel>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
        where TViewModel : IMvxViewModel
    {
        // The view model comes straight from the container with no navigation events. MvvmCross
        // builds it through ViewModelLoader and raises events around navigation.
        var viewModel = (TViewModel)IoCProvider.IoCConstruct(typeof(TViewModel));
        viewModel.Prepare();
        return await Show(viewModel, presentationBundle, cancellationToken);
    }

    public async Task<bool> Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
        where TViewModel : IMvxViewModel<TParameter>
    {
        var viewModel = (TViewModel)IoCProvider.IoCConstruct(typeof(TViewModel));
        viewModel.Prepare();
        viewModel.Prepare(param);
        return await Show(viewModel, presentationBundle, cancellationToken);
    }

    private async Task<bool> Show(IMvxViewModel viewModel, IMvxBundle presentationBundle, CancellationToken cancellationToken)
    {
        await viewModel.Initialize();
        cancellationToken.ThrowIfCancellationRequested();
        return await ViewDispatcher.ShowViewModel(new MvxViewModelInstanceRequest(viewModel) { PresentationValues = presentationBundle?.Data });
    }
}
