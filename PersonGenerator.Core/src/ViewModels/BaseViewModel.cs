using System;
using System.Collections.Generic;
using System.Linq;
using Acr.UserDialogs;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using PersonGenerator.Core.Models;
using PersonGenerator.Core.Services;
using SQLite;

namespace PersonGenerator.Core.ViewModels;

/// <summary>
/// What every screen shares: the services from the IoC container, the database connection, toasts
/// and snackbars, the connection popup, the ad gate and the CSV export.
/// </summary>
public abstract class BaseViewModel : MvxNavigationViewModel
{
    protected readonly IHelperService helperService;
    protected readonly IPopupService popupService;
    protected readonly IUserDialogs loaderService;
    protected readonly IBillingService billingService;
    protected readonly IMvxMessenger messenger;

    protected BaseViewModel(ILoggerFactory logProvider, IMvxNavigationService navigationService) : base(logProvider, navigationService)
    {
        logger = logProvider.CreateLogger(TAG);

        helperService = Mvx.IoCProvider.Resolve<IHelperService>();
        popupService = Mvx.IoCProvider.Resolve<IPopupService>();
        loaderService = Mvx.IoCProvider.Resolve<IUserDialogs>();
        billingService = Mvx.IoCProvider.Resolve<IBillingService>();
        messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
        Connection = Mvx.IoCProvider.Resolve<IDatabaseService>().Connection;
    }

    public ILogger logger { get; }

    public string TAG => GetType().Name;

    public SQLiteAsyncConnection Connection { get; }

    /// <summary>Raised by TryShowAd; the view shows an ad and then runs the view model's ContinueCommand.</summary>
    public EventHandler ShowAdEvent { get; set; }

    /// <summary>Raised when the app must restart to apply a change (theme, ads removed).</summary>
    public EventHandler RestartAppEvent { get; set; }

    public void ShowToast(string message, bool isLong = false)
    {
        logger.LogTrace(TAG + "." + nameof(ShowToast));

        popupService.ShowToast(message, isLong);
    }

    public void ShowSnackbar(object view, string message, int duration, string actionText, Action action)
    {
        logger.LogTrace(TAG + "." + nameof(ShowSnackbar));

        popupService.ShowSnackBar(view, message, duration, actionText, action);
    }

    /// <summary>Retry asks the generator to load, if its list is still empty.</summary>
    public void ShowConnectionErrorPopup()
    {
        logger.LogTrace(TAG + "." + nameof(ShowConnectionErrorPopup));

        popupService.ShowPopup("Connection error", "Please check your internet connection.", "Retry",
            () => messenger.Publish(new InitGeneratorMessage(this)));
    }

    /// <summary>
    /// False when ads are removed or no view listens; otherwise shows the loader, asks the view for
    /// an ad and gives true. The caller's ContinueCommand then runs after the ad and hides the loader.
    /// </summary>
    public bool TryShowAd()
    {
        logger.LogTrace(TAG + "." + nameof(TryShowAd));

        var showAdEvent = ShowAdEvent;
        if (SettingsService.IsDisabledAds || showAdEvent == null)
        {
            return false;
        }

        loaderService.Loading("Loading ad...");
        showAdEvent.Invoke(this, EventArgs.Empty);
        return true;
    }

    /// <summary>Hands the people as CSV rows to the platform, under a file name with today's date.</summary>
    public void ExportToCsv(List<Person> people)
    {
        logger.LogTrace(TAG + "." + nameof(ExportToCsv));

        Mvx.IoCProvider.Resolve<ICsvService>().SaveCsv(people.Select(x => new PersonCsv(x)).ToList(), $"persons_{DateTime.Now.ToShortDateString()}.csv");
    }
}

/// <summary>A screen opened with a parameter, which SpecificPrepare receives.</summary>
public abstract class BaseViewModel<T> : BaseViewModel, IMvxViewModel<T>
{
    protected BaseViewModel(ILoggerFactory logProvider, IMvxNavigationService navigationService) : base(logProvider, navigationService)
    {
    }

    public void Prepare(T parameter)
    {
        logger.LogTrace(TAG + "." + nameof(Prepare));

        SpecificPrepare(parameter);
    }

    public abstract void SpecificPrepare(T parameter);
}
