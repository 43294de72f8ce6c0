// Stand-in for Acr.UserDialogs: the loading indicator, written to Console.Out (the device's screen).
namespace Acr.UserDialogs;

public enum MaskType { Black, Gradient, Clear, None }

public interface IUserDialogs
{
    IDisposable Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null);
    void HideLoading();
}

public static class UserDialogs
{
    public static IUserDialogs Instance { get; set; }

    public static void Init(object application) => Instance ??= new UserDialogsImpl();
}

/// <summary>
/// One loader at a time, as on a device: a new one replaces the shown one, and hiding (HideLoading,
/// or disposing the handle of the loader still shown) prints "loading: hidden" once.
/// </summary>
public class UserDialogsImpl : IUserDialogs
{
    private readonly object _lock = new();
    private Handle _shown;

    public IDisposable Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null)
    {
        var handle = new Handle(this);
        if (!show) return handle;
        lock (_lock)
        {
            _shown = handle;
            Console.Out.WriteLine("loading: " + title);
        }
        return handle;
    }

    public void HideLoading() => Hide(null);

    // Hides the shown loader; with a handle given, only when that handle is the one shown.
    private void Hide(Handle handle)
    {
        lock (_lock)
        {
            if (_shown == null || (handle != null && handle != _shown)) return;
            _shown = null;
            Console.Out.WriteLine("loading: hidden");
        }
    }

    private sealed class Handle : IDisposable
    {
        private readonly UserDialogsImpl _owner;
        public Handle(UserDialogsImpl owner) => _owner = owner;
        public void Dispose() => _owner.Hide(this);
    }
}
