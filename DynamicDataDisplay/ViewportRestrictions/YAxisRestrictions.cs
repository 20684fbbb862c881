/*
 * Holds the proposed rectangle's vertical extent between MinY and MaxY by sliding it vertically,
 * keeping its width and height. An empty proposal keeps the previous rectangle.
 */
using Microsoft.Research.DynamicDataDisplay.Common;

namespace Microsoft.Research.DynamicDataDisplay.ViewportRestrictions
{
	/// <summary>
	/// Restricts boundaries for view's location on y-axis.
	/// </summary>
	public class YAxisRestrictions : ViewportRestriction
	{
		private double maxY = 1E+11;
		private double minY = 1E-11;

		public double MaxY
		{
			get { return maxY; }
			set
			{
				if (maxY != value)
				{
					maxY = value;
					RaiseChanged();
				}
			}
		}

		public double MinY
		{
			get { return minY; }
			set
			{
				if (minY != value)
				{
					minY = value;
					RaiseChanged();
				}
			}
		}

		public override DataRect Apply(DataRect previousDataRect, DataRect proposedDataRect, Viewport2D viewport)
		{
			if (proposedDataRect.IsEmpty)
				return previousDataRect;

			// Crossing both limits means the rectangle is taller than the allowed band, so no
			// shift can fit it and the previous rectangle is kept.
			if (proposedDataRect.YMax > MaxY && proposedDataRect.YMin < MinY)
			{
				return previousDataRect;
			}
			else if (proposedDataRect.YMax > MaxY && proposedDataRect.YMin >= MinY)
			{
				// Example: with MinY 0, MaxY 10, YMin 7 and height 5, YMax is 12, so the rectangle
				// moves to start at 5.
				return new DataRect(proposedDataRect.XMin, MaxY - proposedDataRect.Height, proposedDataRect.Width, proposedDataRect.Height);
			}
			else if (proposedDataRect.YMax <= MaxY && proposedDataRect.YMin < MinY)
			{
				return new DataRect(proposedDataRect.XMin, MinY, proposedDataRect.Width, proposedDataRect.Height);
			}
			else
				return proposedDataRect;
		}
	}
}
