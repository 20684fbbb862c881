using System;
using System.Windows.Controls;

namespace Microsoft.Research.DynamicDataDisplay.Charts
{
	/// <summary> Converts double into textual representation with converter: value -> converter.Convert(value). </summary>
	public class TickLabelProvider : NumericLabelProviderBase
	{
		#region Constructor

		/// <summary> Creates an instance of TickLabelProvider. </summary>
		public TickLabelProvider()
			: base()
		{
			// Without both a converter and an output type, labels are created with no text.
			TickConverter = null;
			ConverterOutputType = null;
        }

		#endregion // Constructor

		/// <summary> Converts function to use to transform double value into its textual representation. 
		/// output value is then converted via ConverterOutputType into type of its actual value. </summary>
		public System.Windows.Data.IValueConverter TickConverter { get; set; }

		public Type ConverterOutputType { get; set; }

		/// <summary> Calculates and creates labels for specified ticks. </summary>
		/// <param name="ticksInfo"> Provides information about ticks. </param>
		/// <returns> An array of wpf elements representing ticks. </returns>
		public override System.Windows.UIElement[] CreateLabels(ITicksInfo<double> ticksInfo)
		{
			// The same culture is used for the conversion and for the format string.
			System.Globalization.CultureInfo currentUICulture = System.Globalization.CultureInfo.CurrentCulture;

			TextBlock[] textBlocks = new TextBlock[ticksInfo.Ticks.Length];

			for (int i = 0; i < ticksInfo.Ticks.Length; i++)
			{
				TextBlock textBlock = new TextBlock();

				if (TickConverter != null && ConverterOutputType != null)
				{
					double x = ticksInfo.Ticks[i];

					object converted = TickConverter.Convert(x, ConverterOutputType, null, currentUICulture);

					// LabelStringFormat is placed inside a composite format item. Example: "F2"
					// makes "{0:F2}", which formats a converted 3.14159 as 3.14 in a culture whose
					// decimal mark is a period.
					textBlock.Text = string.Format(currentUICulture, "{0:" + LabelStringFormat + "}", converted);
				}

				// A TextBlock is returned for every tick, even an empty one, so labels stay
				// matched to ticks by index.
				textBlocks[i] = textBlock;
			}

			return textBlocks;
		}
	}
}
