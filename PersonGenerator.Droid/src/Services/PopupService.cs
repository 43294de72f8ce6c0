/*
 * Android implementation of IPopupService that shows Material dialogs, toasts and snackbars on
 * whatever activity is current when called. Dialogs get a show listener that colors their buttons
 * once they exist; the input dialog also focuses its field and asks for the keyboard. The input
 * dialog copies the typed text into InputText before calling its button action, so that action
 * reads the result from this service. One snackbar is kept in a field so a new one replaces the
 * old. Errors caught here are logged, not rethrown.
 */
using Acr.UserDialogs;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using AndroidX.Core.Content;
using Google.Android.Material.Dialog;
using Google.Android.Material.Snackbar;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.ApplicationModel;
using MvvmCross;
using PersonGenerator.Core;
using PersonGenerator.Core.Models;
using PersonGenerator.Core.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using static Google.Android.Material.Snackbar.Snackbar;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using InputType = PersonGenerator.Core.InputType;

namespace PersonGenerator.Droid.Services
{
    public class PopupService : IPopupService
    {
        private readonly ILogger _logger;
        private Snackbar snackBar;

        public PopupService()
        {
            ILoggerFactory loggerFactory = Mvx.IoCProvider.Resolve<ILoggerFactory>();
            _logger = loggerFactory.CreateLogger(GetType().Name);
        }

        public string TAG => GetType().Name;

        /// <summary>
        /// Read afresh on each access, so every popup attaches to the activity current at that
        /// moment.
        /// </summary>
        public Activity Context => Platform.CurrentActivity;

        /// <summary>
        /// Holds the text from the last confirmed input popup; it keeps its value until the next
        /// confirmation.
        /// </summary>
        public string InputText { get; set; }

        /// <summary>
        /// The dialog is built inside a UI-thread post, so this can be called from any thread.
        /// Button captions are uppercased; a null first caption throws inside the try and is only
        /// logged.
        /// </summary>
        public void ShowPopup(string title, string content, string firstButtonText, Action firstButtonAction, string secondButtonText, Action secondButtonAction, bool isCancelable = true)
        {
            _logger.LogTrace(TAG + ".ShowPopup");

            Context.RunOnUiThread
            (
                () =>
                {
                    try
                    {
                        var popupBuilder = new MaterialAlertDialogBuilder(Context, Resource.Style.ThemeOverlay_App_MaterialAlertDialog)
                            .SetTitle(title)
                            .SetMessage(content)
                            .SetPositiveButton(firstButtonText.ToUpper(), (s, e) => { firstButtonAction(); })
                            .SetCancelable(isCancelable);

                        // The second button appears only when both its caption and its action are
                        // given; otherwise the dialog has one button.
                        if (!string.IsNullOrEmpty(secondButtonText) && secondButtonAction != null)
                        {
                            popupBuilder.SetNegativeButton(secondButtonText.ToUpper(), (s, e) => { secondButtonAction(); });
                        }

                        var popup = popupBuilder.Create();

                        // Button colors are applied on show because the dialog's buttons are only
                        // available once it is shown.
                        popup.SetOnShowListener(new OnShowListener(popup, _logger));
                        popup.Show();
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(ex, "");
                    }
                }
            );
        }

        public void ShowInputPopup(string title, string hint, string buttonText, Action buttonAction, InputType inputType, string inputText = "")
        {
            try
            {
                Context.RunOnUiThread
                (
                    () =>
                    {
                        // Inflated with no parent; the dialog supplies the layout container
                        // through SetView.
                        var view = LayoutInflater.From(Context).Inflate(Resource.Layout.item_share_input, null);
                        view.FindViewById<Google.Android.Material.TextField.TextInputLayout>(Resource.Id.edit_input_text_1).Hint = hint;

                        var editText = view.FindViewById<Google.Android.Material.TextField.TextInputEditText>(Resource.Id.input_1);
                        // The default inputText is empty, which gives an empty field.
                        editText.Text = inputText;
                        editText.InputType = GetInputType(inputType);

                        var popup = new MaterialAlertDialogBuilder(Context, Resource.Style.ThemeOverlay_App_MaterialAlertDialog)
                            .SetTitle(title)
                            .SetView(view)
                            .SetPositiveButton(buttonText, (s, e) => 
                            {
                                // Copied before buttonAction runs, so the action can read the
                                // typed text through InputText.
                                InputText = editText.Text;
                                buttonAction();
                                ((AlertDialog)s).Hide();
                             })
                            .SetNegativeButton("Cancel", (s, e) => { ((AlertDialog)s).Cancel(); })
                            .Create();

                        // This listener also focuses the field and requests the keyboard when the
                        // dialog appears.
                        popup.SetOnShowListener(new OnDialogShowListener(popup, _logger, editText));

                        // Showing a dialog on an activity that is finishing can fail because its
                        // window is going away, so the dialog is skipped then.
                        if (!Context.IsFinishing)
                        {
                            popup.Show();
                        }
                    }
                );
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "");
            }
        }

