/*
 * Android helpers for a MAUI app: dialogs on the current activity that hand back Tasks completed
 * by button or cancel events, keyboard hiding, app exit, image resizing, rotation and merging with
 * Android Bitmap and Canvas, EXIF orientation reading, and sound playback through MediaPlayer. The
 * dialog methods return at once; the caller awaits the Task until the user responds. Bitmaps are
 * recycled as soon as a derived bitmap replaces them.
 */
using System.Drawing;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using MercatorApi;
using ZalvoVex.PlatformMaui;
using Microsoft.Maui.ApplicationModel;

namespace ZalvoVex.PlatformDroid
{
	public static class Api
	{
		public static Task<string> AskString(string message, string defaultValue)
		{
			return AskString(message, defaultValue, false);
		}

		public static Task<string> AskString(string message, string defaultValue, bool isPassword)
		{
			return AskString(Platform.CurrentActivity, message, defaultValue, isPassword);
		}

		/// <summary>
		/// Completes with the typed text on OK, and with null on the second button or on cancel.
		/// TrySetResult lets only the first of these events set the result.
		/// </summary>
		internal static Task<string> AskString(Context context, string title, string value, bool isPassword)
		{
			TaskCompletionSource<string> tcs = new TaskCompletionSource<string>();
			LinearLayout layout = new LinearLayout(context);
			layout.Orientation = Orientation.Vertical;

			EditText input = new EditText(context);
			// Both the show handler and the OK handler look the field up by this id, so the three
			// places must match.
			input.Id = 1000;
			input.Text = value ?? "";
			if (isPassword)
				input.InputType = InputTypes.ClassText | InputTypes.TextVariationPassword;

			layout.AddView(input);

			AlertDialog dlg = new AlertDialog.Builder(context).Create();
			dlg.SetTitle(title);
			dlg.SetView(layout);

			// Focus is requested after the dialog is shown, so the field is in a window when it
			// takes focus.
			dlg.ShowEvent += (s, e) =>
			{
				EditText? editText = dlg.FindViewById<EditText>(1000);

				editText!.RequestFocus();
			};

			EventHandler<DialogClickEventArgs> dlgClick = (s, e) =>
			{
				EditText editText = dlg.FindViewById<EditText>(1000)!;
				tcs.TrySetResult(editText.Text!);
			};

			dlg.SetButton("OK", dlgClick);
			// The second button's label comes from MercatorApi's language lookup.
			dlg.SetButton2(MercatorApi.Api.Iif_langue(MercatorApi.Api.ApiLangue, 1), (sender, e) => tcs.TrySetResult(null!));
			dlg.CancelEvent += (sender, e) => tcs.TrySetResult(null!);
			dlg.Show();
			return tcs.Task;
		}

		/// <summary>
		/// Message box whose Task completes when the user presses OK or cancels the dialog.
		/// </summary>
		public static Task Stop(string message)
		{
			TaskCompletionSource tcs = new TaskCompletionSource();
			AlertDialog dlg = new AlertDialog.Builder(Platform.CurrentActivity).Create();
			dlg.SetTitle("");
			dlg.SetMessage(message);
			dlg.SetButton("OK", (s, e) => tcs.TrySetResult());
			dlg.CancelEvent += (s, e) => tcs.TrySetResult();

			dlg.Show();

			return tcs.Task;
		}

		public static void HideKeyboard()
		{
			InputMethodManager? imm = Platform.AppContext.GetSystemService(Context.InputMethodService) as InputMethodManager;
			if (imm != null)
			{
				// The token is null when no view has focus.
				IBinder? windowToken = Platform.CurrentActivity.CurrentFocus?.WindowToken;
				imm.HideSoftInputFromWindow(windowToken, HideSoftInputFlags.None);

				// Clearing focus keeps the focused input from staying active after the keyboard is
				// hidden.
				Platform.CurrentActivity.Window.DecorView.ClearFocus();
			}
		}

