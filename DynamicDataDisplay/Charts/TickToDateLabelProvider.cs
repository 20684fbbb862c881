using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Research.DynamicDataDisplay.Converters;

namespace Microsoft.Research.DynamicDataDisplay.Charts
{
    /// <summary>
    /// Label provider for horizontal axises. Formats double ticks as DateTime ticks assuming that ticks are values of DateTime represented in double format.
    /// It is incapable to act as vertical axis labels provider, so it is not assigned to it.
    /// Creates labels in "hour:minute:second" format.
    /// </summary>
    public class TickToDateLabelProvider : NumericLabelProviderBase
    {
        static TickToDateConverter tickToDateConverter = new TickToDateConverter();
        public TickToDateLabelProvider()
        {
        }

        /// <summary>
        /// Returns one TextBlock per tick, in tick order.
        /// </summary>
        public override UIElement[] CreateLabels(ITicksInfo<double> ticksInfo)
        {
            TextBlock[] textBlocks = new TextBlock[ticksInfo.Ticks.Length];

            for (int i = 0; i < ticksInfo.Ticks.Length; i++)
            {
                double tick = ticksInfo.Ticks[i];
                DateTime dt = tickToDateConverter.Convert(tick);

                textBlocks[i] = new TextBlock();

                // Each tick is read as DateTime ticks of 100 ns, and only the time of day is
                // shown, on a 24-hour clock: 3.78e11 gives "10:30:00". Ticks on different days
                // with the same time get the same label.
                textBlocks[i].Text = dt.ToString("HH:mm:ss");//HH: hours   mm: minutes  ss: seconds
            }

            return textBlocks;
        }
    }
}
