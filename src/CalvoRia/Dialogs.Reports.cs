/*
 * Dialog helpers for a MAUI app. A localized yes/no/cancel action sheet, a modal viewer for saved
 * error text files, and two server flows. Each server flow posts a JSON descriptor, writes the
 * returned bytes to a new GUID-named file in DefaultDirectory and hands that file to ShowFile.
 * Both flows disable the button and turn the activity indicator on first. On failure they switch
 * the indicator off, re-enable the button, report through StopException and return false. On
 * success the button is not re-enabled in this code; it is passed on to ShowFile.
 */
using MercatorApi;
using ValreZo;
using DalsaTia;
using CalvoRia.Classes;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;
using Microsoft.Data.SqlClient;
using Newtonsoft.Json;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using static MercatorApi.Api;
using static ValreZo.ValreZoClass;
using static ZalvoVex.PlatformMaui.Api;
using CalvoRia;
using ZalvoVex.PlatformMaui.Views;

namespace CalvoRia
{
    public static partial class Dialogs
    {
        #region YesNoCancel

        public static async Task<YesNoCancel> YesNoCancelAsync(Page page, string message)
        {
            string cancel = Api.Iif_langue(ApiLangue, IifLangueEnum.Cancel);
            string yes = Api.Iif_langue(ApiLangue, IifLangueEnum.Yes);
            string no = Api.Iif_langue(ApiLangue, IifLangueEnum.No);
            // Any reply that is neither the yes text nor the no text becomes Cancel, including the
            // cancel text itself or a null answer when the sheet is dismissed.
            string answer = await page.DisplayActionSheet(message, cancel, null, yes, no);
            if (answer == yes) return YesNoCancel.Yes;
            if (answer == no) return YesNoCancel.No;
            return YesNoCancel.Cancel;
        }

        #endregion

        #region ErrorsPage

        public static async Task ShowError(Page page)
        {
            try
            {
                // Creating the folder first means a fresh install reaches the "no error file"
                // message instead of an exception from GetFiles.
                if (!Directory.Exists(DirErrors)) Directory.CreateDirectory(DirErrors);
                var dir = new DirectoryInfo(DirErrors);
                // The files are sorted oldest first by last write time, and this array is the
                // order ErrorsPage receives them in.
                var files = dir.GetFiles("*.txt").OrderBy(f => f.LastWriteTime).ToArray();
                if (files.Length == 0)
                {
                    await Dialogs.Stop(page, Api.Iif_langue(ApiLangue, $"Keine Fehlerdatei gefunden!", $"No error file found!", $"Geen foutbestand gevonden!", $"Aucun fichier d'erreur trouvé !"));
                    return;
                }
                var newPage = new ErrorsPage(files);
                await page.Navigation.PushModalAsync(new NavigationPage(newPage) { BarTextColor = Colors.White, BarBackgroundColor = Colors.Black });
            }
            catch (Exception ex)
            {
                Dialogs.StopException(page, ex);
            }
        }
        #endregion

        #region ReportFromButton

        public static async Task<bool> ReportFromButtonAsync(Page page, Button? button, ActivityIndicator? activityIndicator, ReportFromButtonDescriptor reportFromButtonDescriptor)
        {
            try
            {
                if (button != null) button.IsEnabled = false;
                activityIndicator?.SetActive(true);
                using (var httpClient = BaseCustomPage.GetHttpClient(BaseCustomPage.BaseUrl + $"/api/ReportFromButton"))
                using (var content = new StringContent(JsonConvert.SerializeObject(reportFromButtonDescriptor), Encoding.UTF8, "application/json"))
                {
                    // The resultString part of the tuple is checked first; when it is not null, it
                    // is thrown as the error text. When it is null, result holds the parsed reply,
                    // which can still carry a server-side Error.
                    var (result, resultString) = await httpClient.PostDataAsync<ReportFromButtonResult>(content);
                    if (resultString == null)
                    {
                        if (result.Error != null) throw new Exception(result.Error);
                        // A random GUID name keeps each report from overwriting an earlier PDF in
                        // DefaultDirectory.
                        var fileName = Guid.NewGuid().ToString() + ".pdf";
                        File.WriteAllBytes(System.IO.Path.Combine(DefaultDirectory, fileName), result.DocumPdfContent);
                        // The title shown comes from the server result, and popPageAfterClose is
                        // false here.
                        Dialogs.ShowFile(page, button, fileName, result.DocumPdfTitle, false, null, false);
                        activityIndicator?.SetActive(false);
                        return true;
                    }
                    else throw new Exception(resultString);
                }
            }
            catch (Exception ex)
            {
                // Only the failure path restores the button and indicator, so the user can try
                // again after the error dialog.
                activityIndicator?.SetActive(false);
                if (button != null) button.IsEnabled = true;
                Dialogs.StopException(page, ex);
                return false;
            }
        }

        #endregion

        #region ShowSqlFile

        public static async Task<bool> ShowSqlFileAsync(Page page, Button? button, ActivityIndicator? activityIndicator, string fileFullName, string? forcedTitle = null, bool popPageAfterClose = false, PenguinToTunnel.DelegateVoidNoParam? delegateDisappearing = null)
        {
            try
            {
                if (button != null) button.IsEnabled = false;
                activityIndicator?.SetActive(true);
                // Only the file's full name is sent; the server returns the content and the
                // extension.
                SqlFileDescriptor sqlFileDescriptor = new()
                {
                    FileFullName = fileFullName
                };
                using (var httpClient = BaseCustomPage.GetHttpClient(BaseCustomPage.BaseUrl + $"/api/ProcessFile"))
                using (var content = new StringContent(JsonConvert.SerializeObject(sqlFileDescriptor), Encoding.UTF8, "application/json"))
                {
                    var (result, resultString) = await httpClient.PostDataAsync<SqlFileResult>(content);
					if (resultString == null)
                    {
                        if (result.Error != null) throw new Exception(result.Error);
                        // The extension comes from the reply, so a FileExtension of "xlsx" gives a
                        // name such as "<guid>.xlsx".
                        var fileName = Guid.NewGuid().ToString() + $".{result.FileExtension}";
                        File.WriteAllBytes(System.IO.Path.Combine(DefaultDirectory, fileName), result.FileContent);
                        // The caller's forcedTitle, popPageAfterClose and delegateDisappearing are
                        // forwarded unchanged. The bool from ShowFile is not used to decide the
                        // return value.
                        var check = await Dialogs.ShowFile(page, button, fileName, forcedTitle, popPageAfterClose, delegateDisappearing);
                        activityIndicator?.SetActive(false);
                        return true;
                    }
                    else
                    {
                        throw new Exception(resultString); ;
                    }
                }
            }
            catch (Exception ex)
            {
                // This mirrors the report flow: the button is re-enabled only on failure before
                // StopException shows the message.
                activityIndicator?.SetActive(false);
                if (button != null) button.IsEnabled = true;
                Dialogs.StopException(page, ex);
                return false;
            }
        }
        #endregion
    }
}
