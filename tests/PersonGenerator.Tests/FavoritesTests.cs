/*
 * Device tests of the Favorites tab. Each test starts the app through DeviceTest.Start and gets
 * favourites in one of two ways: by long-tapping generator rows, or by seeding the legacy
 * "Favorite" preference, which the app imports at launch. It then drives the tab with text
 * commands and checks four things: the screen dump, the output lines, the view model's list and
 * the database row count. StartWithFavorites is the setup for most tests and needs the generator's
 * first page loaded before it reads rows. The export tests read the CSV from
 * AndroidDevice.Downloads under a name built from today's date.
 */
using Device;
using MvvmCross;
using MvvmCross.DroidX.RecyclerView;
using PersonGenerator.Core;
using PersonGenerator.Core.Models;
using PersonGenerator.Droid.Views;
using Xunit;

namespace PersonGenerator.Tests;

public class FavoritesTests(PeopleApiFixture fixture) : DeviceTest(fixture)
{
    /// <summary>
    /// Re-read from the fragment's view model on each access, so every assertion sees the list
    /// after the latest command rather than an earlier snapshot.
    /// </summary>
    private static List<FavoriteModel> Listed => FavoriteFragment.Instance.ViewModel.Results.ToList();

    /// <summary>
    /// Counts FavoriteEntity rows straight from the database connection resolved from the MvvmCross
    /// container, so it shows what was persisted regardless of the on-screen list; the query runs
    /// on Task.Run and is waited on with Result.
    /// </summary>
    private static int Stored() => Task.Run(() => new Repository<FavoriteEntity>(Mvx.IoCProvider.Resolve<IDatabaseService>().Connection).Get<FavoriteEntity>()).Result.Count;

    /// <summary>Starts the app, stores people of the generator list (of both genders) as favourites and opens the Favorites tab.</summary>
    private List<Person> StartWithFavorites(int count, params (string, string)[] prefs)
    {
        Start(prefs);
        // Twenty-one rows are the first page of twenty people plus one extra row; only the first
        // twenty are read below, and their DataContext is cast to PersonModel.
        WaitForScreen("recycler_view: 21 rows");
        var all = Device.Find<MvxRecyclerView>("recycler_view").Rows.Take(20).Select((r, i) => (Person: ((PersonModel)r.DataContext).Person, Row: i)).ToList();
        // Takes up to count/2 women, then fills with men up to count, and puts them back in row
        // order. For count 3 that is at most one woman and then men until three are chosen; with
        // no woman in the page, all three are men.
        var chosen = all.Where(x => x.Person.Gender == "female").Take(count / 2).Concat(all.Where(x => x.Person.Gender == "male")).Take(count).OrderBy(x => x.Row).ToList();
        // Each long tap adds a favourite; the chosen rows are distinct, so no tap undoes an
        // earlier one.
        foreach (var (_, row) in chosen) Run($"longtap recycler_view {row}");
        Run("tap tab_favorite");
        // Waiting for exactly count rows also confirms every long tap was stored before the test
        // goes on.
        WaitForScreen($"recycler_view: {count} rows");
        return chosen.Select(x => x.Person).ToList();
    }

