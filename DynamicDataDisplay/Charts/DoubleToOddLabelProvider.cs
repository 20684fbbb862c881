using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Research.DynamicDataDisplay.Charts;

namespace Microsoft.Research.DynamicDataDisplay.Charts
{
    /// <summary>
    /// Label provider for vertical axises. Formats double ticks as "odd" translated as doubles.
    /// It is incapable to act as horizontal axis labels provider, so it is not assigned to it.
    /// Creates labels in different formats depend on a tick value. 
    /// </summary>
    public class DoubleToOddLabelProvider : NumericLabelProviderBase
    {
        static DoubleToOddLabelProvider doubleToOddLabelProvider = new DoubleToOddLabelProvider();
        public DoubleToOddLabelProvider()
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

                textBlocks[i] = new TextBlock();

                textBlocks[i].Text = OddText(tick);
            }

            return textBlocks;
        }

        /// <summary>
        /// Translates a given double value to a string in one of three formats.
        /// </summary>
        /// <param name="odd">The double value to translate.</param>
        /// <returns>String in one of three formats. Odd values with one number after decimal point, two numbers or no additional numbers.</returns>
        private string OddText(double odd)
        {
            string res;

            // Ticks of 1 or less, and NaN, get an empty label, so no text shows at those
            // positions.
            if (odd > 1)
            {
                // Decimal places shrink as the value grows: 2.5 gives "2.50", 7.26 gives "7.3" and
                // 35.6 gives "36". The decimal separator follows the current culture.
                if (odd < 4) res = String.Format("{0:0.00}", odd);
                else
                    if (odd < 20) res = String.Format("{0:0.0}", odd);
                    else
                        res = String.Format("{0:0}", odd);

                return res;
            }

            else return string.Empty;
        }
    }
}
