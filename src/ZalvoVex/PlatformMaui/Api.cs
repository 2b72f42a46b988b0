using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using static Microsoft.Maui.ApplicationModel.Permissions;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;
using System.Reflection;
using System.Text;
using Toast = CommunityToolkit.Maui.Alerts.Toast;

namespace ZalvoVex.PlatformMaui;

public class Api
{
	#region preserve the methods in ZalvoVex.PlatformDroid

#if ANDROID
	public static System.Threading.Tasks.Task<string?> AskString(string message, string? defaultValue) => ZalvoVex.PlatformDroid.Api.AskString(message, defaultValue);
	public static System.Threading.Tasks.Task Stop(string message) => ZalvoVex.PlatformDroid.Api.Stop(message);
#else
	public static System.Threading.Tasks.Task Stop(string message) => Application.Current!.Windows[0].Page!.DisplayAlert("", message, "OK");
#endif
	public static string DefaultDirectory => Microsoft.Maui.Storage.FileSystem.Current.AppDataDirectory;
	public static Microsoft.Maui.Graphics.Size ScreenSize() => new Size {
		Width = (double)(int)Math.Round((float)Microsoft.Maui.Devices.DeviceDisplay.MainDisplayInfo.Width / Microsoft.Maui.Devices.DeviceDisplay.MainDisplayInfo.Density, 0),
		Height = (double)(int)Math.Round((float)Microsoft.Maui.Devices.DeviceDisplay.MainDisplayInfo.Height / Microsoft.Maui.Devices.DeviceDisplay.MainDisplayInfo.Density, 0)
	};
	public static void TimerOneShot(Microsoft.Maui.Dispatching.IDispatcher dispatcher, TimeSpan ts, Action action)
	{
		var timer = dispatcher.CreateTimer();
		timer.Interval = ts;
		timer.Tick += (s, e) =>
		{
			timer.Stop();
			action();
		};
		timer.Start();
	}
	public static void SetUseSafeArea(Page page) { }
#if ANDROID
	public static void HideKeyboard() => ZalvoVex.PlatformDroid.Api.HideKeyboard();
	public static void CloseApp() => ZalvoVex.PlatformDroid.Api.CloseApp();
	public static byte[] ResizeImage(byte[] imageData, float width, float height, System.Drawing.Color backColor) => ZalvoVex.PlatformDroid.Api.ResizeImage(imageData, width, height, backColor);
	public static byte[] ResizeImage(byte[] imageData, float width, float height, bool fixRotation = false, ExifOrientationEnum exifOrientation = ExifOrientationEnum.Orientation_unknown)
		=> ZalvoVex.PlatformDroid.Api.ResizeImage(imageData, width, height, fixRotation, exifOrientation);
	public static byte[] MergeImages(byte[] backGroundImage, byte[] foreGroundImage, System.Drawing.Point foreGroundImageLocation, MercatorApi.Api.DrawTextOnImage? drawTextOnImage = null)
		=> ZalvoVex.PlatformDroid.Api.MergeImages(backGroundImage, foreGroundImage, foreGroundImageLocation, drawTextOnImage);
	public static ExifOrientationEnum ExifOrientation(System.IO.Stream stream) => ZalvoVex.PlatformDroid.Api.ExifOrientation(stream);
	public static async System.Threading.Tasks.Task<(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate, string pas)>
		AskCertAsync(string thumbPrint)
	{
		var ap = new ZalvoVex.PlatformDroid.ActivityPicker();
		return await ap.AskCertAsync(thumbPrint);
	}
#else
	// no Android: no soft keyboard to hide, no platform image or certificate picker
	public static void HideKeyboard() { }
	public static void CloseApp() => Application.Current?.Quit();
	/// <summary>
	/// The Android code's work on SkiaSharp: the image turned as its EXIF orientation says, scaled to
	/// width (a portrait one to height) with its ratio kept, as JPEG.
	/// </summary>
	public static byte[] ResizeImage(byte[] imageData, float width, float height, bool fixRotation = false, ExifOrientationEnum exifOrientation = ExifOrientationEnum.Orientation_unknown)
	{
		using SkiaSharp.SKBitmap original = SkiaSharp.SKBitmap.Decode(imageData);
		int degrees = !fixRotation ? 0 : exifOrientation switch
		{
			ExifOrientationEnum.Orientation_180_degrees or ExifOrientationEnum.Orientation_180_degrees_mirrored => 180,
			ExifOrientationEnum.Orientation_90_degrees or ExifOrientationEnum.Orientation_90_degrees_mirrored => 90,
			ExifOrientationEnum.Orientation_270_degrees or ExifOrientationEnum.Orientation_270_degrees_mirrored => -90,
			_ => 0
		};
		using SkiaSharp.SKBitmap turned = degrees == 0 ? null : degrees == 180 ? new SkiaSharp.SKBitmap(original.Width, original.Height) : new SkiaSharp.SKBitmap(original.Height, original.Width);
		if (turned != null)
		{
			using var canvas = new SkiaSharp.SKCanvas(turned);
			canvas.Translate(turned.Width / 2f, turned.Height / 2f);
			canvas.RotateDegrees(degrees);
			canvas.DrawBitmap(original, -original.Width / 2f, -original.Height / 2f);
		}
		SkiaSharp.SKBitmap bitmap = turned ?? original;
		var (newWidth, newHeight) = bitmap.Height > bitmap.Width ? (bitmap.Width / (bitmap.Height / height), height) : (width, bitmap.Height / (bitmap.Width / width));
		using SkiaSharp.SKBitmap resized = bitmap.Resize(new SkiaSharp.SKImageInfo((int)newWidth, (int)newHeight), new SkiaSharp.SKSamplingOptions(SkiaSharp.SKFilterMode.Linear));
		using SkiaSharp.SKData jpeg = resized.Encode(SkiaSharp.SKEncodedImageFormat.Jpeg, 100);
		return jpeg.ToArray();
	}
	public static ExifOrientationEnum ExifOrientation(System.IO.Stream stream) => ExifOrientationEnum.Orientation_unknown;
#endif

