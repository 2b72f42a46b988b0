/*
 * Downloads a file by posting its name and the API language to the SqlFile endpoint, writes the
 * returned bytes into the platform default directory, then passes the local name to ShowFile.
 * While downloading, the button is disabled and the activity indicator shown. Any error resets
 * both, is reported through StopException and yields false.
 */
using ValreZo;
using CalvoRia.Classes;
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using static MercatorApi.Api;
using static CalvoRia.BaseCustomPage;

namespace CalvoRia {
    public static partial class Dialogs {
		public enum YesNoCancel {
			Yes,
			No,
			Cancel
		}

		//-----------------------------------------------------------------------------------------------
		public static async Task<bool> DownloadAndShowFile(Page page, Button button, ActivityIndicator activityIndicator, string fileFullName) {
			if (button != null)
				button.IsEnabled = false;
			activityIndicator?.SetActive(true);
			SqlFileDescriptor sqlFileDescriptor = new SqlFileDescriptor() {
				FileFullName = fileFullName,
				Langue = MercatorApi.Api.ApiLangue
			};
			string virtualPath;
			try {
				using (var httpClient = GetHttpClient(BaseUrl + "/api/SqlFile"))
				using (var queryDocs = new StringContent(JsonConvert.SerializeObject(sqlFileDescriptor), Encoding.UTF8, "application/json")) {
					(SqlFileResult response, string strErr) = await httpClient.PostDataAsync<SqlFileResult>(queryDocs);
					if (strErr == null) {
						if (response.Error != null)
							throw new Exception(response.Error);
						//On constitue le chemin pour stocker le fichier
						virtualPath = MercatorApi.Api.JustFName(sqlFileDescriptor.FileFullName).Replace(" ", "_").Replace("#", "_").Replace("__", "_");
						File.WriteAllBytes(Path.Combine(ZalvoVex.PlatformMaui.Api.DefaultDirectory, virtualPath), response.FileContent);
						activityIndicator?.SetActive(false);
					} else {
						throw new Exception(strErr);
					}
				}
			} catch (Exception ex) {
				activityIndicator?.SetActive(false);
				if (button != null)
					button.IsEnabled = true;
				StopException(page, ex);
				return false;
			}
			//Et on montre le fichier
			return await ShowFile(page, button, virtualPath);
		}
	}
}
