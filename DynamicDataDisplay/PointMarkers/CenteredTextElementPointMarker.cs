/*
 * Builds a point marker as a horizontal panel holding a black circle, followed by a text block
 * when ToolTipText is non-empty, and places it on a canvas so the circle's center lands on the
 * screen point.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Microsoft.Research.DynamicDataDisplay.PointMarkers
{
	/// <summary>
	/// Has marker in form of black circle centered on the point,
	/// with optional text placed to the right of it.
	/// </summary>
	public class CenteredTextElementPointMarker : ShapeElementPointMarker
	{
		/// <summary>
		/// Circle diameter, shared by CreateMarker and SetPosition so the centering offset matches
		/// the drawn size.
		/// </summary>
		private double _markerSize = 10;

		public override UIElement CreateMarker()
		{
			// A transparent background, unlike none, lets the whole panel receive mouse
			// hit-testing.
			StackPanel panel = new StackPanel() 
				{ 
					Background = new SolidColorBrush(Colors.Transparent), 
					Orientation=Orientation.Horizontal 
				};
			Ellipse ellipse = new Ellipse()
				{ 
					Width = _markerSize, 
					Height = _markerSize, 
					Fill = Brushes.Black 
				};
			panel.Children.Add(ellipse);

			if (!String.IsNullOrEmpty(ToolTipText))
			{
				TextBlock textBlock = new TextBlock()
					{ 
						Text = ToolTipText,
						Margin = new Thickness(0, 2, 0, 0)
					};
				panel.Children.Add(textBlock);
			}

			return panel;
		}

		public override void SetPosition(UIElement marker, Point screenPoint)
		{
			// Shifting by half the size centers the circle; for example, the point (100, 50) gives
			// left 95 and top 45, and the text extends right.
			Canvas.SetLeft(marker, screenPoint.X - _markerSize / 2);
			Canvas.SetTop(marker, screenPoint.Y - _markerSize / 2);
		}
	}
}
