/*
 * Device tests of the Settings tab. They cover gender, country and email choices, night mode, the
 * about, rating, contact and privacy links, and the ad-removal purchase. StartOnSettings waits for
 * the first generator page and only then clears the request log, so later checks of Api.Requests
 * see only reloads caused by a setting. Each setting is checked twice: once in SettingsService and
 * once in the reloaded generator list.
 */
using Android.App;
using MvvmCross.DroidX.RecyclerView;
using Plugin.InAppBilling;
using PersonGenerator.Core;
using PersonGenerator.Core.Models;
using Xunit;

namespace PersonGenerator.Tests;

public class SettingsTests(PeopleApiFixture fixture) : DeviceTest(fixture)
{
    private List<Person> People() => Device.Find<MvxRecyclerView>("recycler_view").Rows.Select(r => r.DataContext).OfType<PersonModel>().Select(m => m.Person).ToList();

    private void StartOnSettings(params (string, string)[] prefs)
    {
        Start(prefs);
        WaitForScreen("recycler_view: 21 rows");
        Api.ClearRequests();
        Run("tap tab_settings");
    }

    [Fact]
    public void GendersAndCountries_AreStored_AndTheGeneratorReloadsWithThem()
    {
        StartOnSettings();
        Assert.Contains("gender_icon: ic_gender", Screen());
        Run("tap genders");
        Assert.Contains("dialog: Gender\n  0 [x] Male\n  1 [x] Female", Screen());
        // Option 0 toggles Male, but negative cancels the change, so Male is still ticked when the
        // dialog reopens.
        Run("pick 0", "press negative", "tap genders");
        Assert.Contains("0 [x] Male", Screen());

        // Unticking Female and confirming stores only Male, switches the icon and makes the
        // generator ask for men.
        Run("pick 1", "press positive");
        Assert.Equal(["Male"], SettingsService.SelectedGender);
        WaitForScreen("gender_icon: ic_male");
        Run("tap tab_generator");
        Assert.True(Device.WaitFor(() => People().Count == 20 && People().All(p => p.Gender == "male")), Screen());
        Assert.EndsWith("&gender=male", Api.Requests.Last());

        Run("tap tab_settings", "tap countries");
        Assert.Contains("  8 [x] Ireland\n", Screen());
        // Unticking indices 2 to 16 leaves only the first two entries ticked, which the next
        // assertion shows are au and br.
        for (var i = 2; i < 17; i++) Run($"pick {i}");
        Run("press positive", "tap tab_generator");
        Assert.Equal(["au", "br"], SettingsService.CountryCodes);
        Assert.True(Device.WaitFor(() => Api.Requests.Last().StartsWith("/api?nat=au,br&") && People().Count == 20 && People().All(p => p.Nat is "AU" or "BR")));

        Run("tap tab_settings", "tap countries", "pick 0", "pick 1");
        // Unticking the last two countries leaves none, and confirming gives the toast instead of
        // saving.
        Assert.Contains("toast: No country was chosen", Run("press positive"));
    }

    [Fact]
    public void EmailValue_IsUsedByTheReloadedGenerator()
    {
        StartOnSettings(("SelectedEmail", "old.example"));
        Run("tap email_value");
        Assert.Contains("dialog: Email value", Screen());
        // The input field opens with the stored value.
        Assert.Contains("input_1: = \"old.example\"", Screen());

        Run("type input_1 mail.example.org", "press positive");
        Assert.Equal("mail.example.org", SettingsService.SelectedEmail);
        Run("tap tab_generator");
        Assert.True(Device.WaitFor(() => People().Count == 20 && People().All(p => p.Email.EndsWith("@mail.example.org"))), Screen());
    }

    [Fact]
    public void NightMode_RestartsTheActivityInTheNightTheme_KeepingItsViewModel()
    {
        StartOnSettings();
        // Kept to check that the theme restart reuses the same view model instance.
        var viewModel = ((PersonGenerator.Droid.Views.MainActivity)ActivityThread.TopActivity).ViewModel;

        Run("tap night_mode");
        WaitForScreen("theme: Theme_App_Night");
        Assert.Same(viewModel, ((PersonGenerator.Droid.Views.MainActivity)ActivityThread.TopActivity).ViewModel);
        Assert.True(SettingsService.IsNightMode);

        Run("tap tab_settings");
        Assert.Contains("night_mode: [x] Night mode", Screen());
        Run("tap night_mode");
        // The newline rules out a match on the Theme_App prefix of Theme_App_Night.
        WaitForScreen("theme: Theme_App\n");
    }

    [Fact]
    public void About_RateApp_Contact_AndPrivacyPolicy()
    {
        StartOnSettings();

        Assert.Contains("dialog: Person Generator | Version: 1.0.0", Run("tap about"));
        Run("press positive");
        Assert.Contains("intent: android.intent.action.VIEW market://details?id=com.quateria.persongenerator", Run("tap rate_app"));
        Assert.Contains("intent: android.intent.action.SENDTO mailto: EMAIL=contact@app-studio.example SUBJECT=Message from PersonGenerator", Run("tap contact"));
        Assert.Contains("web: https://www.app-studio.example/apps/person-generator/privacy-policy.html", Run("tap privacy_policy"));
    }

    [Fact]
    public void RemoveAdsAndRestore_AnswerUnpaid_OfflineGiveTheNetworkToast_AndARecordedPurchaseIsRestored()
    {
        StartOnSettings();

        // With no recorded purchase, buying reports payments unavailable and restoring fails,
        // leaving ads enabled.
        Assert.Contains("toast: Payments appear to be unavailable, please try again later.", Run("tap remove_ads"));
        Assert.Contains("toast: Purchase could not be restored", Run("tap restore_purchase"));
        Assert.False(SettingsService.IsDisabledAds);

        Run("offline");
        Assert.Contains("toast: Network connection error", Run("tap remove_ads"));
        Assert.Contains("toast: Network connection error", Run("tap restore_purchase"));

        Run("online");
        // The purchase record is static, so it is cleared in finally to keep it out of other
        // tests.
        InAppBillingImplementation.RecordPurchase("remove_ads");
        try
        {
            Assert.Contains("toast: Purchase has been restored", Run("tap restore_purchase"));
            Assert.True(SettingsService.IsDisabledAds);
        }
        finally { InAppBillingImplementation.ClearPurchases(); }
    }
}
