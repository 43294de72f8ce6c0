/*
 * Turns a drawable resource name into its Android resource id by looking it up in the current
 * activity's package; a null or empty name gives 0.
 */
using MvvmCross;
using MvvmCross.Converters;
using System;
using System.Globalization;
using Microsoft.Maui.ApplicationModel;

namespace PersonGenerator.Droid.Converters
{
    public class StringToIntValueConverter : MvxValueConverter<string, int>
    {
        protected override int Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            if (string.IsNullOrEmpty(value))
                return 0;

            // GetIdentifier returns 0 when no drawable of that name exists, so a bad name also
            // ends as 0.
            return Platform.CurrentActivity.Resources.GetIdentifier(value, "drawable", Platform.CurrentActivity.PackageName);
        }
    }
}
