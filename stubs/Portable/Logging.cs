// Stand-in for MvvmCross's logging host (MvvmCross.Logging): a default logger from the registered ILoggerFactory.
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace MvvmCross.Logging;

public static class MvxLogHost
{
    public static ILogger Default
        => Mvx.IoCProvider != null && Mvx.IoCProvider.TryResolve<ILoggerFactory>(out var factory)
            ? factory.CreateLogger("Default")
            : NullLogger.Instance;
}