        public static void CloseApp()
        {
			Microsoft.Maui.Controls.Application.Current.Quit();
        }

        /// <summary>
        /// Scales the image so its longer side matches the target, keeping the aspect ratio. For
        /// example, 4000x3000 with width 800 gives a ratio of 5 and a height of 600, while a
        /// portrait 3000x4000 with height 800 gives a width of 600. The result is drawn over an
        /// optional background colour and returned as JPEG bytes.
        /// </summary>
        public static byte[] ResizeImage(byte[] imageData, float width, float height, System.Drawing.Color backColor)
        {
			BitmapFactory.Options options = new BitmapFactory.Options();

			using Bitmap bitmap = BitmapFactory.DecodeByteArray(imageData, 0, imageData.Length, options);

			float newHeight, newWidth;
			int originalHeight = bitmap.Height;
			int originalWidth = bitmap.Width;

			if (originalHeight > originalWidth)
			{
				newHeight = height;
				float ratio = originalHeight / height;
				newWidth = originalWidth / ratio;
			}
			else
			{
				newWidth = width;
				float ratio = (float)originalWidth / width;
				newHeight = originalHeight / ratio;
			}

			using Bitmap newBitmap = Bitmap.CreateBitmap(Convert.ToInt32(Math.Round(newWidth)), Convert.ToInt32(Math.Round(newHeight)), Bitmap.Config.Argb8888!);
			using Canvas canvas = new Canvas(newBitmap);

			// With Color.Empty no fill is drawn, so the canvas keeps its initial pixels.
			if (backColor != System.Drawing.Color.Empty)
				canvas.DrawColor(new global::Android.Graphics.Color(backColor.ToArgb()));

			using Bitmap resizedBitmap = Bitmap.CreateScaledBitmap(bitmap, (int)newWidth, (int)newHeight, true);
			// CreateScaledBitmap can return the source bitmap itself when the size is unchanged.
			// The source is recycled only when it differs, so the bitmap about to be drawn is
			// never recycled.
			if (resizedBitmap != bitmap)
			{
				bitmap.Recycle();
			}
			
			canvas.DrawBitmap(resizedBitmap, 0f, 0f, null);
			resizedBitmap.Recycle();

			using MemoryStream ms = new MemoryStream();
			newBitmap.Compress(Bitmap.CompressFormat.Jpeg!, 100, ms);
			newBitmap.Recycle();

			return ms.ToArray();
		}

        /// <summary>
        /// Like the overload above but with no background fill, and it can first rotate the image
        /// by its EXIF orientation. Mirrored orientations are rotated only, not flipped.
        /// </summary>
        public static byte[] ResizeImage(byte[] imageData, float width, float height, bool fixRotation = false, ExifOrientationEnum exifOrientation = ExifOrientationEnum.Orientation_unknown)
        {
			BitmapFactory.Options options = new BitmapFactory.Options();

			Bitmap bitmap = BitmapFactory.DecodeByteArray(imageData, 0, imageData.Length, options);

			if (fixRotation)
			{
				int rotateDegree = 0;

				switch (exifOrientation)
				{
					case ExifOrientationEnum.Orientation_180_degrees:
					case ExifOrientationEnum.Orientation_180_degrees_mirrored:
						rotateDegree = 180;
						break;
					case ExifOrientationEnum.Orientation_90_degrees:
					case ExifOrientationEnum.Orientation_90_degrees_mirrored:
						rotateDegree = 90;
						break;
					case ExifOrientationEnum.Orientation_270_degrees:
					case ExifOrientationEnum.Orientation_270_degrees_mirrored:
						// A 270-degree orientation is corrected by rotating minus 90 degrees.
						rotateDegree = -90;
						break;
				}

				if (rotateDegree != 0)
				{
					using Matrix matrix = new Matrix();
					matrix.PostRotate(rotateDegree);
					// For 90 or 270 degrees the width and height swap, so the fit below uses the
					// dimensions after rotation.
					Bitmap rotatedBitmap = Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, true);
					if(rotatedBitmap != bitmap) 
						bitmap.Recycle();

					bitmap = rotatedBitmap;
				}
			}

