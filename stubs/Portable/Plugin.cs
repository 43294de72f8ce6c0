// Stand-in for MvvmCross's plugin loading (MvvmCross.Plugin): each plugin type is created and loaded once.
namespace MvvmCross.Plugin;

public interface IMvxPlugin
{
    void Load();
}

public interface IMvxPluginManager
{
    void EnsurePluginLoaded<TPlugin>(bool forceLoad = false) where TPlugin : IMvxPlugin;
}

public class MvxPluginManager : IMvxPluginManager
{
    private readonly HashSet<Type> _loaded = new();

    /// <summary>forceLoad is accepted for the callers' sake: every plugin asked for is loaded here.</summary>
    public void EnsurePluginLoaded<TPlugin>(bool forceLoad = false) where TPlugin : IMvxPlugin
    {
        lock (_loaded)
        {
            if (!_loaded.Add(typeof(TPlugin))) return;
        }
        ((IMvxPlugin)Activator.CreateInstance(typeof(TPlugin))).Load();
    }
}
