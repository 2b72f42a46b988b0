/*
 * Holds one DateTime that stays in step with a date picker and a time picker placed side by side
 * in a two-column grid. A new DateTimeValue is split, with its date part going to the date picker
 * and its time of day going to the time picker. A guard flag is raised during that split so the
 * pickers' own change handlers do not write back. When the user picks a date or a time, the
 * handlers add the time to the date and store the result with SetValue, which skips the property
 * setter. A background colour set on the grid is passed down to both pickers.
 */
using System.Globalization;

namespace CalvoRia.Controls;

public class DateTimePicker : Grid
    {
        readonly DatePicker _datePicker;
        readonly TimePicker _timePicker;

        /// <summary>
        /// Captured at the end of the constructor, and written back to the grid whenever a new
        /// BackgroundColor has been passed to the pickers.
        /// </summary>
        Color defaultBackgroundColor;

        public DatePicker DatePicker => _datePicker;
        public TimePicker TimePicker => _timePicker;

		/// <summary>
		/// Write-only, and it sets the same colour on both pickers.
		/// </summary>
		public Color TextColor
		{
			set
			{
				_datePicker.TextColor = _timePicker.TextColor = value;
			}
		}

		#region Setters
		/// <summary>
		/// A name ending in 1 sets the date picker, and a name ending in 2 sets the time picker.
		/// </summary>
		public double WidthRequest1 { set => _datePicker.WidthRequest = value; }
        public double WidthRequest2 { set => _timePicker.WidthRequest = value; }
        public double HeightRequest1 { set => _datePicker.HeightRequest = value; }
        public double HeightRequest2 { set => _timePicker.HeightRequest = value; }
        public double MinimumWidthRequest1 { set => _datePicker.MinimumWidthRequest = value; }
        public double MinimumWidthRequest2 { set => _timePicker.MinimumWidthRequest = value; }
        public double MinimumHeightRequest1 { set => _datePicker.MinimumHeightRequest = value; }
        public double MinimumHeightRequest2 { set => _timePicker.MinimumHeightRequest = value; }
        public LayoutOptions HorizontalOptions1 { set => _datePicker.HorizontalOptions = value; }
        public LayoutOptions HorizontalOptions2 { set => _timePicker.HorizontalOptions = value; }
        public LayoutOptions VerticalOptions1 { set => _datePicker.VerticalOptions = value; }
        public LayoutOptions VerticalOptions2 { set => _timePicker.VerticalOptions = value; }
        public Thickness Margin1 { set => _datePicker.Margin = value; }
        public Thickness Margin2 { set => _timePicker.Margin = value; }
        public DateTime MinimumDate { set => _datePicker.MinimumDate = value; }
        public DateTime MaximumDate { set => _datePicker.MaximumDate = value; }
        #endregion Setters

        public event EventHandler DateTimeValueChanged;
        /// <summary>
        /// Two-way by default. The DateTime.Today default is read once, when the static field is
        /// initialized.
        /// </summary>
        public static readonly BindableProperty DateTimeValueProperty = BindableProperty.Create(
            propertyName: "DateTimeValue",
            returnType: typeof(DateTime),
            declaringType: typeof(DateTimePicker),
            defaultValue: DateTime.Today,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: OnDateTimeValueChanged);

        public DateTime DateTimeValue
        {
            get => (DateTime)GetValue(DateTimeValueProperty);
            // OnDateTimeValueChanged has already split the value when SetValue returns.
            // DateTimeValueChanged is raised here, but not when a binding sets the value, because
            // bindings call SetValue directly.
            set
            {
                SetValue(DateTimeValueProperty, value);
                _datePicker.Date = value.Date;
                _timePicker.Time = value.TimeOfDay;
                DateTimeValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

		/// <summary>
		/// setingDateTimeValue mutes both picker handlers while OnDateTimeValueChanged writes to
		/// the pickers. visibilityChange tracks the grid's own background reset.
		/// </summary>
		bool setingDateTimeValue, visibilityChange;

		public DateTimePicker()
        {
            visibilityChange = false;

            HorizontalOptions = LayoutOptions.Start;
            VerticalOptions = LayoutOptions.Start;
            ColumnSpacing = 6.0d;
            ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition { Width = GridLength.Auto }, new ColumnDefinition { Width = GridLength.Auto } };

            _datePicker = new DatePicker
            {
                BackgroundColor = Colors.White,
                TextColor = Colors.Black,
                WidthRequest = 120,
            };
			_datePicker.DateSelected += OnDatePickerPropertyChanged;

			// Uses the culture's short time pattern, so the time reads the way the device would
			// show it.
			_timePicker = new TimePicker
            {
                Format = CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern,
                BackgroundColor = Colors.White,
                TextColor = Colors.Black,
            };
			// This handler receives every property change and acts only on Time.
			_timePicker.PropertyChanged += OnTimePickerPropertyChanged;

            this.Add(_datePicker, 0, 0);
            this.Add(_timePicker, 1, 0);

            defaultBackgroundColor = base.BackgroundColor;
        }

		void OnTimePickerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!setingDateTimeValue && e.PropertyName == nameof(TimePicker.Time))
            {
                // Adds the time to the date; for example, a date at midnight plus 14:30 gives that
                // date at 14:30. This needs both pickers to hold a value.
                SetValue(DateTimeValueProperty, _datePicker.Date.Value.Add(_timePicker.Time.Value));
                DateTimeValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

		/// <summary>
		/// DateSelected fires only when the date changes, so nothing here has to filter by property
		/// name.
		/// </summary>
		void OnDatePickerPropertyChanged(object sender, DateChangedEventArgs e)
        {
            if (!setingDateTimeValue)
            {
                SetValue(DateTimeValueProperty, _datePicker.Date.Value.Add(_timePicker.Time.Value));
                DateTimeValueChanged?.Invoke(this, EventArgs.Empty);
            }
		}

		protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
		{
            base.OnPropertyChanged(propertyName);

			if (propertyName == nameof(BackgroundColor))
			{
				if (!visibilityChange)
				{
                    _datePicker.BackgroundColor = BackgroundColor;
                    _timePicker.BackgroundColor = BackgroundColor;
					// Setting the grid's colour back to the captured value can re-enter this
					// method.
					BackgroundColor = defaultBackgroundColor;
                    visibilityChange = true;
				}
                else
                {
                    visibilityChange = false;
                }
			}
		}

		/// <summary>
		/// A null value makes the inner picker show its placeholder format, and a date sets its
		/// Date.
		/// </summary>
		public void SetDatePickerNullableDate(DateTime? dateTime) => _datePicker.NullableDate = dateTime;
		/// <summary>
		/// Runs on every change, bindings included. The flag stops the handlers from recombining
		/// between the two writes, which would otherwise store the new date with the old time.
		/// </summary>
		static void OnDateTimeValueChanged(BindableObject bindable, object oldValue, object newValue)
        {
            DateTime value = (DateTime)newValue;
            DateTimePicker picker = (DateTimePicker)bindable;

            picker.setingDateTimeValue = true;
            picker._datePicker.Date = value.Date;
            picker._timePicker.Time = value.TimeOfDay;
            picker.setingDateTimeValue = false;
        }
    }
