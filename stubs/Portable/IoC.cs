// Stand-in for MvvmCross's IoC container (MvvmCross.IoC): type, factory and singleton registrations
// with constructor injection.
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace MvvmCross.IoC;

public interface IMvxIoCProvider
{
    void RegisterType<TInterface, TType>() where TInterface : class where TType : class, TInterface;
    void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class;
    void RegisterType(Type tFrom, Type tTo);
    void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class;
    void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class;
    void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface;
    void ConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface;
    T Resolve<T>() where T : class;
    object Resolve(Type type);
    bool CanResolve<T>() where T : class;
    bool CanResolve(Type type);
    bool TryResolve<T>(out T resolved) where T : class;
    T IoCConstruct<T>() where T : class;
    object IoCConstruct(Type type);
}

public class MvxIoCProvider : IMvxIoCProvider
{
    private readonly Dictionary<Type, Func<object>> _resolvers = new();
    private readonly object _lock = new();

    /// <summary>Makes a new container, registered in itself as IMvxIoCProvider, and makes it Mvx.IoCProvider.</summary>
    public static IMvxIoCProvider Initialize()
    {
        var provider = new MvxIoCProvider();
        provider.RegisterSingleton<IMvxIoCProvider>(provider);
        return Mvx.IoCProvider = provider;
    }

    private void Register(Type type, Func<object> resolver)
    {
        lock (_lock) _resolvers[type] = resolver;
    }

    private static Func<object> Once(Func<object> create)
    {
        var lazy = new Lazy<object>(create, LazyThreadSafetyMode.ExecutionAndPublication);
        return () => lazy.Value;
    }

    public void RegisterType<TInterface, TType>() where TInterface : class where TType : class, TInterface
        => RegisterType(typeof(TInterface), typeof(TType));

    public void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class
        => Register(typeof(TInterface), () => constructor());

    public void RegisterType(Type tFrom, Type tTo) => Register(tFrom, () => IoCConstruct(tTo));

    public void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class
        => Register(typeof(TInterface), () => theObject);

    public void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class
        => Register(typeof(TInterface), Once(() => theConstructor()));

    public void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
        => Register(typeof(TInterface), Once(() => IoCConstruct(typeof(TType))));

    public void ConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
        => RegisterSingleton<TInterface>(IoCConstruct<TType>());

    // The factory runs outside the lock, so a constructor may resolve its own dependencies freely.
    private Func<object> Find(Type type)
    {
        lock (_lock) return _resolvers.TryGetValue(type, out var resolver) ? resolver : null;
    }

    public T Resolve<T>() where T : class => (T)Resolve(typeof(T));

    /// <summary>
    /// An unregistered type throws InvalidOperationException here, where MvvmCross throws its own
    /// MvxIoCResolveException.
    /// </summary>
    public object Resolve(Type type)
        => (Find(type) ?? throw new InvalidOperationException($"Failed to resolve type {type.FullName}: it is not registered"))();

    public bool CanResolve<T>() where T : class => CanResolve(typeof(T));

    public bool CanResolve(Type type) => Find(type) != null;

    public bool TryResolve<T>(out T resolved) where T : class
    {
        var resolver = Find(typeof(T));
        resolved = resolver?.Invoke() as T;
        return resolved != null;
    }

    public T IoCConstruct<T>() where T : class => (T)IoCConstruct(typeof(T));

    /// <summary>Uses the public constructor with the most parameters that can all be resolved.</summary>
    public object IoCConstruct(Type type)
    {
        foreach (var ctor in type.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
        {
            var parameters = ctor.GetParameters();
            if (!parameters.All(p => CanResolve(p.ParameterType) || p.HasDefaultValue)) continue;
            var args = parameters.Select(p => CanResolve(p.ParameterType) ? Resolve(p.ParameterType) : p.DefaultValue).ToArray();
            try { return ctor.Invoke(args); }
            catch (TargetInvocationException e) when (e.InnerException != null) { ExceptionDispatchInfo.Throw(e.InnerException); }
        }
        // InvalidOperationException again, where MvvmCross throws MvxIoCResolveException.
        throw new InvalidOperationException($"Failed to construct {type.FullName}: no public constructor whose parameters all resolve");
    }
}

/// <summary>
/// Named by the app's linker-preserve list only; this container injects through constructors and
/// has no property injection, so the class has nothing to do.
/// </summary>
public class MvxPropertyInjector
{
    public MvxPropertyInjector() { }
}