			float newHeight, newWidth;
			int originalHeight = bitmap.Height;
			int originalWidth = bitmap.Width;

			if (originalHeight > originalWidth)
			{
				newHeight = height;
				float ratio = originalHeight / height;
				newWidth = originalWidth / ratio;
			}
			else
			{
				newWidth = width;
				float ratio = (float)originalWidth / width;
				newHeight = originalHeight / ratio;
			}

			using Bitmap resizedBitmap = Bitmap.CreateScaledBitmap(bitmap, (int)newWidth, (int)newHeight, true);
			if (resizedBitmap != bitmap)
				bitmap.Recycle();

			using MemoryStream ms = new MemoryStream();
			resizedBitmap.Compress(Bitmap.CompressFormat.Jpeg!, 100, ms);
			resizedBitmap.Recycle();

			return ms.ToArray();
		}

		/// <summary>
		/// Draws the foreground at the given location over the background, optionally writes text,
		/// and returns PNG bytes.
		/// </summary>
		public static byte[] MergeImages(byte[] backGroundImage, byte[] foreGroundImage, System.Drawing.Point foreGroundImageLocation, MercatorApi.Api.DrawTextOnImage? drawTextOnImage = null)
		{
			using Bitmap backgroundBitmap = BitmapFactory.DecodeByteArray(backGroundImage, 0, backGroundImage.Length, new BitmapFactory.Options { InMutable = true })!;
			using Canvas canvas = new Canvas(backgroundBitmap);

			// The background is decoded as mutable because a Canvas can only draw onto a mutable
			// bitmap.
			using var foregroundBitmap = BitmapFactory.DecodeByteArray(foreGroundImage, 0, foreGroundImage.Length, new BitmapFactory.Options())!;
			canvas.DrawBitmap(foregroundBitmap, foreGroundImageLocation.X, foreGroundImageLocation.Y, null);

			if (drawTextOnImage != null)
			{
				using Paint.Align color = drawTextOnImage.PlatformAlignment;

				using Paint paint = new Paint
				{
					AntiAlias = true,
					TextAlign = color,
					TextSize = drawTextOnImage.FontSize
				};

				int x;

				// The x anchor goes with the paint's TextAlign: the left edge for Near, the right
				// edge for Far, and otherwise the centre. For example, X=10 with Width=100 gives
				// 60.
				if (drawTextOnImage.Alignment == MercatorApi.Api.DrawTextOnImage.AlignmentEnum.Near)
					x = Convert.ToInt32(Math.Round(drawTextOnImage.Rectangle.X));
				else if (drawTextOnImage.Alignment == MercatorApi.Api.DrawTextOnImage.AlignmentEnum.Far)
					x = Convert.ToInt32(Math.Round(drawTextOnImage.Rectangle.X + drawTextOnImage.Rectangle.Width));
				else
					x = Convert.ToInt32(Math.Round(drawTextOnImage.Rectangle.X + (drawTextOnImage.Rectangle.Width / 2.0f)));

				// DrawText treats y as the text baseline, so Rectangle.Y marks the baseline rather
				// than the top of the text.
				int y = Convert.ToInt32(Math.Round(drawTextOnImage.Rectangle.Y));
				canvas.DrawText(drawTextOnImage.Text, x, y, paint);
			}

			using MemoryStream ms = new MemoryStream();

			backgroundBitmap.Compress(Bitmap.CompressFormat.Png, 100, ms);
			backgroundBitmap.Recycle();
			foregroundBitmap.Recycle();

			return ms.ToArray();
		}

