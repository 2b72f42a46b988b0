/*
 * Image picker control laid out as a grid with an edit button in an auto-sized top row and the
 * image filling the row below. The button gets an image from the photo library, the camera or a
 * signature pad, resizes it to fit within MaxWidth by MaxHeight, stores it in the two-way Bytes
 * property and raises BytesChanged. Each new Bytes content is written to a freshly named file,
 * recorded in Dialogs.OnesaveFiles, and shown from that file.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using CalvoRia.Enums;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using MercatorApi;
using ValreZo;
using Path = System.IO.Path;

namespace CalvoRia.Controls;

public class EditableImage : Grid
{
	public static readonly BindableProperty BytesProperty;

	private Aspect _Aspect;

	private Image _Image;

	private Button _ButtonEdit;

	public int MaxWidth { get; set; }

	public int MaxHeight { get; set; }

	public Aspect Aspect
	{
		get
		{
			return _Aspect;
		}
		set
		{
			_Aspect = value;
			// Called with no argument, so the caller name "Aspect" is passed and the override
			// below copies the value onto the inner image.
			OnPropertyChanged();
		}
	}

	public byte[] Bytes
	{
		get
		{
			return (byte[])GetValue(BytesProperty);
		}
		set
		{
			SetValue(BytesProperty, value);
		}
	}

	public event EventHandler? BytesChanged;

	public PhotoActionEnum PhotoAction { get; set; }

	public string ButtonText
	{
		set
		{
			_ButtonEdit.Text = value;
		}
	}

	public Image Image => _Image;

	public Button ButtonEdit => _ButtonEdit;

	/// <summary>
	/// True only after the last image came from the signature pad; either photo path resets it to
	/// false.
	/// </summary>
	public bool IsImageSignature { get; private set; }

	public EditableImage()
	{
		MaxWidth = 640;
		MaxHeight = 480;
		PhotoAction = PhotoActionEnum.Ask;
		((Grid)this).RowSpacing = 6.0;

		RowDefinitionCollection collection = new RowDefinitionCollection();
		collection.Add(new RowDefinition
		{
			Height = GridLength.Auto
		});
		collection.Add(new RowDefinition
		{
			Height = GridLength.Star
		});
		base.RowDefinitions = collection;
		_ButtonEdit = new Button
		{
			Text = Api.Iif_langue(Api.ApiLangue, "Foto Wählen", "Select Photo", "Foto Kiezen", "Choisir Photo"),
			WidthRequest = 150.0,
			FontSize = 9.0,
			HorizontalOptions = LayoutOptions.Center
		};
		((Grid)this).Add(_ButtonEdit, 0, 0);
		_ButtonEdit.Clicked += new EventHandler(ButtonEdit_Clicked);
		_Image = new Image();
		((Grid)this).Add(_Image, 0, 1);
	}

	private async void ButtonEdit_Clicked(object sender, EventArgs e)
	{
		// The button stays disabled until the chosen path finishes, so a second tap cannot open
		// another picker meanwhile.
		_ButtonEdit.IsEnabled = false;
		string choose = Api.Iif_langue(Api.ApiLangue, "Wähle Vorhandene", "Choose Existing", "Bestaande Kiezen", "Choisir Existante");
		string take = Api.Iif_langue(Api.ApiLangue, "Foto Machen", "Take Photo", "Photo Nemen", "Prendre Photo");
		string signature = "Touch Pad";
		string result;
		// A fixed PhotoAction skips the action sheet; any value other than these three shows it.
		if (PhotoAction == PhotoActionEnum.ChooseExisting)
		{
			result = choose;
		}
		else if (PhotoAction == PhotoActionEnum.TakePhoto)
		{
			result = take;
		}
		else if (PhotoAction == PhotoActionEnum.TouchPad)
		{
			result = signature;
		}
		else
		{
			string title = Api.Iif_langue(Api.ApiLangue, "Foto", "Photo", "Foto", "Photo");
			result = await this.FindParentPage().DisplayActionSheet(title, Api.Iif_langue(Api.ApiLangue, IifLangueEnum.Cancel), null, choose, take, signature);
		}
		// The choice is matched by its displayed label; a sheet result equal to none of the three
		// labels changes nothing.
		if (result == choose)
		{
			try
			{
				FileResult photo = await MediaPicker.PickPhotoAsync(null);
				if (photo != null)
				{
					using (Stream stream = await photo.OpenReadAsync())
					{
						using (MemoryStream memoryStream = new MemoryStream())
						{
							stream.CopyTo(memoryStream);
							Bytes = ZalvoVex.PlatformMaui.Api.ResizeImage(memoryStream.ToArray(), (float)MaxWidth, (float)MaxHeight);
							// BytesChanged is raised only by these button paths, not when Bytes is
							// set through a binding.
							BytesChanged?.Invoke(this, EventArgs.Empty);
						}
					}
					IsImageSignature = false;
				}
			}
			catch (Exception ex)
			{
				Dialogs.Stop(this.FindParentPage(), ex.Message);
			}
		}
		else if (result == take)
		{
			try
			{
				FileResult photo = await MediaPicker.CapturePhotoAsync(null);
				if (photo != null)
				{
					using (Stream stream = await photo.OpenReadAsync())
					{
						using (MemoryStream memoryStream = new MemoryStream())
						{
							stream.CopyTo(memoryStream);
							byte[] bytes = memoryStream.ToArray();
							// The source stream is rewound after copying so the EXIF orientation
							// is read from its start and passed to the resize together with the
							// copied bytes.
							stream.Seek(0L, SeekOrigin.Begin);
							ZalvoVex.PlatformMaui.ExifOrientationEnum exifOrientation = ZalvoVex.PlatformMaui.Api.ExifOrientation(stream);
							Bytes = ZalvoVex.PlatformMaui.Api.ResizeImage(bytes, (float)MaxWidth, (float)MaxHeight, true, exifOrientation);
							BytesChanged?.Invoke(this, EventArgs.Empty);
						}
					}
					IsImageSignature = false;
				}
			}
			catch (Exception ex)
			{
				Dialogs.Stop(this.FindParentPage(), ex.Message);
			}
		}
		else if (result == signature)
		{
			byte[]? signaturePad = await Dialogs.ShowSignPad(this.FindParentPage(), _ButtonEdit, null);
			if (signaturePad != null)
			{
				try
				{
					Bytes = ZalvoVex.PlatformMaui.Api.ResizeImage(signaturePad, (float)MaxWidth, (float)MaxHeight);
					BytesChanged?.Invoke(this, EventArgs.Empty);
					IsImageSignature = true;
				}
				catch (Exception ex)
				{
					Dialogs.Stop(this.FindParentPage(), ex.Message);
				}
			}
		}
		_ButtonEdit.IsEnabled = true;
	}

	protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
	{
		base.OnPropertyChanged(propertyName);
		if (propertyName == "Aspect")
		{
			_Image.Aspect = Aspect;
		}
	}

	private static void OnBytesPropertyChanged(BindableObject bindable, object? oldValue, object? newValue)
	{
		byte[] valueOutOfOnTrigger = (byte[])newValue;
		EditableImage editableImage = (EditableImage)(object)bindable;
		// A null clears the image. Otherwise the content is compared, because arrays compare by
		// reference and a new array with identical bytes still reaches this callback; such an
		// array writes no new file.
		if (valueOutOfOnTrigger == null)
		{
			editableImage._Image.Source = null;
		}
		else if (oldValue == null || !((byte[])oldValue).ContentEquals(valueOutOfOnTrigger))
		{
			// Each distinct content goes to a new GUID-named file whose path is kept in
			// Dialogs.OnesaveFiles before the image is pointed at it.
			string filename = Path.Combine(ZalvoVex.PlatformMaui.Api.DefaultDirectory, Guid.NewGuid().ToString());
			File.WriteAllBytes(filename, valueOutOfOnTrigger);
			Dialogs.OnesaveFiles.Add(filename);
			editableImage._Image.Source = ImageSource.FromFile(filename);
		}
	}

	static EditableImage()
	{
		// Two-way binding lets images picked through the button flow back to the bound source; the
		// value starts as null.
		BytesProperty = BindableProperty.Create("Bytes", typeof(byte[]), typeof(EditableImage), null, BindingMode.TwoWay, null, OnBytesPropertyChanged);
	}
}
