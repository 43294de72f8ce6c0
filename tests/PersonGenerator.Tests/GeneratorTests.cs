/*
 * Device tests of the generator list and the person details screen. The checks cover the request
 * sent to the people API for the stored settings, refresh and paging, favouriting by long tap and
 * from the details menu, error toasts and the offline popup. StartWithList clears the API's
 * request log before launching, so Api.Requests holds only what this launch sent. People keeps
 * just the person rows, and Row builds the line that the screen dump shows for one person.
 */
using System.Text.RegularExpressions;
using Android.Content;
using MvvmCross.DroidX.RecyclerView;
using PersonGenerator.Core.Models;
using Xunit;

namespace PersonGenerator.Tests;

public class GeneratorTests(PeopleApiFixture fixture) : DeviceTest(fixture)
{
    /// <summary>
    /// OfType drops rows whose DataContext isn't a PersonModel, such as the ad row, so a 21-row
    /// page gives 20 people.
    /// </summary>
    private List<PersonModel> People() => Device.Find<MvxRecyclerView>("recycler_view").Rows.Select(r => r.DataContext).OfType<PersonModel>().ToList();

    private void StartWithList(params (string, string)[] prefs)
    {
        Api.ClearRequests();
        Start(prefs);
        WaitForScreen("recycler_view: 21 rows");
    }

    /// <summary>
    /// A favourite's line has " | person_favorite" appended, so matching a line followed by a
    /// newline shows the marker is absent.
    /// </summary>
    private static string Row(int i, Person p) => $"{i}: {p.Name} | {p.Email} | {p.Nat}";

    [Fact]
    public void Lists20PeopleOfTheStoredCountriesAndGenderAndAnAd_RefreshFetchesANewBatch_ScrollAppends()
    {
        StartWithList(("CountryCodes", "fr,gb"), ("SelectedGender", "Female"));
        // Countries are comma-joined, twenty results are asked for, and the gender is sent
        // lower-case.
        Assert.Equal("/api?nat=fr,gb&results=20&gender=female", Assert.Single(Api.Requests));
        var first = People();
        Assert.Equal(20, first.Count);
        Assert.All(first, p => Assert.True(p.Person.Gender == "female" && p.Person.Nat is "FR" or "GB", p.Person.Nat));
        Assert.Contains(Row(0, first[0].Person), Screen());

        Run("refresh swipe_refresh");
        // A refresh sends a second request and replaces the twenty people rather than adding to
        // them.
        Assert.True(Device.WaitFor(() => Api.Requests.Count == 2 && People().Count == 20), Screen());
        Assert.Empty(People().Intersect(first));

        Run("scroll recycler_view");
        // Scrolling appends a second page of 21 rows (21 + 21 = 42) with a third request, and
        // index 20 stays the native ad.
        WaitForScreen("recycler_view: 42 rows");
        Assert.Equal(3, Api.Requests.Count);
        Assert.Contains("20: native ad", Screen());
    }

    [Fact]
    public void LongTap_AddsThePersonToFavorites_AndAgainRemovesIt()
    {
        StartWithList();
        var p = People()[2].Person;

        Run("longtap recycler_view 2");
        WaitForOutput("toast: Added to favorites");
        WaitForScreen(Row(2, p) + " | person_favorite");
        Run("tap tab_favorite");
        // In the dump, each row line is indented four spaces under its "rows" line.
        WaitForScreen("recycler_view: 1 rows\n    " + Row(0, p));

        Run("tap tab_generator", "longtap recycler_view 2");
        WaitForOutput("toast: Deleted from favorites");
        WaitForScreen(Row(2, p) + "\n");
        Run("tap tab_favorite");
        WaitForScreen("empty_text: No favorites yet");
        Assert.Contains("recycler_view: 0 rows", Screen());
    }

    [Fact]
    public void Details_ShowTheTabs_CopyAValue_OpenThePhoto_AndFavoriteFromTheMenu()
    {
        StartWithList();
        var i = 2;
        var p = People()[i].Person;

        Run($"tap recycler_view {i}");
        WaitForScreen("activity: PersonDetailsActivity");
        var screen = Screen();
        Assert.Contains($"fullname: {p.Name}\n", screen);
        Assert.Contains($"recyclerView_1: 6 rows\n    0: Fullname | {p.Name}", screen);
        Assert.Contains($"3: Age | {p.Dob.Age}\n", screen);
        // The shown date is parsed in the current culture and compared to the birth date without
        // its time part.
        var dob = DateTime.Parse(Regex.Match(screen, @"Date of birth \| (\S+)").Groups[1].Value);
        Assert.Equal(p.Dob.Date.Date, dob);

        Run("tap emailImageButton");
        WaitForScreen("recyclerView_2: 4 rows");
        screen = Screen();
        Assert.DoesNotContain("recyclerView_1", screen);
        // The selected tab is drawn white on the accent colour, and the other tab the other way
        // round.
        Assert.Contains("userImageButton: ic_user tint #FF3F51B5 background transparent", screen);
        Assert.Contains("emailImageButton: ic_email tint white background #FF3F51B5", screen);
        Assert.Contains("toast: Copied to clipboard", Run($"tap recyclerView_2 0"));
        // The clipboard is read through the top activity to check the copied value is the email.
        Assert.Equal(p.Email, ((ClipboardManager)Top.GetSystemService(Context.ClipboardService)).PrimaryClip.Text);

        Run("tap picture");
        WaitForScreen($"activity: BrowserActivity | title: {p.Name}");
        Assert.Contains($"web: {p.Picture.Large}", Device.Output);
        Run("back");

        // The menu icon is gray for a person who isn't a favourite and turns red once added.
        Assert.Contains("menu: action_favorite (gray)", Screen());
        Run("menu action_favorite");
        WaitForOutput("toast: Added to favorites");
        Assert.Contains("menu: action_favorite (red)", Screen());
        Run("back");
        WaitForScreen(Row(i, p) + " | person_favorite");
        Run("tap tab_favorite");
        WaitForScreen("    " + Row(0, p));
    }

    [Theory]
    [InlineData("CountryCodes", "", "toast: No country was chosen")]
    [InlineData("SelectedGender", "", "toast: No gender was chosen")]
    [InlineData("ApiUrl", "http://127.0.0.1:1/api", "toast: Internet connection error")]
    public void NoCountry_NoGender_OrAFailingRequest_GiveTheirToastAndAnEmptyList(string key, string value, string toast)
    {
        Api.ClearRequests();
        Start((key, value));
        WaitForOutput(toast);
        Assert.Contains("recycler_view: 0 rows", Screen());
        Assert.Empty(Api.Requests);
        // Lets the launch's favourites load end, else it can outlive this device and spoil the next one's database.
        Run("tap tab_favorite");
        WaitForScreen("empty_text: No favorites yet");
    }

    [Fact]
    public void StartedOffline_ShowsTheConnectionPopup_WhoseRetryLoadsTheListOnceOnline()
    {
        StartWithList();
        // Going offline before the restart makes the new launch find no connection.
        Run("offline");
        Start();
        WaitForScreen("dialog: Connection error | Please check your internet connection.\n  buttons: positive RETRY");
        Assert.Contains("recycler_view: 0 rows", Screen());

        // Cleared here so exactly one request, from the retry, can be counted.
        Api.ClearRequests();
        Run("online", "press positive");
        WaitForScreen("recycler_view: 21 rows");
        Assert.Single(Api.Requests);
        Assert.DoesNotContain("dialog:", Screen());
    }
}
