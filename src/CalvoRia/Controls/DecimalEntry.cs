/*
 * Entry for decimal input that keeps a bindable decimal Value and its text in step. Setting Value
 * formats the number into Text through Api.Transform. Each Text change is rewritten by
 * ChangeDecimalText so that only digits, a leading minus and the culture's decimal separator
 * remain, trimmed to Decimals places. Losing focus parses Text back into Value, and gaining focus
 * selects all text unless ApplyMinus has just run.
 */
using MercatorApi;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace CalvoRia.Controls;

public class DecimalEntry : Entry
{
    public static readonly BindableProperty ValueProperty;

    /// <summary>
    /// Last number committed from either side; the unfocus handler compares the parsed text against
    /// it.
    /// </summary>
    private decimal _OldValue;

    private int _Decimals;

    /// <summary>
    /// Set by ApplyMinus and cleared by the next Focused event, which then skips its select-all.
    /// </summary>
    private bool _LastMinus;

    public decimal Value
    {
        get
        {
            return (decimal)GetValue(ValueProperty);
        }
        set
        {
            SetValue(ValueProperty, value);
            _OldValue = value;
        }
    }

    /// <summary>
    /// Text is written only when the formatted form differs, so a text already in that form starts
    /// no further ChangeDecimalText pass.
    /// </summary>
    private static void OnValuePropertyChanged(BindableObject bindable, object? oldValue, object? newValue)
    {
        DecimalEntry entry = (DecimalEntry)bindable;
        entry._OldValue = (decimal)newValue;
        string text = Api.Transform((decimal)newValue, entry.Decimals);
        if (text != entry.Text)
        {
            entry.Text = text;
        }
    }

    public int Decimals
    {
        get
        {
            return _Decimals;
        }
        set
        {
            if (value != _Decimals)
            {
                _Decimals = value;
                SetKeyboard(this, value);
            }
        }
    }

    public DecimalEntry()
    {
        _Decimals = 2;
        _LastMinus = false;
        this.BackgroundColor = Colors.White;
        this.TextColor = Colors.Black;
        SetKeyboard(this, Decimals);
        this.Unfocused += new EventHandler<FocusEventArgs>(DecimalEntry_Unfocused);
        this.Focused += new EventHandler<FocusEventArgs>(OnFocused);
    }

    private void DecimalEntry_Unfocused(object sender, FocusEventArgs e)
    {
        decimal num = Api.ValSafeDecimal(this.Text);
        // Commits when the parsed number differs from the last committed one, or when Text already
        // has the formatted form of that number.
        if (num != _OldValue || this.Text == Api.Transform(num, Decimals))
        {
            Value = num;
        }
    }

    protected override void OnPropertyChanged(string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        if (propertyName == "Text")
        {
            ChangeDecimalText(this, Decimals);
        }
    }

    public static void ChangeDecimalText(Entry entry, int decimals)
    {
        string currencyDecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
        string PostTextChange;
        if (!entry.Text.StartsWith("-"))
        {
            // Every character other than a digit or underscore becomes the separator, so with a
            // comma separator "12.5" turns into "12,5"; the other branch keeps a leading minus out
            // of the replacement.
            PostTextChange = Regex.Replace(entry.Text, "[^0-9_]", currencyDecimalSeparator);
        }
        else
        {
            PostTextChange = "-" + Regex.Replace(entry.Text.Substring(1), "[^0-9_]", currencyDecimalSeparator);
        }
        if (PostTextChange != entry.Text)
        {
            // This assignment re-enters OnPropertyChanged, which runs the checks below on the
            // rewritten text.
            entry.Text = PostTextChange;
        }
        else if (entry.Text != "-")
        {
            // A trailing separator is tolerated only when decimals are allowed; with zero decimals
            // "12," fails the comparison below and loses its separator.
            bool LastDecimalChar = PostTextChange.EndsWith(currencyDecimalSeparator) && decimals > 0;
            decimal valSafeDecimal = Api.ValSafeDecimal(PostTextChange);
            valSafeDecimal = Math.Round(valSafeDecimal, decimals);
            if (PostTextChange != "" && entry.Text != valSafeDecimal.ToString().Replace(".", currencyDecimalSeparator) + (LastDecimalChar ? currencyDecimalSeparator : ""))
            {
                // With a comma separator and two decimals, "1,234" that parses to 1.234 rounds to
                // 1.23, mismatches, and is cut to "1,23", which matches on the next pass.
                entry.Text = PostTextChange.Substring(0, PostTextChange.Length - 1);
            }
        }
    }

    public static void SetKeyboard(Entry entry, int decimals)
    {
        if (DeviceInfo.Platform == DevicePlatform.iOS || decimals == 0)
        {
            entry.Keyboard = Keyboard.Numeric;
        }
        else
        {
            entry.Keyboard = Keyboard.Telephone;
        }
    }

    public void ApplyMinus()
    {
        if (!(this.Text ?? "").StartsWith("-"))
        {
            this.Text = "-" + this.Text;
            _LastMinus = true;
            this.Dispatcher.Dispatch(delegate
            {
                this.CursorPosition = 1;
                if (this.Text.Length > 1)
                {
                    base.SelectionLength = this.Text.Length - 1;
                }
            });
        }
        else
        {
            this.Focus();
        }
    }

    private void OnFocused(object s, FocusEventArgs a)
    {
        if (_LastMinus)
        {
            _LastMinus = false;
        }
        else
        {
            this.Dispatcher.Dispatch(delegate
            {
                this.CursorPosition = 0;
                base.SelectionLength = this.Text?.Length ?? 0;
            });
        }
    }

    static DecimalEntry()
    {
        ValueProperty = BindableProperty.Create("Value", typeof(decimal), typeof(DecimalEntry), decimal.Zero, BindingMode.OneWay, null, OnValuePropertyChanged);
    }
}
