using Acr.UserDialogs;
using MvvmCross;
using MvvmCross.ViewModels;
using PersonGenerator.Core.Services;

namespace PersonGenerator.Core;

/// <summary>
/// The MvvmCross application: registers the services the Core owns. The platform's setup registers
/// the rest (popups, helpers, database, CSV, logging, navigation).
/// </summary>
public class App : MvxApplication
{
    public override void Initialize()
    {
        Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IBillingService, BillingService>();

        // Read at each resolve: UserDialogs.Init runs after setup, when the Android application starts.
        Mvx.IoCProvider.RegisterType<IUserDialogs>(() => UserDialogs.Instance);
    }
}
