using Android.App;
using Device;
using PeopleApi;
using Xunit;

namespace PersonGenerator.Tests;

/// <summary>The people API on a free loopback port, shared by the device tests.</summary>
public sealed class PeopleApiFixture : IDisposable
{
    public PeopleApiServer Server { get; } = PeopleApiServer.StartOnFreePort();
    public void Dispose() => Server.Dispose();
}

[CollectionDefinition("Device")]
public class DeviceCollection : ICollectionFixture<PeopleApiFixture> { }

/// <summary>A fresh device per test, pointed at the people API; helpers to type commands and read the screen.</summary>
[Collection("Device")]
public abstract class DeviceTest : IDisposable
{
    protected readonly PeopleApiServer Api;
    protected AndroidDevice Device;
    protected int? ApiLevel;

    protected DeviceTest(PeopleApiFixture fixture) => Api = fixture.Server;

    /// <summary>Starts the app; by default the privacy policy is already confirmed.</summary>
    protected void Start(params (string Key, string Value)[] prefs) => Start(true, prefs);

    protected void Start(bool privacyConfirmed, params (string Key, string Value)[] prefs)
    {
        Device?.Dispose();
        var values = new Dictionary<string, string> { ["ApiUrl"] = Api.ApiUrl };
        if (privacyConfirmed) values["IsPrivacyConfirmed"] = "True";
        foreach (var (key, value) in prefs) values[key] = value;
        Device = AndroidDevice.Start(values, ApiLevel, fresh: Device == null);
        WaitForScreen(privacyConfirmed ? "activity: MainActivity" : "activity: PrivacyActivity");
    }

    /// <summary>Runs the commands and returns what the app printed meanwhile.</summary>
    protected string Run(params string[] commands)
    {
        var start = Device.Output.Count;
        foreach (var command in commands) Device.Run(command);
        return string.Join("\n", Device.Output.Skip(start));
    }

    protected string Screen() => Device.Screen();

    protected void WaitForScreen(string text) => Assert.True(Device.WaitFor(() => Screen().Contains(text)), Screen());

    protected void WaitForOutput(string line) => Assert.True(Device.WaitFor(() => Device.Output.Contains(line)), string.Join("\n", Device.Output));

    /// <summary>A favourite as the legacy settings JSON holds it.</summary>
    protected static string Legacy(string first, string last, string email, DateTime dob, int age) =>
        $$"""{"Person":{"gender":"female","name":{"first":"{{first}}","last":"{{last}}"},"location":{"street":{"number":1,"name":"Rue Haute"},"city":"Lyon","state":"Rhône","postcode":69001},"email":"{{email}}","login":{"username":"u","password":"p"},"dob":{"date":"{{dob:yyyy-MM-dd}}T12:00:00Z","age":{{age}}},"phone":"1","picture":{"large":"l","medium":"m","thumbnail":"t"},"nat":"FR"},"IsFavorite":true}""";

    protected static Activity Top => ActivityThread.TopActivity;

    public void Dispose() => Device?.Dispose();
}
