using Android.App;
using Firebase.Crashlytics;
using Microsoft.Maui.Storage;
using PersonGenerator.Droid.Services;
using Serilog.Events;
using Serilog.Parsing;
using PersonGenerator.Core;
using PersonGenerator.Droid.Views;
using Xunit;

namespace PersonGenerator.Tests;

public class LaunchTests(PeopleApiFixture fixture) : DeviceTest(fixture)
{
    [Fact]
    public void FirstRun_ImportsLegacyFavorites_ThenAsksForPrivacy_AndARestartGoesStraightToMain()
    {
        // With privacy unconfirmed the app stops at PrivacyActivity, and the legacy preference is
        // emptied once its favourite is imported.
        Start(false, ("Favorite", $"[{Legacy("Zoé", "Lefèvre", "zoe.lefevre@example.com", new DateTime(1990, 1, 1), 36)}]"));

        Assert.Contains("ad: app open shown", Device.Output);
        Assert.IsType<PrivacyActivity>(Top);
        Assert.Equal(1, SettingsService.AppRunCount);
        Assert.Equal("", SettingsService.Favorite);

        // Seeding 10 makes this launch the eleventh; the consent form, banner and store review
        // intent are expected on it.
        Start(("AppRunCount", "10"));
        // A confirmed privacy policy means only MainActivity is on the stack.
        Assert.Single(ActivityThread.Stack);
        Assert.Equal(11, SettingsService.AppRunCount);
        WaitForOutput("ad: consent form shown");
        Assert.Contains("ad: banner loaded", Device.Output);
        Assert.Contains("intent: store review", Device.Output);
        Assert.Contains(Device.Log, l => l.StartsWith("log: I ") && l.Contains("ConsentManager"));
        Assert.Contains(FirebaseCrashlytics.Instance.Records, r => r is "INFO: ConsentManager.OnConsentInfoUpdateSuccess");
        // The favourite imported on the first run, accents included, is still listed after the
        // restart.
        Assert.Contains("0: Zoé Lefèvre | zoe.lefevre@example.com | FR", Run("tap tab_favorite", "screen"));
    }

    [Fact]
    public void UnreadableLegacyFavorites_AreKept_AndTheLaunchGoesOnToMain()
    {
        // Unparsable JSON is left in the preference unchanged, and the launch still counts the
        // run.
        Start(("Favorite", "{broken"));

        Assert.Equal("{broken", SettingsService.Favorite);
        Assert.Equal(1, SettingsService.AppRunCount);
    }

    [Fact]
    public void Privacy_NeedsTheTick_ShowsThePolicy_AndOpensMainWithTheBackStackCleared()
    {
        Start(false);

        Assert.Contains("toast: Please approve the privacy policy to continue", Run("tap privacy_continue"));
        Assert.Contains("web: https://www.privacy-host.example/apps/person-generator/privacy-policy.html", Run("tap privacy_link"));
        Assert.IsType<BrowserActivity>(Top);
        Run("back");
        Assert.IsType<PrivacyActivity>(Top);

        Run("tap privacy_checkbox", "tap privacy_continue");
        WaitForScreen("activity: MainActivity");
        // Continuing after the tick clears the back stack, so PrivacyActivity can't be reached
        // with back.
        Assert.Single(ActivityThread.Stack);
        Assert.True(Preferences.Get(nameof(SettingsService.IsPrivacyConfirmed), false));
    }

    [Fact]
    public void CrashlyticsLogger_RecordsAPlainExceptionWithItsStackTraceInTheMessage_AndOthersAsTheyAre()
    {
        var sink = new CrashlyticsLogger(null);
        void Emit(LogEventLevel level, Exception e) =>
            sink.Emit(new LogEvent(DateTimeOffset.Now, level, e, new MessageTemplateParser().Parse("failed"), []));
        // Throwing and catching gives the exception a StackTrace, which a newly constructed one
        // lacks.
        Exception Thrown(Exception e) { try { throw e; } catch (Exception caught) { return caught; } }
        var records = FirebaseCrashlytics.Instance.Records;
        var before = records.Count;

        // A Verbose event adds no record.
        Emit(LogEventLevel.Verbose, null);
        Assert.Equal(before, records.Count);
        var plain = Thrown(new Exception("boom"));
        Emit(LogEventLevel.Error, plain);
        Assert.Equal("ERROR: failed", records[before]);
        // An Error event adds two records: the message line, then an exception whose message holds
        // a type name, the original message and the original stack trace.
        Assert.StartsWith($"{typeof(CrashlyticsLogger.ExceptionWithNoStackTrace).FullName}: CrashlyticsLogger Exception: boom\n{plain.StackTrace}", ((Exception)records[before + 1]).Message);
        Emit(LogEventLevel.Fatal, Thrown(new InvalidOperationException("bad")));
        // After Fatal's message record at before + 2, the InvalidOperationException at before + 3
        // keeps its own type and message.
        Assert.StartsWith("System.InvalidOperationException: bad", ((Exception)records[before + 3]).Message);
    }
}
