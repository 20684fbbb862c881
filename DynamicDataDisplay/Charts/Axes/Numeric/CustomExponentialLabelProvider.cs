using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Documents;
using System.Globalization;

namespace Microsoft.Research.DynamicDataDisplay.Charts.Axes.Numeric {
	/// <summary>
	/// Labels provider which shows values of ticks in fancy exponential format (only E notation is translated). 
	/// Defines a superscript alignment for exponential label part.
	/// </summary>
	public sealed class CustomExponentialLabelProvider : NumericLabelProviderBase {
		/// <summary>
		/// Translates E notation to power notation with superscript font style.
		/// </summary>
		public override UIElement[] CreateLabels(ITicksInfo<double> ticksInfo) {
			double[] ticks = ticksInfo.Ticks;
			Init(ticks);
			UIElement[] labels = new UIElement[ticks.Length];
			// One instance is reused for every tick; only Tick and Index change on each pass.
			LabelTickInfo<double> labelInfo = new LabelTickInfo<double> { Info = ticksInfo.Info };
			for (int i = 0; i < labels.Length; i++) {
				labelInfo.Tick = ticks[i];
				labelInfo.Index = i;
				string formattedString = GetString(labelInfo);
				// Only an upper-case E is recognised. "2.5E+04" becomes "2.5·10" with "04" raised;
				// a minus sign in the exponent is kept.
				if (formattedString.Contains('E')) {
					string[] splitted = formattedString.Split(new char[] { 'E' });
					string exp = splitted[0];
					string pow = splitted[1];
					pow = pow.TrimStart(new char[] { '+' });
					Span span = new Span();
					span.Inlines.Add(String.Format(CultureInfo.CurrentCulture, "{0}·10", exp));
					Span powSpan = new Span(new Run(pow));
					powSpan.BaselineAlignment = BaselineAlignment.Superscript;
					powSpan.FontSize = 8;
					span.Inlines.Add(powSpan);
					labels[i] = new TextBlock(span);
				}
				else {
					// The fixed width of 30 and right alignment apply only to plain labels, not to
					// exponential ones.
					labels[i] = new TextBlock {
						Text = formattedString,
						Width = 30,
						TextAlignment = TextAlignment.Right,
					};
				}
				((TextBlock)labels[i]).ToolTip = ticks[i].ToString(CultureInfo.CurrentCulture);

				ApplyCustomView(labelInfo, labels[i]);
			}
			return labels;
		}
	}
}
