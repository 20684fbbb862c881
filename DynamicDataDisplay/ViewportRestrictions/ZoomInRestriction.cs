using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay.ViewportRestrictions
{
	/// <summary>
	/// Zooms in viewport no closer to given height and width.
	/// </summary>
	public class ZoomInRestriction : ViewportRestrictionBase
	{
		public ZoomInRestriction() { }

		public ZoomInRestriction(double height, double width)
		{
			Height = height;
			Width = width;
		}

		private double height;
		/// <summary>
		/// Gets or sets height to prevent zoom in closer to, measured in plotter coordinates (e.g. meters).
		/// </summary>
		/// <value>The height.</value>
		public double Height
		{
			get { return height; }
			// Notifies only on an actual change, so assigning the current value raises nothing.
			set { if (height != value) { height = value; RaiseChanged(); } }
		}

		private double width;
		/// <summary>
		/// Gets or sets width to prevent zoom in closer to, measured in plotter coordinates (e.g. meters).
		/// </summary>
		/// <value>The width.</value>
		public double Width
		{
			get { return width; }
			set { if (width != value) { width = value; RaiseChanged(); } }
		}

		public override Rect Apply(Rect oldDataRect, Rect newDataRect, Viewport2D viewport)
		{
			// Too narrow: keep the old corner and widen to the minimum, dropping the requested
			// position.
			if (newDataRect.Width < width)
			{
				newDataRect = new Rect(oldDataRect.Location.X, oldDataRect.Location.Y, width, newDataRect.Height);
			}

			if (newDataRect.Height < height)
			{
				// Too short: the same rule for height; the width kept here may already be the
				// minimum set above.
				newDataRect = new Rect(oldDataRect.Location.X, oldDataRect.Location.Y, newDataRect.Width, height);
			}

			if (oldDataRect.Height < height)
			{
				newDataRect = new Rect(oldDataRect.Location.X, oldDataRect.Location.Y - 1, newDataRect.Width, height);
			}

			return newDataRect;
		}
	}
}
