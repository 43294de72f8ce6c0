// Stands in for Serilog.Sinks.Xamarin's AndroidLog sink: one line per event, as logcat shows it, to standard error.
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;

namespace Serilog
{
    public static class AndroidLogLoggerConfigurationExtensions
    {
        public static LoggerConfiguration AndroidLog(this LoggerSinkConfiguration sinkConfiguration) =>
            sinkConfiguration.Sink(new AndroidLogSink());

        private sealed class AndroidLogSink : ILogEventSink
        {
            public void Emit(LogEvent logEvent)
            {
                // Logcat's priority letters: V D I W E F.
                var level = "VDIWEF"[(int)logEvent.Level];
                var text = logEvent.RenderMessage();
                if (logEvent.Exception != null) text += (text.Length > 0 ? " " : "") + logEvent.Exception.Message;
                Console.Error.WriteLine($"log: {level} {text.ReplaceLineEndings(" | ")}");
            }
        }
    }
}
