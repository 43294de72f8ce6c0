// Stand-in for MvvmCross's view dispatcher contract (MvvmCross.Views); the Android side implements it.
using MvvmCross.ViewModels;

namespace MvvmCross.Views;

public interface IMvxViewDispatcher
{
    Task<bool> ShowViewModel(MvxViewModelRequest request);
    Task<bool> ExecuteOnMainThreadAsync(Action action, bool maskExceptions = true);
}
