// Stands in for Firebase Crashlytics: keeps what it gets in Records and writes it to standard error.
namespace Firebase.Crashlytics
{
    public class FirebaseCrashlytics
    {
        public static FirebaseCrashlytics Instance { get; } = new();

        /// <summary>Logged messages (string) and recorded exceptions (Java.Lang.Throwable), in order.</summary>
        public List<object> Records { get; } = new();

        public void Log(string message) => Keep(message, message);

        // The console gets the first line only; Records keeps the whole throwable.
        public void RecordException(Java.Lang.Throwable throwable) => Keep(throwable, "exception: " + throwable?.Message?.Split('\n')[0]);

        private void Keep(object record, string text)
        {
            lock (Records) Records.Add(record);
            Console.Error.WriteLine("crashlytics: " + text?.ReplaceLineEndings(" | "));
        }
    }
}
