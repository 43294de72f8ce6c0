/*
 * Runs the User Messaging Platform consent flow and stores the result for ad requests.
 * RequestConsentInfoUpdate starts the flow and is skipped once a choice is on record. On a
 * successful update the form is loaded when consent is Required or Obtained, and it is shown as
 * soon as it loads. When the form is dismissed, the status is turned into the Npa setting and the
 * granted flag. Failures at any step are only logged, so the stored settings stay as they were and
 * the flow can run again on a later call.
 */
using Android.App;
using Android.Gms.Ads;
using Microsoft.Extensions.Logging;
using MvvmCross;
using PersonGenerator.Core;
using Xamarin.Google.UserMesssagingPlatform;

namespace PersonGenerator.Droid.Common;

public class ConsentManager : Java.Lang.Object, IConsentInformationOnConsentInfoUpdateSuccessListener, 
    IConsentInformationOnConsentInfoUpdateFailureListener, 
    UserMessagingPlatform.IOnConsentFormLoadSuccessListener, 
    UserMessagingPlatform.IOnConsentFormLoadFailureListener, 
    IConsentFormOnConsentFormDismissedListener
{
    private const string TAG = "ConsentManager";
    private readonly ILogger _logger;
    private readonly Activity _context;

    public ConsentManager(Activity context)
    {
        var loggerFactory = Mvx.IoCProvider.Resolve<ILoggerFactory>();
        _logger = loggerFactory.CreateLogger(GetType().Name);
        _context = context;
    }

    public void RequestConsentInfoUpdate()
    {
        _logger.LogTrace($"{TAG}.RequestConsentInfoUpdate");
        // Once a choice has been stored, no request is made, so the form is not offered again.
        if (SettingsService.IsConsentGranted)
        {
            return;
        }
        
        // Requests are sent as not under the age of consent.
        var parameters = new ConsentRequestParameters.Builder().SetTagForUnderAgeOfConsent(false).Build();
        UserMessagingPlatform.GetConsentInformation(_context).RequestConsentInfoUpdate(_context, parameters, this, this);
    }

    public void OnConsentFormLoadSuccess(IConsentForm form)
    {
        _logger.LogInformation($"{TAG}.OnConsentFormLoadSuccess");
        
        form.Show(_context, this);
    }

    public void OnConsentInfoUpdateSuccess()
    {
        _logger.LogInformation($"{TAG}.OnConsentInfoUpdateSuccess");

        var status = UserMessagingPlatform.GetConsentInformation(_context).ConsentStatus;
        // The form is loaded for Obtained as well as Required, so an earlier choice can be shown
        // again. Any other status loads no form and writes no settings.
        if (status is ConsentInformation.ConsentStatus.Required or ConsentInformation.ConsentStatus.Obtained)
        {
            UserMessagingPlatform.LoadConsentForm(_context, this, this);
        }
    }

    /// <summary>
    /// Only logged: Npa and IsConsentGranted keep their earlier values.
    /// </summary>
    public void OnConsentInfoUpdateFailure(FormError error)
    {
        var exception = new Exception($"{TAG}.OnConsentInfoUpdateFailure: " + error.Message);
        _logger.LogError(exception, "");
    }

    public void OnConsentFormLoadFailure(FormError error)
    {
        var exception = new Exception($"{TAG}.OnConsentFormLoadFailure: " + error.Message);
        _logger.LogError(exception, "");
    }

    public void OnConsentFormDismissed(FormError? error)
    {
        // A dismissal with an error leaves both settings unchanged.
        if (error != null)
        {
            var exception = new Exception($"{TAG}.OnConsentFormDismissed: " + error.Message);
            _logger.LogError(exception, "");
            return;
        }
        
        var status = UserMessagingPlatform.GetConsentInformation(_context).ConsentStatus;
        // Obtained maps to personalised ads ("0"); any other status, such as Required when the form
        // was closed without a choice, maps to non-personalised ("1").
        if (status is ConsentInformation.ConsentStatus.Obtained)
        {
            SettingsService.Npa = "0";
        }
        else
        {
            SettingsService.Npa = "1";
        }

        // Set last so a choice is marked as made only after Npa has been written; while consent is
        // still Required no choice was made, so the form is shown again next launch.
        SettingsService.IsConsentGranted = status != ConsentInformation.ConsentStatus.Required;
    }
}
