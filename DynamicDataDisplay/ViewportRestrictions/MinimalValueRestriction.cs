using Microsoft.Research.DynamicDataDisplay.Common;

namespace Microsoft.Research.DynamicDataDisplay.ViewportRestrictions
{
	/// <summary>
	/// Restricts minimal y-value at which view can be placed.
	/// </summary>
	public class MinimalValueRestriction : ViewportRestriction
	{
		/// <summary>
		/// The default is a small positive value, not zero, which keeps YMin above zero.
		/// </summary>
		private double minY = 1E-11;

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

		#region ViewportRestriction Members

		/// <summary>
		/// Apply current restriction to viewport.
		/// </summary>
		/// <param name="previousDataRect">Previous allowed data rect.</param>
		/// <param name="proposedDataRect">Current data rect, proposed by <see cref="Viewport2D.ChangeDataRect"/> or <see cref="Viewport2D.ChangeVisible"/> methods.</param>
		/// <param name="viewport">Current viewport.</param>
		/// <returns>Allowed data rect.</returns>
		public override DataRect Apply(DataRect previousDataRect, DataRect proposedDataRect, Viewport2D viewport)
		{
			// An empty proposal is never applied, and the previous rect is kept instead.
			if (proposedDataRect.IsEmpty)
				return previousDataRect;
			else if (proposedDataRect.YMin < minY)
			{
				// The rect is shifted up rather than cut, so its height is kept. For example, with
				// YMin -5 and height 10, the result spans MinY to MinY+10.
				return new DataRect(proposedDataRect.XMin, MinY, proposedDataRect.Width, proposedDataRect.Height);
			}
			else
				return proposedDataRect;
		}

		#endregion
	}
}
