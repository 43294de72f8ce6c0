// The device stand-in's command line: dotnet run --project stubs/Device -- [--pref KEY=VALUE]... [--api N] [--offline]
// starts the app and then reads one command a line from standard input.
using Device;

var prefs = new Dictionary<string, string>();
int? api = null;
Android.App.ActivityThread.Online = !args.Contains("--offline");
for (var i = 0; i < args.Length - 1; i++)
{
    if (args[i] == "--pref" && args[++i].Split('=', 2) is [var key, var value]) prefs[key] = value;
    else if (args[i] == "--api") api = int.Parse(args[++i]);
}

using var device = AndroidDevice.Start(prefs, api, echo: true);
while (Console.In.ReadLine() is { } line)
    if (line.Trim().Length > 0) device.Run(line);
