using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using PersonGenerator.Core.Models;

namespace PersonGenerator.Core;

/// <summary>
/// The app's settings, each kept through Preferences under its own name. Lists are stored
/// comma-joined; an empty stored list reads as empty, not as the default.
/// </summary>
public static class SettingsService
{
    /// <summary>Every nationality code the settings screen offers.</summary>
    private static readonly string[] AllCountryCodes = { "au", "br", "ca", "dk", "fi", "fr", "de", "gb", "ie", "ir", "nz", "nl", "no", "ch", "es", "tr", "us" };

    public static bool IsNightMode
    {
        get => Preferences.Get(nameof(IsNightMode), false);
        set => Preferences.Set(nameof(IsNightMode), value);
    }

    public static List<string> CountryCodes
    {
        get => GetList(nameof(CountryCodes), AllCountryCodes);
        set => SetList(nameof(CountryCodes), value);
    }

    /// <summary>Gender names as in the Gender enum.</summary>
    public static List<string> SelectedGender
    {
        get => GetList(nameof(SelectedGender), new[] { Gender.Male.ToString(), Gender.Female.ToString() });
        set => SetList(nameof(SelectedGender), value);
    }

    public static bool IsDisabledAds
    {
        get => Preferences.Get(nameof(IsDisabledAds), false);
        set => Preferences.Set(nameof(IsDisabledAds), value);
    }

    public static SortType SelectedSortType
    {
        get => (SortType)Preferences.Get(nameof(SelectedSortType), (int)SortType.NameAsc);
        set => Preferences.Set(nameof(SelectedSortType), (int)value);
    }

    /// <summary>Stored as JSON; a new object on each read, so a change counts only once set back.</summary>
    public static FilterType SelectedFilterType
    {
        get
        {
            var json = Preferences.Get(nameof(SelectedFilterType), string.Empty);
            return string.IsNullOrEmpty(json)
                ? new FilterType { IsMaleSelected = true, IsFemaleSelected = true }
                : JsonConvert.DeserializeObject<FilterType>(json);
        }
        set => Preferences.Set(nameof(SelectedFilterType), JsonConvert.SerializeObject(value));
    }

    /// <summary>When set, the domain every generated email gets.</summary>
    public static string SelectedEmail
    {
        get => Preferences.Get(nameof(SelectedEmail), string.Empty);
        set => Preferences.Set(nameof(SelectedEmail), value ?? string.Empty);
    }

    public static int AppRunCount
    {
        get => Preferences.Get(nameof(AppRunCount), 0);
        set => Preferences.Set(nameof(AppRunCount), value);
    }

    /// <summary>Legacy favourites: a JSON list of PersonModel, imported into the database once.</summary>
    public static string Favorite
    {
        get => Preferences.Get(nameof(Favorite), string.Empty);
        set => Preferences.Set(nameof(Favorite), value ?? string.Empty);
    }

    public static bool IsPrivacyConfirmed
    {
        get => Preferences.Get(nameof(IsPrivacyConfirmed), false);
        set => Preferences.Set(nameof(IsPrivacyConfirmed), value);
    }

    public static DateTime LastRequestReviewDate
    {
        get => Preferences.Get(nameof(LastRequestReviewDate), DateTime.MinValue);
        set => Preferences.Set(nameof(LastRequestReviewDate), value);
    }

    public static DateTime LastInterstitialDisplayDate
    {
        get => Preferences.Get(nameof(LastInterstitialDisplayDate), DateTime.MinValue);
        set => Preferences.Set(nameof(LastInterstitialDisplayDate), value);
    }

    /// <summary>The ads' non-personalised flag: "1" until consent is given.</summary>
    public static string Npa
    {
        get => Preferences.Get(nameof(Npa), "1");
        set => Preferences.Set(nameof(Npa), value);
    }

    public static bool IsConsentGranted
    {
        get => Preferences.Get(nameof(IsConsentGranted), false);
        set => Preferences.Set(nameof(IsConsentGranted), value);
    }

    /// <summary>The people API address the generator asks.</summary>
    public static string ApiUrl
    {
        get => Preferences.Get(nameof(ApiUrl), "https://randomuser.me/api");
        set => Preferences.Set(nameof(ApiUrl), value);
    }

    private static List<string> GetList(string key, IEnumerable<string> defaultValue)
        => Preferences.Get(key, string.Join(",", defaultValue)).Split(',', StringSplitOptions.RemoveEmptyEntries).ToList();

    private static void SetList(string key, IEnumerable<string> value)
        => Preferences.Set(key, string.Join(",", value ?? Enumerable.Empty<string>()));
}
