/*
 * WPF binding converter that shows a double as a whole number and parses edited text back into a
 * double.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Dashboard
{
    [ValueConversion(typeof(double), typeof(String))]
    class DoubleValueConverter : IValueConverter
    {
       public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            double d = (double)value;

            // The "0" format rounds to the nearest integer, e.g. 12.6 becomes "13".
            return d.ToString("0");
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            string str = value as string;
            double d;

            if (double.TryParse(str, out d))
            {
                return d;
            }
            // UnsetValue tells the binding that the text could not be converted.
            return DependencyProperty.UnsetValue;
        }
    }
}
