/*
 * Holds a default value for one named column. Value is backed by a bindable property so bindings
 * can track it, but ColumnName is a plain property.
 */
using Microsoft.Maui.Controls;

namespace CalvoRia.Classes;

public class ItemDefaultValue : BindableObject
{
  public string ColumnName { get; set; }

  public string Value
  {
    get => (string) GetValue(ValueProperty);
    set => SetValue(ValueProperty, value);
  }

  public static readonly BindableProperty ValueProperty = BindableProperty.Create("Value", typeof(string), typeof(ItemDefaultValue), null, BindingMode.OneWay);
}
