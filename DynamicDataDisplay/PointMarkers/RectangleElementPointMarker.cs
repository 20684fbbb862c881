using System.Windows;
using System.Windows.Shapes;
using System.Windows.Controls;

namespace Microsoft.Research.DynamicDataDisplay.PointMarkers
{
    /// <summary>
	/// Point marker of form of rectangle.
	/// </summary>
	public class RectangleElementPointMarker : ShapeElementPointMarker
	{
		/// <summary>
		/// Create marker - the Rectangle shape.
		/// </summary>
		/// <returns>Returns marker which is <see cref="T:Shape"/>.</returns>
		public override UIElement CreateMarker()
		{
			Rectangle rectangle = new Rectangle();
			rectangle.Width = Size;
			rectangle.Height = Size;
			// Brush draws the outline and Fill the interior.
			rectangle.Stroke = Brush;
			rectangle.Fill = Fill;

			// Null or empty text leaves the rectangle with no tooltip.
			if (!string.IsNullOrEmpty(ToolTipText))
			{
				ToolTip text = new ToolTip();
				text.Content = ToolTipText;
				rectangle.ToolTip = text;
			}

			return rectangle;
		}

		/// <summary>
		/// Instead of abstract method <see cref="M:SetPosition"/>.
		/// </summary>
		/// <param name="marker">Marker.</param>
		/// <param name="screenPoint">The new position.</param>
		public override void SetPosition(UIElement marker, Point screenPoint)
		{
			// Shifts by half of Size so a square built with the same Size is centered on the
			// point: Size 10 at (50, 50) puts its corner at (45, 45).
			Canvas.SetLeft(marker, screenPoint.X - Size / 2);
			Canvas.SetTop(marker, screenPoint.Y - Size / 2);
		}
	}
}
