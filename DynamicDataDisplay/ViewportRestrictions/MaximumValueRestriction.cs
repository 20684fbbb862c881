/*
 * Keeps the proposed visible rectangle from rising above MaxY by sliding it down while keeping its
 * size. Changing MaxY raises the change notification.
 */
using Microsoft.Research.DynamicDataDisplay.Common;

namespace Microsoft.Research.DynamicDataDisplay.ViewportRestrictions
{
	/// <summary>
	/// Restricts maximum y-value at which view can be placed.
	/// </summary>
	public class MaximumValueRestriction : ViewportRestriction
	{
		private double maxY = 1E+11;

		public double MaxY
		{
			get { return maxY; }
			set
			{
				// Assigning an equal value raises nothing.
				if (maxY != value)
				{
					maxY = value;
					RaiseChanged();
				}
			}
		}

		#region ViewportRestriction Members

		public override DataRect Apply(DataRect previousDataRect, DataRect proposedDataRect, Viewport2D viewport)
		{
			if (proposedDataRect.IsEmpty)
				return previousDataRect;
			else if (proposedDataRect.YMax > MaxY)
				return new DataRect(proposedDataRect.XMin, MaxY - proposedDataRect.Height, proposedDataRect.Width, proposedDataRect.Height);
			else
				return proposedDataRect;
		}

		#endregion
	}
}
