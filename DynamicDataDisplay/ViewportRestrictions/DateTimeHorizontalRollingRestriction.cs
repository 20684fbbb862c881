using Microsoft.Research.DynamicDataDisplay.Common;
using System.Windows;
using System;

namespace Microsoft.Research.DynamicDataDisplay.ViewportRestrictions
{
	/// <summary>
	/// Restricts view to have given span (in minutes) on x axis.
	/// If user attempts to set bigger width of viewport, than time span, this restriction  
	/// keeps the right edge of the viewport and cuts its width to the time span.
	/// </summary>
	public sealed class DateTimeHorizontalRollingRestriction : ViewportRestriction
	{
		private double _maxmins = .5f;
		public double MaxMins
		{
			get { return _maxmins; }
			// Changing this value does not raise Changed, so the viewport picks it up only on its
			// next change.
			set { _maxmins = value; }
		}

		public override DataRect Apply(DataRect previousDataRect, DataRect proposedDataRect, Viewport2D viewport)
		{
			// Minutes are converted to ticks, so x values must be DateTime ticks. With the default
			// 0.5, the cap is 0.5 * 60 * 10,000,000 = 300,000,000 ticks.
			double width = MaxMins * 60d * TimeSpan.TicksPerSecond;
			if (proposedDataRect.Width > width)
			{
				// The right edge is kept and the left edge moves in. The height and YMin stay as
				// proposed.
				Point location = new Point(proposedDataRect.XMax - width, proposedDataRect.YMin);
				Size size = new Size(width, proposedDataRect.Height);
				DataRect dataRect = new DataRect(location, size);
				return dataRect;
			}
			else
			{
				return proposedDataRect;
			}
		}
	}
}