	public static byte[]? LoadSoundFile(string fileName)
	{
		if (string.IsNullOrWhiteSpace(fileName))
			return null;
		var soundpath = System.IO.Path.Combine(DefaultDirectory, "SoundFiles", fileName);
		if (!System.IO.File.Exists(soundpath))
			throw new System.IO.FileNotFoundException($"Sound file {fileName} not found!");

		return System.IO.File.ReadAllBytes(soundpath);
	}

	public static void PlaySound(byte[]? sound)
	{
		if (sound is null || sound.Length == 0)
			return;
		using var ms = new MemoryStream(sound);
		PlaySound(ms);
	}
	public static void PlaySound(Stream audioStream)
	{
#if ANDROID
		ZalvoVex.PlatformDroid.Api.PlaySound(audioStream);
#endif
	}

	public static async System.Threading.Tasks.Task ScanBarCode(MercatorApi.ApiLangues langue, Microsoft.Maui.Controls.Page page, Microsoft.Maui.Controls.INavigation navigation, Button callingButton, Microsoft.Maui.Graphics.Color cancelButtonTextColor, Microsoft.Maui.Graphics.Color cancelButtonBackgroundColor, string? title = null,
		Views.ScanPageMlKit.DelegateVoid1string? delegateSetResult = null, string? prefix = null, Views.ScanPageMlKit.DelegateBool1string1label? delegateValidate = null, BarcodeScanning.BarcodeFormats formats = BarcodeScanning.BarcodeFormats.All)
	{
		if (callingButton is not null) callingButton.IsEnabled = false;
		HideKeyboard();
		if (!await Api.CheckAndRequestPermission<Microsoft.Maui.ApplicationModel.Permissions.Camera>(null, null, (string message) => page.DisplayAlert("", message, "OK")))
		{
			if (callingButton is not null) callingButton.IsEnabled = true;
			return;
		}
		var page_scan = new Views.ScanPageMlKit(langue, navigation, callingButton, cancelButtonTextColor, cancelButtonBackgroundColor, title,
		delegateSetResult, prefix, delegateValidate, formats);

		if (page_scan is not null) await navigation.PushModalAsync(page_scan);
	}

	public static async void ShowToastShortBottom(string message)
	{
		var toast = CommunityToolkit.Maui.Alerts.Toast.Make(message, CommunityToolkit.Maui.Core.ToastDuration.Short, 14);

		await toast.Show();
	}
	public static async void ShowToastShortCenter(string message)
	{
		var toast = CommunityToolkit.Maui.Alerts.Toast.Make(message, CommunityToolkit.Maui.Core.ToastDuration.Short, 14);

		await toast.Show();
	}
	public static async void ShowToastLongBottom(string message)
	{
		var toast = CommunityToolkit.Maui.Alerts.Toast.Make(message, CommunityToolkit.Maui.Core.ToastDuration.Long, 14);

		await toast.Show();
	}
	public static async void ShowToastLongCenter(string message)
	{
		var toast = CommunityToolkit.Maui.Alerts.Toast.Make(message, CommunityToolkit.Maui.Core.ToastDuration.Long, 14);

		await toast.Show();
	}

