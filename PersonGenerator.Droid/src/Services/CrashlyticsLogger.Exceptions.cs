/*
 * Chooses the exception to record for an error event, and rewrites an instance whose type is
 * exactly System.Exception.
 */
using System;

using Serilog.Core;
using Serilog.Events;

using Firebase.Crashlytics;

namespace PersonGenerator.Droid.Services {
    public partial class CrashlyticsLogger : ILogEventSink {

        public class ExceptionWithNoStackTrace : Exception {
            public ExceptionWithNoStackTrace(string message) : base(message: message) {
            }
        }

        /// <summary>
        /// The exception Emit records for an error event.
        /// </summary>
        private static Exception Recordable(Exception exception) {
            // This checks the exact type, so subclasses such as InvalidOperationException pass
            // through. new Exception("x") becomes "CrashlyticsLogger Exception: x", then a newline
            // and x's stack trace, which is empty if x was never thrown.
            if (!exception.GetType().Equals(typeof(Exception)))
                return exception;
            else {
                return new ExceptionWithNoStackTrace($"CrashlyticsLogger Exception: {exception.Message}" +
                    $"\n{exception.StackTrace}");
            }
        }
    }
}
