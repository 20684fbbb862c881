using System;
using System.Windows.Data;
using Microsoft.Research.DynamicDataDisplay.Charts;

namespace Microsoft.Research.DynamicDataDisplay.Converters
{
	/// <summary>
	/// Converts from double tick to DateTime.
	/// </summary>
	[ValueConversion(typeof(double), typeof(DateTime))]
	public class TickToDateConverter : IValueConverter
	{
		/// <summary>
		/// Converts tick of double format to DateTime value.
		/// </summary>
		/// <param name="tick">Tick to convert to DateTime format.</param>
		/// <returns>DateTime value of a given tick.</returns>
		public DateTime Convert(double tick)
		{
			// Delegates to the interface method, so out-of-range values are clamped as described
			// there.
			DateTime res = (DateTime)((IValueConverter)this).Convert(tick, typeof(DateTime), null, System.Globalization.CultureInfo.CurrentCulture);
			return res;
		}

		/// <summary>
		/// Converts a given date to double tick.
		/// </summary>
		/// <param name="date">DateTime value to convert.</param>
		/// <returns>Tick of double value corresponding to a given DateTime.</returns>
		public double ConvertBack(DateTime date)
		{
			double res = (double)((IValueConverter)this).ConvertBack(date, typeof(double), null, System.Globalization.CultureInfo.CurrentCulture);
			return res;
		}

		#region IValueConverter Members

		/// <summary>
		/// Only double to DateTime is supported. Any other value or target type, including a boxed
		/// int, throws NotSupportedException.
		/// </summary>
		object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value is double && targetType == typeof(DateTime))
			{
				// Values at or above DateTime.MaxValue.Ticks are clamped, since larger ones would
				// make Convert.ToInt64 overflow or the DateTime constructor throw. Convert.ToInt64
				// rounds to the nearest whole tick, halves to even. NaN fails the comparison and
				// reaches Convert.ToInt64, which throws OverflowException.
				long ticks = (double)value >= DateTime.MaxValue.Ticks ? DateTime.MaxValue.Ticks : System.Convert.ToInt64(value);

                // A clamped negative tick gives DateTime.MinValue.
                if (ticks < 0) ticks = 0;           //otherwise it will throw exception

				DateTime res = new DateTime(ticks);
				return res;
			}

			throw new NotSupportedException(
				string.Format(System.Globalization.CultureInfo.InvariantCulture, "Unable to convert object {0} to an object of type {1}.", value, targetType));
		}

		object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value is DateTime && targetType == typeof(double))
			{
				// Near present-day dates (about 6.3e17 ticks) a double holds ticks only to
				// multiples of 128, so a round trip through this and Convert can shift the time by
				// up to 64 ticks.
				double res = (double)((DateTime)value).Ticks;
				return res;
			}

			throw new NotSupportedException();
		}

		#endregion

	}
}
