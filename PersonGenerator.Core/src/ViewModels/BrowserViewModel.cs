/*
 * Takes the page to show from the dictionary passed at navigation: the key of its first entry
 * becomes Url and its value becomes BrowserTitle.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using MvvmCross.Navigation;

namespace PersonGenerator.Core.ViewModels;

/// <summary>A web page screen; the parameter's first entry is the address and its title.</summary>
public class BrowserViewModel : BaseViewModel<Dictionary<string, string>>
{
    public BrowserViewModel(ILoggerFactory logProvider, IMvxNavigationService navigationService) : base(logProvider, navigationService)
    {
    }

    public override void SpecificPrepare(Dictionary<string, string> parameter)
    {
        logger.LogTrace(TAG + "." + nameof(SpecificPrepare));

        // First() throws InvalidOperationException on an empty dictionary; any further entries are
        // ignored.
        var page = parameter.First();
        Url = page.Key;
        BrowserTitle = page.Value;
    }

    public string Url { get; private set; }

    public string BrowserTitle { get; private set; }
}
