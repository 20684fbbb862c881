/*
 * A value converter that passes the source value through untouched, so a binding can be routed
 * through a converter without altering the data; converting back to the source is refused.
 */
using System;
using System.Windows.Controls;
using Microsoft.Research.DynamicDataDisplay;
using System.Windows.Data;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay
{
  /// <summary>
  /// Binding test
  /// </summary>
  public sealed class BindingTestConverter : IValueConverter
  {
    #region IValueConverter Members

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      return value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // Two-way bindings that use this converter fail when they write back.
      throw new NotSupportedException();
    }

    #endregion
  }
}