		/// <summary>
		/// Reads the EXIF orientation tag and returns it as the enum when it parses to a value from
		/// 0 to 8. A missing or out-of-range tag, or any exception while reading, gives
		/// Orientation_unknown.
		/// </summary>
		public static ExifOrientationEnum ExifOrientation(Stream stream)
		{
			try
			{
				using ExifInterface exif = new ExifInterface(stream);

				string? orientation = exif.GetAttribute(ExifInterface.TagOrientation);

				if (int.TryParse(orientation, out int iOrientation) && iOrientation >= 0 && iOrientation <= 8)
					return (ExifOrientationEnum)iOrientation;

				return ExifOrientationEnum.Orientation_unknown;
			}
			catch
			{
				return ExifOrientationEnum.Orientation_unknown;
			}


		}

		/// <summary>
		/// Playback errors are swallowed, so a sound that cannot be played simply does nothing.
		/// </summary>
		public static void PlaySound(Stream audioStream)
		{
			try
			{
				PlaySoundInternal(audioStream);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Adapts a .NET Stream to Android's MediaDataSource, which MediaPlayer reads through
		/// random-access ReadAt calls.
		/// </summary>
		class MediaDataSourceWrapper : MediaDataSource
		{
			private Stream ms_outer_stream;

			public MediaDataSourceWrapper(Stream stream) =>
				ms_outer_stream = stream;

			public override long Size => ms_outer_stream.Length;

			public override int ReadAt(long position, byte[]? buffer, int offset, int count)
			{
				ArgumentNullException.ThrowIfNull(buffer, nameof(buffer));

				if (ms_outer_stream.CanSeek)
					ms_outer_stream.Seek(position, SeekOrigin.Begin);

				int read = ms_outer_stream.Read(buffer, offset, count);
				// MediaDataSource signals end of data with -1, so a read that returns nothing for
				// a non-zero count is reported as -1.
				return read > 0 || count == 0 ? read : -1;
			}
			public override void Close()
			{
				ms_outer_stream.Dispose();
				// Swapping in Stream.Null after disposal lets any later Size or ReadAt call see an
				// empty stream instead of a disposed one.
				ms_outer_stream = Stream.Null;
			}

			protected override void Dispose(bool disposing)
			{
				base.Dispose(disposing);

				ms_outer_stream.Dispose();
				ms_outer_stream = Stream.Null;
			}
		}

		/// <summary>
		/// From Android 23 the sound plays from memory through the wrapper; earlier versions write
		/// it to a temporary .mp3 file. Prepare runs synchronously. If it fails, the player and the
		/// source or file are released and the exception is rethrown to PlaySound. On success the
		/// Completion handler does the same cleanup after playback ends.
		/// </summary>
		private static void PlaySoundInternal(Stream s)
		{
			MediaPlayer? player = new MediaPlayer();


			if (OperatingSystem.IsAndroidVersionAtLeast(23))
			{
				byte[] data;
				using (MemoryStream buffer = new MemoryStream())
				{
					// The whole stream is copied into a seekable MemoryStream so ReadAt can jump
					// to any position.
					s.CopyTo(buffer);
					data = buffer.ToArray();
				}

				var source = new MediaDataSourceWrapper(new MemoryStream(data));
				try
				{
					player.SetDataSource(source);
					player.Prepare();
				}
				catch
				{
					player.Release();
					player.Dispose();
					source.Close();
					throw;
				}
				player.Completion += (s, e) =>
				{
					player.Release();
					player.Dispose();
					source.Close();
				};
				player.Start();
			}
			else
			{
				string tmpFilename = MercatorApi.Api.TmpFilename(".mp3");
				using (FileStream fileStream = File.Create(tmpFilename))
				{
					s.CopyTo(fileStream);
				}
				try
				{
					player.SetDataSource(tmpFilename);
					player.Prepare();
				}
				catch
				{
					player.Release();
					player.Dispose();
					File.Delete(tmpFilename);
					throw;
				}
				player.Completion += (s, e) =>
				{
					player.Release();
					player.Dispose();
					File.Delete(tmpFilename);
				};
				player.Start();
			}
		}
	}
}
