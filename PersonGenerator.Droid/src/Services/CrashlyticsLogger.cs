/*
 * Serilog sink that turns each log event into a Crashlytics breadcrumb prefixed with its level.
 * For Error and Fatal events that carry an exception, it also records that exception as a report.
 * Verbose events match no case and are not sent.
 */
using Firebase.Crashlytics;
using Java.Lang;
using Serilog.Core;
using Serilog.Events;
using System;

namespace PersonGenerator.Droid.Services
{
    /// <summary>
    /// Serilog sink that writes to Firebase Crashlytics.
    /// </summary>
    public partial class CrashlyticsLogger : ILogEventSink
    {
        private readonly IFormatProvider _formatProvider;

        public CrashlyticsLogger(IFormatProvider formatProvider)
        {
            _formatProvider = formatProvider;
        }

        public void Emit(LogEvent logEvent)
        {
            // With a null format provider, which is what Setup passes, rendering uses the current
            // culture.
            var message = logEvent.RenderMessage(_formatProvider);

            var crashlytics = FirebaseCrashlytics.Instance;

            switch (logEvent.Level)
            {
                case LogEventLevel.Information:
                    crashlytics.Log("INFO: " + message);
                    break;

                case LogEventLevel.Debug:
                    crashlytics.Log("DEBUG: " + message);
                    break;

                case LogEventLevel.Warning:
                    crashlytics.Log("WARNING: " + message);
                    break;

                case LogEventLevel.Error:
                    crashlytics.Log("ERROR: " + message);
                    if (logEvent.Exception != null)
                    {
                        // The exception goes through Recordable and is then wrapped as a Java
                        // Throwable, because RecordException takes a Throwable.
                        crashlytics.RecordException(Throwable.FromException(Recordable(logEvent.Exception)));
                    }
                    break;

                case LogEventLevel.Fatal:
                    crashlytics.Log("FATAL: " + message);
                    if (logEvent.Exception != null)
                    {
                        crashlytics.RecordException(Throwable.FromException(Recordable(logEvent.Exception)));
                    }
                    break;
            }
        }
    }
}
