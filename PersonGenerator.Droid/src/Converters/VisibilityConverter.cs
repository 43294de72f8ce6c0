/*
 * Maps a bound bool to a view visibility: true is Visible; false is Collapsed with no parameter,
 * or Hidden (keeps its layout space) when the parameter is "hidden".
 */
using MvvmCross.Plugin.Visibility;
using MvvmCross.UI;
using System;
using System.Globalization;

namespace PersonGenerator.Droid.Converters
{
    public class VisibilityConverter : MvxBaseVisibilityValueConverter<bool>
    {
        protected override MvxVisibility Convert(bool value, object parameter, CultureInfo culture)
        {
            if (parameter == null)
            {
                if (!value)
                    return MvxVisibility.Collapsed;
                else
                    return MvxVisibility.Visible;
            }
            else
            {
                // Any other non-null parameter yields Collapsed even for true: with "x", true
                // gives Collapsed, while with "hidden", true gives Visible.
                if (parameter.ToString() == "hidden")
                {
                    if (!value)
                        return MvxVisibility.Hidden;
                    else
                        return MvxVisibility.Visible;
                }
                else
                    return MvxVisibility.Collapsed;
            }
        }
    }
}