    [Fact]
    public void Favorites_Search_Sort_AndFilter()
    {
        var people = StartWithFavorites(6);
        // The last non-empty line of the dump is the menu line, so this fixes the five Favorites
        // menu items and their order.
        Assert.Equal("menu: menu_search, menu_sort, menu_filter, menu_export, menu_remove_all", Screen().Split('\n').Last(l => l.Length > 0));

        var name = people[3].Name.First;
        Run("search " + name);
        // Both sides pass through RemoveSpecialChars, so the check still holds when a generated
        // name has special characters that the search matches loosely.
        Assert.All(Listed, f => Assert.Contains(name.RemoveSpecialChars(), f.Fullname.RemoveSpecialChars()));
        Assert.Contains(Listed, f => f.Fullname == people[3].Name.ToString());
        Run("search zzzz");
        Assert.Empty(Listed);
        // An empty search term brings back all six favourites.
        Run("search");
        Assert.Equal(6, Listed.Count);

        // Option 4 gives ascending ages. Option 1 is then dismissed with negative, and the stored
        // sort stays AgeAsc, so cancelling persists nothing.
        Run("menu menu_sort", "pick 4", "press positive");
        Assert.Equal(Listed.Select(f => f.Person.Dob.Age).Order(), Listed.Select(f => f.Person.Dob.Age));
        Run("menu menu_sort", "pick 1", "press negative");
        Assert.Equal(SortType.AgeAsc, SettingsService.SelectedSortType);

        // Option 0 unticks Male: only women remain and IsMaleSelected is false.
        Run("menu menu_filter", "pick 0", "press positive");
        Assert.Equal(people.Count(p => p.Gender == "female"), Listed.Count);
        Assert.False(SettingsService.SelectedFilterType.IsMaleSelected);

        // A restart on the existing device checks that the sort and the filter survive in the
        // settings, not only in memory.
        Start();
        Run("tap tab_favorite");
        WaitForScreen("menu: menu_search");
        Assert.All(Listed, f => Assert.Equal("female", f.Person.Gender));
        Assert.Equal(Listed.Select(f => f.Person.Dob.Age).Order(), Listed.Select(f => f.Person.Dob.Age));

        var first = Listed[0].Fullname;
        Run("tap recycler_view 0");
        WaitForScreen($"fullname: {first}\n");
    }

    [Fact]
    public void Swipe_DeletesTheFavorite_AndUndoRestoresIt()
    {
        var people = StartWithFavorites(2);
        var removed = Listed[0];

        Run("swipe recycler_view 0");
        // The snackbar names the removed person and offers Undo, and the removal reaches the
        // database at once rather than when the snackbar closes.
        WaitForOutput($"snackbar: {removed.Fullname} has removed [Undo]");
        Assert.DoesNotContain(Listed, f => f.Id == removed.Id);
        Assert.Equal(1, Stored());
        Run("tap tab_generator");
        // The row line ends right after the nationality, so the generator row has lost its
        // person_favorite marker.
        WaitForScreen($"{removed.Fullname} | {removed.Email} | {removed.Person.Nat}\n");

        // The snackbar command presses the Undo action; the list and the database must both return
        // to two.
        Run("tap tab_favorite", "snackbar");
        Assert.True(Device.WaitFor(() => Listed.Count == 2 && Stored() == 2), Screen());
        Run("tap tab_generator");
        WaitForScreen($"{removed.Fullname} | {removed.Email} | {removed.Person.Nat} | person_favorite");
    }

    [Fact]
    public void RemoveAll_EmptiesTheListAndTheDatabase()
    {
        StartWithFavorites(3);

        // Run returns only the output printed during the command, so the toast must come from this
        // removal.
        Assert.Contains("toast: All items have been removed", Run("menu menu_remove_all"));
        WaitForScreen("empty_text: No favorites yet");
        Assert.Equal(0, Stored());
    }