        public void ShowToast(string message, bool isLongDuration = false)
        {
            _logger.LogTrace(TAG + ".ShowToast");

            Context.RunOnUiThread
            (
                () =>
                {
                    try
                    {
                        // isLongDuration picks the platform's long or short toast length.
                        Android.Widget.Toast.MakeText(Context, message, isLongDuration ? Android.Widget.ToastLength.Long : Android.Widget.ToastLength.Short).Show();
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(ex, "");
                    }
                }
            );
        }

        /// <summary>
        /// view must be an Android View, and duration is passed straight to Snackbar.Make, so it
        /// takes Snackbar's length constants or a time in milliseconds. actionText is used only
        /// when action is non-null.
        /// </summary>
        public void ShowSnackBar(object view, string message, int duration, string actionText = "", Action action = null)
        {
            _logger.LogTrace(TAG + ".ShowSnackBar");

            try
            {
                Context.RunOnUiThread(() =>
                {
                    // Dismisses the previous snackbar so at most one created here is on screen.
                    snackBar?.Dismiss();
                    snackBar = Make((Android.Views.View)view, message, duration);
                    if (action != null)
                    {
                        snackBar.SetAction(actionText, s =>
                        {
                            action();
                        });
                    }
                    snackBar.Show();
                });
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "");
            }
        }

        public void HideSnackbar()
        {
            _logger.LogTrace(TAG + ".HideSnackbar");

            try
            {
                // Runs on the calling thread, unlike ShowSnackBar, which posts its work to the UI
                // thread.
                snackBar?.Dismiss();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "");
            }
        }

        /// <summary>
        /// Built and shown on the calling thread, not posted to the UI thread, so the caller must
        /// already be on it.
        /// </summary>
        public void ShowCheckBoxPopup(string title, List<CheckBoxModel> filters, Action actionSave, Action actionCancel)
        {
            _logger.LogTrace(TAG + ".ShowCheckBoxPopup");

            try
            {
                var builder = new MaterialAlertDialogBuilder(Context, Resource.Style.ThemeOverlay_App_MaterialAlertDialog);

                builder.SetTitle(title);

                // Each tick writes straight into the matching model before Confirm is pressed;
                // Cancel does not undo these changes here, so actionCancel must handle any
                // rollback.
                builder.SetMultiChoiceItems(filters.Select(x => GetHtmlText(x.Name)).ToArray(), filters.Select(x => x.IsChecked).ToArray(), (s, e) => { filters.ElementAt(e.Which).IsChecked = e.IsChecked; });

                builder.SetPositiveButton("Confirm", (s, e) =>
                {
                    actionSave();
                });

                builder.SetNegativeButton("Cancel", (s, e) =>
                {
                    actionCancel();
                });

                var popup = builder.Create();

                popup.SetOnShowListener(new OnShowListener(popup, _logger));

                if (!Context.IsFinishing)
                {
                    popup.Show();
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "");
            }
        }

        public void ShowRadioGroupPopup(string title, List<RadioModel> items, Action actionSave, Action actionCancel)
        {
            _logger.LogTrace(TAG + ".ShowRadioGroupPopup");

            try
            {
                var builder = new MaterialAlertDialogBuilder(Context, Resource.Style.ThemeOverlay_App_MaterialAlertDialog);

                builder.SetTitle(title);

                // FindIndex gives -1 when no item is selected, which opens the list with nothing
                // checked. A tap clears every item before marking the chosen one, so at most one
                // stays selected.
                builder.SetSingleChoiceItems(items.Select(x => GetHtmlText(x.Name)).ToArray(), items.FindIndex(x => x.IsSelected), (s, e) =>
                {
                    for (int i = 0; i < items.Count; ++i)
                    {
                        items[i].IsSelected = false;
                    }
                    items.ElementAt(e.Which).IsSelected = true;
                });

                builder.SetPositiveButton("Confirm", (s, e) =>
                {
                    actionSave();
                });

                builder.SetNegativeButton("Cancel", (s, e) =>
                {
                    actionCancel();
                });

                var popup = builder.Create();

                popup.SetOnShowListener(new OnShowListener(popup, _logger));

                if (!Context.IsFinishing)
                {
                    popup.Show();
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "");
            }
        }

        #region Utils

        /// <summary>
        /// Wraps the text in a font tag colored for the current theme: light text in night mode,
        /// dark text otherwise. The text is not escaped, so markup inside a name is rendered. From
        /// API 24 (N) the overload with an explicit legacy mode is used; older versions use the
        /// single-argument form.
        /// </summary>
        private ISpanned GetHtmlText(string text)
        {
            _logger.LogTrace(TAG + ".GetHtmlText");

            string textColor = SettingsService.IsNightMode ? "#F5F5F5" : "#1B1E21";

            return Build.VERSION.SdkInt >= BuildVersionCodes.N ?
                Html.FromHtml($"<font color='{textColor}'>{text}</font>", FromHtmlOptions.ModeLegacy) :
                Html.FromHtml($"<font color='{textColor}'>{text}</font>");
        }

        /// <summary>
        /// decimal allows digits and a decimal point, numeric allows digits only, and any other
        /// value falls back to plain text.
        /// </summary>
        private InputTypes GetInputType(InputType inputType)
        {
            switch (inputType)
            {
                case InputType.@decimal:
                    return InputTypes.ClassNumber | InputTypes.NumberFlagDecimal;
                case InputType.numeric:
                    return InputTypes.ClassNumber;
            }
            return InputTypes.ClassText;
        }

        #endregion

        #region Listeners

        /// <summary>
        /// Colors the buttons of the standard dialogs after they appear: the positive button is
        /// white at night and the primary color by day, and the negative button uses the settings
        /// icon color for the matching theme.
        /// </summary>
        private class OnShowListener : Java.Lang.Object, IDialogInterfaceOnShowListener
        {
            private readonly ILogger _logger;
            private readonly AlertDialog _popup;

            public OnShowListener(AlertDialog popup, ILogger logger)
            {
                _popup = popup;
                _logger = logger;
            }

            public string TAG => this.GetType().Name;

            public void OnShow(IDialogInterface dialog)
            {
                _logger.LogTrace(TAG + ".OnShow");

                try
                {
                    var activity = Platform.CurrentActivity;

                    // GetButton gives null for a button the dialog does not have, so the null
                    // checks cover one-button dialogs.
                    var positive_btn = _popup.GetButton((int)DialogButtonType.Positive);
                    positive_btn?.SetTextColor(ColorStateList.ValueOf(SettingsService.IsNightMode ? Android.Graphics.Color.White : new Color(ContextCompat.GetColor(activity, Resource.Color.color_primary))));

                    var negative_btn = _popup.GetButton((int)DialogButtonType.Negative);
                    negative_btn?.SetTextColor(ColorStateList.ValueOf(SettingsService.IsNightMode ? new Color(ContextCompat.GetColor(activity, Resource.Color.color_settings_icon_night)) : new Color(ContextCompat.GetColor(activity, Resource.Color.color_settings_icon))));
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "");
                }
            }
        }

        /// <summary>
        /// Colors the buttons of the input dialog with fixed colors that do not depend on night
        /// mode, then focuses its text field.
        /// </summary>
        private class OnDialogShowListener : Java.Lang.Object, IDialogInterfaceOnShowListener
        {
            private readonly AlertDialog _alertDialog;
            private readonly ILogger _logger;
            private readonly Android.Widget.EditText _editText;

            public OnDialogShowListener(AlertDialog alertDialog, ILogger logger, Android.Widget.EditText editText = null)
            {
                _alertDialog = alertDialog;
                _editText = editText;
            }

            public void OnShow(IDialogInterface dialog)
            {
                var activity = Platform.CurrentActivity;

                var positive_btn = _alertDialog.GetButton((int)DialogButtonType.Positive);
                var negative_btn = _alertDialog.GetButton((int)DialogButtonType.Negative);
                var inputManager = (InputMethodManager)activity.GetSystemService(Android.Content.Context.InputMethodService);

                positive_btn?.SetTextColor(ColorStateList.ValueOf(new Color(ContextCompat.GetColor(activity, Resource.Color.color_secondary))));
                negative_btn?.SetTextColor(ColorStateList.ValueOf(new Color(ContextCompat.GetColor(activity, Resource.Color.color_settings_icon))));

                if (_editText != null)
                {
                    _editText.RequestFocus();
                    // Puts the cursor after any prefilled text instead of at the start.
                    _editText.SetSelection(_editText.Text.Length);
                    // Asks for the keyboard, because focusing the field alone may not show it in a
                    // dialog; not forced, so it closes with the dialog.
                    inputManager.ShowSoftInput(_editText, ShowFlags.Implicit);
                }
            }
        }

        #endregion
    }
}