	public static Microsoft.Maui.Controls.SelectionChangedEventArgs NewSelectionChangedEventArgs(object previousSelection, object currentSelection)
	{

		var constructor = typeof(Microsoft.Maui.Controls.SelectionChangedEventArgs)
			.GetTypeInfo()
			.GetConstructors(BindingFlags.NonPublic | BindingFlags.Instance)
			.Single(p =>
				p.GetParameters().Length == 2
				&& p.GetParameters()[0].ParameterType == typeof(object)
				&& p.GetParameters()[1].ParameterType == typeof(object)
			);

		return (Microsoft.Maui.Controls.SelectionChangedEventArgs)constructor.Invoke(new[] { previousSelection, currentSelection });
	}
	internal static string? fDirErrors;
	public static string DirErrors => fDirErrors!;
	static Api()
	{
		fDirErrors = System.IO.Path.Combine(Api.DefaultDirectory, "Errors");
	}

	public static void LogException(string title, Exception ex)
	{
		try
		{
			if (!Directory.Exists(fDirErrors)) Directory.CreateDirectory(fDirErrors!);
			var directoryInfo = new DirectoryInfo(fDirErrors!);
			var files = directoryInfo.GetFiles("*.txt").OrderBy(f => f.LastWriteTime).ToArray();
			if (files.Length > 50)
			{
				for (int i = 0; i < files.Length - 50; i++)
				{
					files[i].Delete();
				}
			}
			var ss = Path.Combine(fDirErrors!, $"Error_{DateTime.Now:yyyyMMdd_HHmmss}.txt");
			MercatorApi.Api.StrToFile((string.IsNullOrWhiteSpace(title) ? "" : title + Environment.NewLine + Environment.NewLine) + ex.ToString(), ss, Encoding.UTF8);
		}
		catch { }
	}

	public enum PermissionTypeEnum
	{
		Battery = 22,
		CalendarRead = 21,
		CalendarWrite = 20,
		Camera = 19,
		ContactsRead = 18,
		ContactsWrite = 17,
		Flashlight = 16,
		LaunchApp = 15,
		LocationWhenInUse = 14,
		LocationAlways = 13,
		Maps = 12,
		Media = 11,
		Microphone = 10,
		NetworkState = 9,
		Phone = 8,
		Photos = 7,
		PhotosAddOnly = 6,
		Reminders = 5,
		Sensors = 4,
		Sms = 3,
		Speech = 2,
		StorageRead = 1,
		StorageWrite = 0,
		PostNotifications = 23
	}

	public delegate System.Threading.Tasks.Task DelegateShowMessage(string message);

