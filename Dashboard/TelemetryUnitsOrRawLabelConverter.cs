using System;
using System.Windows;
using System.Windows.Data;

namespace Dashboard
{
    /// <summary>
    /// Picks a label: "raw" when the bound flag is true, otherwise the units string. The binding
    /// must supply exactly a string then a bool, or Convert throws.
    /// </summary>
    internal class TelemetryUnitsOrRawLabelConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Length != 2 || !(values[0] is string) || !(values[1] is Boolean))
            {
                throw new NotImplementedException("Invalid number or types of parameters, expecting String and boolean");
            }

            if ((Boolean)values[1])
            {
                return "raw";
            }
            return values[0];
        }

        /// <summary>
        /// One-way only; any write-back throws.
        /// </summary>
        public Object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }


    /// <summary>
    /// Formats one reading for display. It expects a DataIndex, a Telemetry and the show-raw flag,
    /// in that order, and throws for any other count or types. A missing Telemetry (null before
    /// the first packet and after Clear Data) or a missing reading shows "-".
    /// </summary>
    internal class TelemetryIndexLookupConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Length != 3 || !(values[0] is Telemetry.DataIndex) || (values[1] != null && !(values[1] is Telemetry)) || !(values[2] is Boolean))
            {
                throw new NotImplementedException("Invalid number or types of parameters, expecting Telemetry.DataIndex and Telemetry");
            }

            Telemetry.DataIndex index = (Telemetry.DataIndex)values[0];
            Telemetry telemetry = values[1] as Telemetry;
            Boolean showRaw = (Boolean)values[2];

            if (telemetry == null || !telemetry.TelemetryValues.ContainsKey(index))
                return "-";
            else if (showRaw)
                return telemetry.TelemetryValues[index].AsRawString;

            return telemetry.TelemetryValues[index].AsString;
        }

        /// <summary>
        /// One-way only; any write-back throws.
        /// </summary>
        public Object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
