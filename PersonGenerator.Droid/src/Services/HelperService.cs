/*
 * Wraps Android platform actions for shared code: reading the app version, checking the network,
 * opening the store page, composing an e-mail and copying text. Context is read from
 * Platform.CurrentActivity on every access, so these calls depend on there being a current
 * activity. Most members catch the failures they expect and fall back to a default value, a log
 * entry, a toast or a web link instead of throwing.
 */
using Android.Content;
using Android.OS;
using Android.Widget;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.ApplicationModel;
using MvvmCross;
using PersonGenerator.Core.Services;
using System;
using Network = Microsoft.Maui.Networking.Connectivity;

namespace PersonGenerator.Droid.Services
{
    public class HelperService : IHelperService
    {
        private readonly ILogger _logger;
        public Android.App.Activity Context => Platform.CurrentActivity;
        public string TAG => GetType().Name;

        public HelperService()
        {
            var loggerFactory = Mvx.IoCProvider.Resolve<ILoggerFactory>();
            _logger = loggerFactory.CreateLogger(GetType().Name);
        }

        public string VersionName
        {
            get
            {
                try
                {
                    // Flags 0 requests no extra package data; any failure, such as a null current
                    // activity, yields the fixed "1.0.0".
                    return Context.PackageManager.GetPackageInfo(Context.PackageName, 0).VersionName;
                }
                catch
                {
                    return "1.0.0";
                }
            }
        }

        public bool IsConnected
        {
            get
            {
                try
                {
                    // Only full internet access counts; Local or ConstrainedInternet access
                    // returns false.
                    return Network.NetworkAccess == Microsoft.Maui.Networking.NetworkAccess.Internet;
                }
                catch
                {
                    return false;
                }
            }
        }

        public void ShowMarket()
        {
            try
            {
                _logger.LogTrace(TAG + ".ShowMarket");

                var browserIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse($"market://details?id={this.Context.PackageName}"));
                // NewTask is needed because the intent is started from the application context
                // rather than an activity.
                browserIntent.AddFlags(ActivityFlags.NewTask);
                Android.App.Application.Context.StartActivity(browserIntent);
            }
            catch (ActivityNotFoundException)
            {
                // No installed app handles the market: scheme, so the same package page is opened
                // as a web URL in a browser instead.
                ShowWebsite($"http://play.google.com/store/apps/details?id={this.Context.PackageName}");
            }
        }

        public void SendMail(string email, string subject)
        {
            _logger.LogTrace(TAG + ".SendMail");

            try
            {
                Intent mailer = new Intent(Intent.ActionSendto);
                // ActionSendto with a bare mailto: URI limits the handlers to e-mail apps; the
                // address and subject travel as extras.
                mailer.SetData(Android.Net.Uri.Parse("mailto:"));
                mailer.PutExtra(Intent.ExtraEmail, new string[] { email });
                mailer.PutExtra(Intent.ExtraSubject, subject);
                Platform.CurrentActivity.StartActivity(mailer);
            }
            catch (ActivityNotFoundException ex)
            {
                _logger.LogError(ex, TAG + ".SendMail");
                Toast.MakeText(Context, "No e-mail clients installed", ToastLength.Short).Show();
            }
        }

        public bool CopyText(string text)
        {
            _logger.LogTrace(TAG + ".CopyText");
            try
            {
                var clipboard = (ClipboardManager)Context.GetSystemService(Android.Content.Context.ClipboardService);
                var clip = ClipData.NewPlainText("Person Generator", text);
                // Assigning PrimaryClip replaces whatever the clipboard held before.
                clipboard.PrimaryClip = clip;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "");
                return false;
            }
            // True only when no step above threw.
            return true;
        }

        private void ShowWebsite(string url)
        {
            _logger.LogTrace(TAG + ".ShowWebsite");
            try
            {
                var browserIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
                browserIntent.AddFlags(ActivityFlags.NewTask);
                // Started from the current activity with request code 0; any failure is just
                // logged.
                this.Context.StartActivityForResult(browserIntent, 0);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "");
            }
        }
    }
}
