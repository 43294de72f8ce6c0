/*
 * Exports a list of PersonCsv records as a CSV file, choosing the route by Android version. On API
 * 29 (Q) and later it only opens the system create-document picker through MainActivity.Instance,
 * so the file is written after the activity result returns. On older versions it writes the header
 * and rows straight into the public Downloads directory with CsvHelper. The logger and popup
 * service come from the MvvmCross IoC container in the constructor, so both must be registered
 * before a CsvService is built. Any exception is logged and reported with a failure toast.
 */
using Android.Content;
using Android.OS;
using Android.Provider;
using CsvHelper;
using Microsoft.Extensions.Logging;
using MvvmCross;
using PersonGenerator.Core.Services;
using PersonGenerator.Droid.Views;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace PersonGenerator.Droid.Services
{
    public class CsvService : ICsvService
    {
        const string TAG = nameof(CsvService);

        readonly IPopupService _popupService;
        private readonly ILogger _logger;

        public CsvService()
        {
            var loggerFactory = Mvx.IoCProvider.Resolve<ILoggerFactory>();
            _logger = loggerFactory.CreateLogger(GetType().Name);
            _popupService = Mvx.IoCProvider.Resolve<IPopupService>();
        }

        /// <summary>
        /// On the dialog path, items are not written here; the picked location comes back to
        /// MainActivity under CREATE_FILE_REQUEST_CODE, and that result handler must do the
        /// writing.
        /// </summary>
        public void SaveCsv(List<Core.Models.PersonCsv> items, string fileName)
        {
            _logger.LogTrace("CsvService.SaveCsv");
            try
            {
                // On this branch the items list is never used, and no success toast is shown.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
                {
                    Intent intent = new Intent(Intent.ActionCreateDocument);
                    intent.AddCategory(Intent.CategoryOpenable);
                    intent.SetType("text/comma-separated-values");
                    // A slash can't appear in a file name, so each one becomes a dash, e.g.
                    // "persons 01/02" gives "persons 01-02".
                    intent.PutExtra(Intent.ExtraTitle, fileName.Replace("/", "-"));
                    intent.PutExtra(DocumentsContract.ExtraInitialUri, Android.Net.Uri.Parse("/Downloads"));
                    // Only launches the picker and returns at once; the request code is how
                    // MainActivity tells this result apart.
                    MainActivity.Instance.StartActivityForResult(intent, MainActivity.CREATE_FILE_REQUEST_CODE);
                }
                else
                {
                    //save c# object to a file
                    string downloads = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads)?.ToString();
                    using (var writer = new StreamWriter(downloads + "/" + fileName.Replace("/", "-")))
                    using (var csv = new CsvWriter(writer, System.Globalization.CultureInfo.InvariantCulture, leaveOpen: false))
                    {
                        // The header row is built from PersonCsv's members, and NextRecord ends
                        // it; every record needs its own NextRecord or rows would run together on
                        // one line.
                        csv.WriteHeader<Core.Models.PersonCsv>();
                        csv.NextRecord();
                        foreach (var item in items)
                        {
                            csv.WriteRecord(item);
                            csv.NextRecord();
                        }
                    }

                    // Reached only after both using blocks have disposed, so the file is flushed
                    // and closed before the user is told it is saved.
                    _popupService.ShowToast("File has been successfully saved in downloads folder.", true);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "");
                _popupService.ShowToast("Saving file error.", false);
            }
        }
    }
}
