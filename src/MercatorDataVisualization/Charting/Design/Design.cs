/*
 * Turns chart objects into the readable labels a property grid shows for an annotation's anchor
 * point and its axes. Each converter handles only conversion to string. A null value becomes
 * "NotSet", and a recognised object linked to a series or chart area becomes a label made from
 * names. Every other case goes to the base TypeConverter.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.Windows.Forms;
using System.Windows.Forms.Design;


namespace MercatorDataVisualization.Charting.Design
  {
  /// <summary>
  /// Class AnchorPointValueConverter.
  /// Implements the <see cref="System.ComponentModel.TypeConverter" />
  /// </summary>
  /// <seealso cref="System.ComponentModel.TypeConverter" />
  public class AnchorPointValueConverter : TypeConverter
    {
    #region ConvertTo

    /// <summary>
    /// Converts the given value object to the specified type using the context.
    /// </summary>
    /// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
    /// <param name="culture">A <see cref="CultureInfo" />. If null is passed, the current culture is assumed.</param>
    /// <param name="value">The <see cref="Object" /> to convert.</param>
    /// <param name="destinationType">The <see cref="Type" /> to convert the <paramref name="value" /> parameter to.</param>
    /// <returns>An <see cref="Object" /> that represents the converted value.</returns>
    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
      {
      // Only string output is handled here; any other destination type falls to the base class at
      // the end.
      if (destinationType == typeof(string))
        {
        if (value == null)
          return "NotSet";
        if (value is DataPoint)
          {
          DataPoint d = (DataPoint)value;
          // A point with no owning series falls through to the base conversion.
          if (d.series != null)
            {
            // IndexOf gives a zero-based position, so one is added. For example, the third point
            // of a series named "Series1" shows as "Series1 - " followed by
            // SR.DescriptionTypePoint and "3".
            int i = d.series.Points.IndexOf(d) + 1;
            return (d.series.Name + " - " + SR.DescriptionTypePoint + i.ToString(CultureInfo.InvariantCulture));
            }
          }
        }
      // Also reached for non-DataPoint values and non-string destinations, so the base class
      // decides their result.
      return base.ConvertTo(context, culture, value, destinationType);
      }

    #endregion
    } // End class
  } // End namespace






namespace MercatorDataVisualization.Charting.Design
  {
  /// <summary>
  /// Class AnnotationAxisValueConverter.
  /// Implements the <see cref="System.ComponentModel.TypeConverter" />
  /// </summary>
  /// <seealso cref="System.ComponentModel.TypeConverter" />
  public class AnnotationAxisValueConverter : TypeConverter
    {
    #region ConvertTo

    /// <summary>
    /// Converts the given value object to the specified type using the context.
    /// </summary>
    /// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
    /// <param name="culture">A <see cref="CultureInfo" />. If null is passed, the current culture is assumed.</param>
    /// <param name="value">The <see cref="Object" /> to convert.</param>
    /// <param name="destinationType">The <see cref="Type" /> to convert the <paramref name="value" /> parameter to.</param>
    /// <returns>An <see cref="Object" /> that represents the converted value.</returns>
    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
      {
      // Same shape as the anchor point converter, but for Axis values.
      if (destinationType == typeof(string))
        {
        if (value == null)
          return "NotSet";
        if (value is Axis axis )
          {
          // The label joins the owning chart area's name and the axis name, for example
          // "ChartArea1 - X axis". An axis without a chart area falls through to the base
          // conversion.
          if(axis.ChartArea != null)
            return (axis.ChartArea.Name + " - " + axis.Name);
          }
        }
      return base.ConvertTo(context, culture, value, destinationType);
      }

    #endregion 
    } // End class
  } // End namespace
