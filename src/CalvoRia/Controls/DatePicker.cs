using Microsoft.Maui.Platform;

namespace CalvoRia.Controls;

public class DatePicker : Microsoft.Maui.Controls.DatePicker
	{
		private event EventHandler _dateTimePickerClicked;
		private Microsoft.Maui.Handlers.DatePickerHandler _handler;
		private bool _hasClicked = false;
		private string _defaultFormat;

		/// <summary>
		/// Overrides so we can manually show the date picker.
		/// </summary>
		protected override void OnHandlerChanging(Microsoft.Maui.Controls.HandlerChangingEventArgs args)
		{
            base.OnHandlerChanging(args);
			if (args.NewHandler is Microsoft.Maui.Handlers.DatePickerHandler)
				_handler = (Microsoft.Maui.Handlers.DatePickerHandler)args.NewHandler;
		}

		/// <summary>
		/// Overrides so we can manually show the date picker.
		/// </summary>
		protected override void OnHandlerChanged()
		{
            base.OnHandlerChanged();

#if ANDROID
			if (!_hasClicked && _handler?.PlatformView != null)
			{
				_hasClicked = true;
				_handler.PlatformView.Click += OnHandlerClicked;
			}
#endif
		}

		public static readonly BindableProperty NullableDateProperty = BindableProperty.Create(
            propertyName: "NullableDate",
            returnType: typeof(DateTime?),
            declaringType: typeof(DatePicker),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay
        );

        public event EventHandler NullableDateChanged;
        public DateTime? NullableDate
        {
            get => (DateTime?)GetValue(NullableDateProperty);
            set
            {
                SetValue(NullableDateProperty, value);
                SetDateMask();

                NullableDateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public DatePicker()
        {
            _defaultFormat = null;
            BackgroundColor = Colors.White;
            TextColor = Colors.Black;

            // Default clicked handler event to set the value to today
            _dateTimePickerClicked += (s, a) =>
            {
                if (!NullableDate.HasValue)
                {
                    NullableDate = DateTime.Today;
                }
            };
        }
        private void SetDateMask()
        {
            if (NullableDate.HasValue)
            {
                if (_defaultFormat is not null)
                    Format = _defaultFormat;

                Date = NullableDate.Value;
                return;
            }
            else
            {
                if (Format != "__/__/____")
                    _defaultFormat = Format;
                Format = "__/__/____";
            }
        }
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == "Date" && NullableDate != (Date?.Year > 1900 ? Date : null))
                NullableDate = Date?.Year > 1900 ? Date : null;
        }
        private void OnHandlerClicked(object s, EventArgs a)
        {
            if (_dateTimePickerClicked is not null)
                _dateTimePickerClicked(this, a);

#if ANDROID
            this._handler.PlatformView.ShowPicker?.Invoke();
#endif
        }
	}
