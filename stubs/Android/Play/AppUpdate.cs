// Stands in for Play Core's in-app update: no update is ever offered.
using Android.App;
using Android.Content;
using Android.Gms.Ads;

namespace Xamarin.Google.Android.Play.Core.AppUpdate
{
    /// <summary>
    /// Every update check succeeds with an AppUpdateInfo that reports UpdateNotAvailable and allows
    /// no update type, and starting the update flow returns false. Success listeners are posted to
    /// AdsThread, and failure listeners are never called.
    /// </summary>
    public static class AppUpdateManagerFactory
    {
        public static IAppUpdateManager Create(Context context) => new Manager();

        private sealed class Manager : IAppUpdateManager
        {
            public Tasks.Task AppUpdateInfo => new(new AppUpdateInfo());
            public bool StartUpdateFlowForResult(AppUpdateInfo appUpdateInfo, int appUpdateType, Activity activity, int requestCode) => false;
        }
    }

    public interface IAppUpdateManager
    {
        Tasks.Task AppUpdateInfo { get; }
        bool StartUpdateFlowForResult(AppUpdateInfo appUpdateInfo, int appUpdateType, Activity activity, int requestCode);
    }

    public class AppUpdateInfo : Java.Lang.Object
    {
        public int UpdateAvailability() => Install.Model.UpdateAvailability.UpdateNotAvailable;
        public bool IsUpdateTypeAllowed(int appUpdateType) => false;
    }
}

namespace Xamarin.Google.Android.Play.Core.Install.Model
{
    public static class UpdateAvailability
    {
        public const int Unknown = 0, UpdateNotAvailable = 1, UpdateAvailable = 2, DeveloperTriggeredUpdateInProgress = 3;
    }

    public static class AppUpdateType
    {
        public const int Flexible = 0, Immediate = 1;
    }
}

namespace Xamarin.Google.Android.Play.Core.Tasks
{
    public interface IOnSuccessListener { void OnSuccess(Java.Lang.Object result); }
    public interface IOnFailureListener { void OnFailure(Java.Lang.Exception exception); }

    /// <summary>A task that has already succeeded: success listeners get the result on the UI thread.</summary>
    public class Task
    {
        private readonly Java.Lang.Object result;
        public Task(Java.Lang.Object result) { this.result = result; }

        public Task AddOnSuccessListener(IOnSuccessListener listener)
        {
            AdsThread.Post(() => listener.OnSuccess(result));
            return this;
        }

        public Task AddOnFailureListener(IOnFailureListener listener) => this;
    }
}
