/*
 * A labelled value on the details screen; its command puts the value on the clipboard and shows a
 * toast only when the copy succeeds.
 */
using MvvmCross.Commands;
using PersonGenerator.Core.Services;

namespace PersonGenerator.Core.Models;

/// <summary>One named value on the details screen; its command copies the value.</summary>
public class PersonDetailModel
{
    private readonly IHelperService _helperService;
    private readonly IPopupService _popupService;
    private IMvxCommand _copyCommand;

    public PersonDetailModel(string name, string value, IHelperService helperService, IPopupService popupService)
    {
        Name = name;
        Value = value;
        _helperService = helperService;
        _popupService = popupService;
    }

    public string Name { get; }
    public string Value { get; }

    /// <summary>
    /// Created on first read and then reused, so every binding gets the same command.
    /// </summary>
    public IMvxCommand CopyCommand => _copyCommand ??= new MvxCommand(() =>
    {
        if (_helperService.CopyText(Value))
        {
            _popupService.ShowToast("Copied to clipboard");
        }
    });
}