    [Fact]
    public void Export_FromFavoritesAndSettings_WritesEveryListedPersonInUtf8()
    {
        Start(("CountryCodes", "ir"));
        Run("tap tab_favorite");
        // Exporting with no favourites is refused from both the Favorites menu and the Settings
        // button.
        Assert.Contains("toast: No data to export", Run("menu menu_export"));
        Run("tap tab_settings");
        Assert.Contains("toast: No data to export", Run("tap export_csv"));

        var people = StartWithFavorites(3, ("CountryCodes", "ir"));
        // The path is taken before exporting and uses today's short date with slashes turned into
        // dashes, the file name the app is expected to write.
        var file = ExportFile;
        Run("menu menu_export");
        WaitForOutput("toast: File has been successfully saved in downloads folder.");
        var lines = File.ReadAllLines(file);
        Assert.StartsWith("Fullname,Firstname,Surname,Age,DateOfBirth,Gender,Email", lines[0]);
        // The first CSV column holds the fullname; both sides are ordered, so row order in the
        // file doesn't matter.
        Assert.Equal(people.Select(p => p.Name.ToString()).Order(), lines.Skip(1).Select(l => l.Split(',')[0]).Order());

        // Deleting the file first lets the wait see the Settings export write it again; four lines
        // are the header and three people.
        File.Delete(file);
        Run("tap tab_settings", "tap export_csv");
        Assert.True(Device.WaitFor(() => File.Exists(file) && File.ReadAllLines(file).Length == 4));
    }

    [Fact]
    public void Export_BeforeAndroid10_WritesTheFileIntoDownloadsWithCsvHelper()
    {
        // Set before Start so the new device runs at API level 28, below Android 10, for the older
        // download path.
        ApiLevel = 28;
        var people = StartWithFavorites(2, ("CountryCodes", "ir"));

        Assert.Contains("toast: File has been successfully saved in downloads folder.", Run("menu menu_export"));
        var lines = File.ReadAllLines(ExportFile);
        Assert.StartsWith("Fullname,Firstname,Surname,Age,DateOfBirth,Gender,Email", lines[0]);
        Assert.Equal(people.Select(p => p.Name.ToString()).Order(), lines.Skip(1).Select(l => l.Split(',')[0]).Order());
    }

    [Fact]
    public void SortByName_OrdersTheFullnames()
    {
        // The two seeded names are crossed so that sorting by fullname differs from sorting by
        // surname. Option 0 gives Anna Zed before Zoe Able, and option 1 reverses it.
        Start(("Favorite", $"[{Legacy("Zoe", "Able", "a@example.com", new DateTime(1990, 1, 1), 36)},{Legacy("Anna", "Zed", "z@example.com", new DateTime(1991, 1, 1), 35)}]"));
        Run("tap tab_favorite");
        WaitForScreen("recycler_view: 2 rows");

        Run("menu menu_sort", "pick 0", "press positive");
        Assert.Equal(["Anna Zed", "Zoe Able"], Listed.Select(f => f.Fullname));
        Run("menu menu_sort", "pick 1", "press positive");
        Assert.Equal(["Zoe Able", "Anna Zed"], Listed.Select(f => f.Fullname));
    }

    [Fact]
    public void ABirthdayStillToComeThisYear_GivesTheBirthDateOfTheShownAge_InTheDetailsAndTheCsv()
    {
        // The 30th birthday is tomorrow, so the person is 29 today.
        var dob = DateTime.Today.AddYears(-30).AddDays(1);
        // The legacy JSON stores age 29 next to a birth date whose 30th anniversary is tomorrow,
        // so the shown date must stay that same date.
        Start(("Favorite", $"[{Legacy("Zoe", "Able", "zoe.able@example.com", dob, 29)}]"));
        Run("tap tab_favorite");
        WaitForScreen("recycler_view: 1 rows");

        var file = ExportFile;
        Run("menu menu_export");
        WaitForOutput("toast: File has been successfully saved in downloads folder.");
        // Column 4 is DateOfBirth, written in the current culture's short date format.
        Assert.Equal(dob.ToShortDateString(), File.ReadAllLines(file)[1].Split(',')[4]);

        Run("tap recycler_view 0");
        WaitForScreen($"3: Age | 29\n    4: Date of birth | {dob.ToShortDateString()}\n");
    }

    /// <summary>
    /// Computed on each access from the current date, so a test that crosses midnight would look
    /// for a different file.
    /// </summary>
    private static string ExportFile => Path.Combine(AndroidDevice.Downloads, $"persons_{DateTime.Now.ToShortDateString().Replace("/", "-")}.csv");
}
