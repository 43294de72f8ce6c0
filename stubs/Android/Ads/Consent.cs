// Stands in for Google's User Messaging Platform (UMP): consent is required, the form shows and the choice is taken as given at once.
using Android.App;
using Android.Content;
using Android.Gms.Ads;

namespace Xamarin.Google.UserMesssagingPlatform
{
    public class ConsentRequestParameters
    {
        public bool TagForUnderAgeOfConsent { get; private set; }

        public class Builder
        {
            private readonly ConsentRequestParameters parameters = new();
            public Builder SetTagForUnderAgeOfConsent(bool underAge) { parameters.TagForUnderAgeOfConsent = underAge; return this; }
            public ConsentRequestParameters Build() => parameters;
        }
    }

    public static class ConsentInformation
    {
        public static class ConsentStatus
        {
            public const int Unknown = 0, NotRequired = 1, Required = 2, Obtained = 3;
        }
    }

    public interface IConsentInformation
    {
        int ConsentStatus { get; }
        void RequestConsentInfoUpdate(Activity activity, ConsentRequestParameters parameters,
            IConsentInformationOnConsentInfoUpdateSuccessListener onSuccess, IConsentInformationOnConsentInfoUpdateFailureListener onFailure);
    }

    public interface IConsentInformationOnConsentInfoUpdateSuccessListener { void OnConsentInfoUpdateSuccess(); }
    public interface IConsentInformationOnConsentInfoUpdateFailureListener { void OnConsentInfoUpdateFailure(FormError error); }
    public interface IConsentFormOnConsentFormDismissedListener { void OnConsentFormDismissed(FormError error); }

    public interface IConsentForm { void Show(Activity activity, IConsentFormOnConsentFormDismissedListener listener); }

    public class FormError
    {
        public FormError(string message) { Message = message; }
        public string Message { get; }
    }

    public static class UserMessagingPlatform
    {
        private static readonly Info info = new();

        public interface IOnConsentFormLoadSuccessListener { void OnConsentFormLoadSuccess(IConsentForm form); }
        public interface IOnConsentFormLoadFailureListener { void OnConsentFormLoadFailure(FormError error); }

        public static IConsentInformation GetConsentInformation(Context context) => info;

        public static void LoadConsentForm(Context context, IOnConsentFormLoadSuccessListener onSuccess, IOnConsentFormLoadFailureListener onFailure) =>
            AdsThread.Post(() => onSuccess.OnConsentFormLoadSuccess(new Form()));

        private sealed class Info : IConsentInformation
        {
            public int ConsentStatus { get; set; } = ConsentInformation.ConsentStatus.Required;

            /// <summary>
            /// Ignores the activity and parameters and always posts success. UMP fetches the status
            /// and can call the failure listener instead.
            /// </summary>
            public void RequestConsentInfoUpdate(Activity activity, ConsentRequestParameters parameters,
                IConsentInformationOnConsentInfoUpdateSuccessListener onSuccess, IConsentInformationOnConsentInfoUpdateFailureListener onFailure) =>
                AdsThread.Post(onSuccess.OnConsentInfoUpdateSuccess);
        }

        private sealed class Form : IConsentForm
        {
            /// <summary>
            /// Marks consent obtained at once and dismisses with no error, without any choice by
            /// the user. UMP waits for the user to decide on the form.
            /// </summary>
            public void Show(Activity activity, IConsentFormOnConsentFormDismissedListener listener)
            {
                Console.WriteLine("ad: consent form shown");
                info.ConsentStatus = ConsentInformation.ConsentStatus.Obtained;
                AdsThread.Post(() => listener.OnConsentFormDismissed(null));
            }
        }
    }
}
