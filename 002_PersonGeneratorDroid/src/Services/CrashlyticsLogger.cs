using System;

using Serilog.Core;
using Serilog.Events;

using Firebase.Crashlytics;

namespace PersonGenerator.Droid.Services {
    public class CrashlyticsLogger : ILogEventSink {

        public class ExceptionWithNoStackTrace : Exception {
            public ExceptionWithNoStackTrace(string message) : base(message: message) {
            }
        }
        private readonly FirebaseCrashlytics crashlyticsClass = null;

        public CrashlyticsLogger(FirebaseCrashlytics crashlyticsClass) {
            this.crashlyticsClass = crashlyticsClass;
        }

        /// <summary>
        /// With a null client every event is dropped. Otherwise only Warning and above reach
        /// Crashlytics.
        /// </summary>
        public void Emit(LogEvent logEvent) {
            if(crashlyticsClass == null)
	            return;
            var message = logEvent.RenderMessage();

            if (logEvent.Level >= LogEventLevel.Warning) {
                if (logEvent.Exception != null) {
                    // Only an exact System.Exception is wrapped, and its stack trace goes into the
                    // message text. Subclasses are recorded as they are.
                    if (!logEvent.Exception.GetType().Equals(typeof(Exception)))
                        crashlyticsClass.RecordException(logEvent.Exception);
                    else {
                        var specialException = new ExceptionWithNoStackTrace($"CrashlyticsLogger Exception: {logEvent.Exception.Message}" +
                            $"\n{logEvent.Exception.StackTrace}");
                        crashlyticsClass.RecordException(specialException);
                    }
                }
                // The rendered message is logged for every Warning or higher event, whether or not
                // it carried an exception.
                crashlyticsClass.Log(message);
            }
        }
    }
}
