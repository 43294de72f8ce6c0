using System;
using System.Collections.Generic;
using PersonGenerator.Core.Models;

namespace PersonGenerator.Core.Services;

public interface IPopupService
{
    /// <summary>The text of the last confirmed input popup, set before its action runs.</summary>
    string InputText { get; set; }

    void ShowPopup(string title, string content, string firstButtonText, Action firstButtonAction, string secondButtonText = null, Action secondButtonAction = null, bool isCancelable = true);

    /// <summary>The popup ticks the models in place; cancelAction must undo unconfirmed ticks.</summary>
    void ShowCheckBoxPopup(string title, List<CheckBoxModel> models, Action buttonAction, Action cancelAction);

    /// <summary>The popup selects one of the items in place; actionCancel must undo it.</summary>
    void ShowRadioGroupPopup(string title, List<RadioModel> items, Action actionSave, Action actionCancel);

    void ShowInputPopup(string title, string message, string buttonText, Action action, InputType inputType, string defaultValue = "");

    void ShowToast(string message, bool isLongDuration = false);

    /// <summary>view is the platform view the snackbar attaches to; duration is in milliseconds.</summary>
    void ShowSnackBar(object view, string message, int duration, string actionText = "", Action action = null);

    void HideSnackbar();
}
