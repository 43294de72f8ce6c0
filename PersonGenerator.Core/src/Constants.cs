using System.Collections.Generic;
using MvvmCross.ViewModels;

namespace PersonGenerator.Core;

public static class Constants
{
    /// <summary>
    /// Presentation values that make the Android presenter start the target as the only activity of
    /// a new task. A new bundle on each read, so no caller can change another's.
    /// </summary>
    public static MvxBundle ClearBackStackBundle => new(new Dictionary<string, string> { { "ClearBackStack", "True" } });
}
