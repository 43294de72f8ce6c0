using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace PersonGenerator.Core;

public static class StringExtensions
{
    /// <summary>Upper-cases the first character; null or empty text is returned unchanged.</summary>
    public static string FirstCharToUpper(this string value)
        => string.IsNullOrEmpty(value) ? value : char.ToUpperInvariant(value[0]) + value.Substring(1);

    /// <summary>
    /// The English name of the country of a nationality code ("ie" gives Ireland); a code that names
    /// no country is returned as it is.
    /// </summary>
    public static string GetCountryName(this string code)
    {
        try
        {
            return new RegionInfo(code).EnglishName;
        }
        catch (ArgumentException)
        {
            return code;
        }
    }

    /// <summary>
    /// Drops diacritics (é gives e) and every character that is not a letter, digit or white space,
    /// so a search matches names whatever their accents and punctuation.
    /// </summary>
    public static string RemoveSpecialChars(this string value)
    {
        if (string.IsNullOrEmpty(value)) return value;

        return new string(value.Normalize(NormalizationForm.FormD)
            .Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
            .Where(c => char.IsLetterOrDigit(c) || char.IsWhiteSpace(c))
            .ToArray()).Normalize(NormalizationForm.FormC);
    }
}