	/// <param name="delegateShowMessage">if null, Api.Stop is called to show the message</param>
	public static async System.Threading.Tasks.Task<bool> CheckAndRequestPermission(PermissionTypeEnum permissionType, string? prompt = null, string? messageIfDenied = null, DelegateShowMessage? delegateShowMessage = null)
	{
		Type? type;
		type = typeof(BasePermission).Assembly.GetTypes().FirstOrDefault(t => t.FullName == "Microsoft.Maui.ApplicationModel.Permissions+" + permissionType.ToString());
		if (type is null)
		{
			if (delegateShowMessage is not null)
				await delegateShowMessage.Invoke("Type Microsoft.Maui.ApplicationModel.Permissions+" + permissionType.ToString() + " not found!");
			else
				await Stop("Type Microsoft.Maui.ApplicationModel.Permissions+" + permissionType.ToString() + " not found!");
			return false;
		}

		BasePermission? basePermission;
		try
		{
			basePermission = (BasePermission)Activator.CreateInstance(type)!;
		}
		catch
		{
			return true;
		}
		return await CheckAndRequestPermission(basePermission, prompt, messageIfDenied, delegateShowMessage);
	}
	public static Task<bool> CheckAndRequestPermission<TPermission>(string? prompt = null, string? messageIfDenied = null, DelegateShowMessage? delegateShowMessage = null) where TPermission : Microsoft.Maui.ApplicationModel.Permissions.BasePermission, new()
		=> CheckAndRequestPermission(new TPermission(), prompt, messageIfDenied, delegateShowMessage);
	private static async System.Threading.Tasks.Task<bool> CheckAndRequestPermission(BasePermission basePermission, string? prompt, string? messageIfDenied, DelegateShowMessage? delegateShowMessage)
	{
		try
		{
			var status = await basePermission.CheckStatusAsync();
			if (status == PermissionStatus.Granted)
				return true;

			string? permission;
			if (basePermission is Permissions.Camera)
				permission = MercatorApi.Api.Iif_langue(MercatorApi.Api.ApiLangue, "Camera", "Fototoestel", "Appareil photo");
			else if (basePermission is Permissions.StorageRead)
				permission = MercatorApi.Api.Iif_langue(MercatorApi.Api.ApiLangue, "Read external files", "Externe bestanden lezen", "Lecture fichiers externes");
			else if (basePermission is Permissions.StorageWrite)
				permission = MercatorApi.Api.Iif_langue(MercatorApi.Api.ApiLangue, "Write external files", "Externe bestanden schrijven", "Ecriture fichiers externes");
			else if (basePermission is Permissions.LocationWhenInUse)
				permission = MercatorApi.Api.Iif_langue(MercatorApi.Api.ApiLangue, "Location when application is in use", "Locatie wanneer de applicatie in gebruik is", "Localisation lorsque l'application est utilisée");
			else if (basePermission is Permissions.PostNotifications)
				permission = MercatorApi.Api.Iif_langue(MercatorApi.Api.ApiLangue, "Notifications", "Meldingen", "Notifications");
			else
				permission = basePermission.GetType().Name;

			if (DeviceInfo.Platform == DevicePlatform.iOS)
			{
				if (status == PermissionStatus.Unknown)
				{
					prompt ??= permission + Environment.NewLine + MercatorApi.Api.Iif_langue(MercatorApi.Api.ApiLangue, "You have to grant the permission!", "U moet de toestemming verlenen", "Vous devez accorder l'autorisation !");
					await (delegateShowMessage ?? Stop)!.Invoke(prompt!);
					status = await basePermission.RequestAsync();
					return status == PermissionStatus.Granted;
				}
				else if (status == PermissionStatus.Denied)
				{
					messageIfDenied ??= permission + Environment.NewLine + MercatorApi.Api.Iif_langue(MercatorApi.Api.ApiLangue, "You have to grant the permission in the settings of this device!", "U moet de toestemming verlenen in de instellingen van dit apparaat!", "Vous devez accorder l'autorisation dans les paramètres de cet appareil !");
					await (delegateShowMessage ?? Stop)!.Invoke(messageIfDenied!);
					return false;
				}
			}
			else if (DeviceInfo.Platform == DevicePlatform.Android)
			{
				if (basePermission.ShouldShowRationale())
				{
					messageIfDenied ??= permission + Environment.NewLine + MercatorApi.Api.Iif_langue(MercatorApi.Api.ApiLangue, "You have to grant the permission in the settings of this device!", "U moet de toestemming verlenen in de instellingen van dit apparaat!", "Vous devez accorder l'autorisation dans les paramètres de cet appareil !");
					await (delegateShowMessage ?? Stop)!.Invoke(messageIfDenied!);
				}
				else
				{
					prompt ??= permission + Environment.NewLine + MercatorApi.Api.Iif_langue(MercatorApi.Api.ApiLangue, "You have to grant the permission!", "U moet de toestemming verlenen", "Vous devez accorder l'autorisation !");
					await (delegateShowMessage ?? Stop)!.Invoke(prompt!);
					status = await basePermission.RequestAsync();
					return status == PermissionStatus.Granted;
				}
			}
			return false;
		}
		catch (Exception ex)
		{
			await (delegateShowMessage ?? Stop)!.Invoke(ex.Message);
			return false;
		}
	}

	/// <summary>
	/// Check if notifications are allowed.
	/// </summary>
	public static async System.Threading.Tasks.Task<bool> CheckAllowNotifications()
	{
		var status = await Microsoft.Maui.ApplicationModel.Permissions.CheckStatusAsync<Microsoft.Maui.ApplicationModel.Permissions.PostNotifications>();
		return !(status == PermissionStatus.Denied || status == PermissionStatus.Disabled || status == PermissionStatus.Restricted);
	}

	#endregion preserve the methods in ZalvoVex.PlatformDroid

}
