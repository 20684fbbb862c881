/*
 * Draws one vertical bar per data point, from the y = 0 baseline up or down to the point's value,
 * by transforming both ends to screen coordinates through the plotter's viewport transform. Bar
 * width, stroke and fill come from dependency properties. The render pass also unions every point
 * into a data rectangle, which it reports as the chart's content bounds.
 */
using System.Windows;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.DataSources;

namespace Microsoft.Research.DynamicDataDisplay.Charts
{
	public class BarChart : PointsGraphBase
	{
		public static readonly DependencyProperty StrokeThicknessProperty = 
			DependencyProperty.Register("StrokeThickness", typeof(double), typeof(BarChart), new UIPropertyMetadata(1.0));

		public double StrokeThickness
		{
			get { return (double)GetValue(StrokeThicknessProperty); }
			set { SetValue(StrokeThicknessProperty, value); }
		}

		public static readonly DependencyProperty StrokeProperty = 
			DependencyProperty.Register("Stroke", typeof(Brush), typeof(BarChart), new UIPropertyMetadata(Brushes.Black));

		public Brush Stroke
		{
			get { return (Brush)GetValue(StrokeProperty); }
			set { SetValue(StrokeProperty, value); }
		}

		public static readonly DependencyProperty FillProperty = 
			DependencyProperty.Register("Fill", typeof(Brush), typeof(BarChart), new UIPropertyMetadata(Brushes.Transparent));

		public Brush Fill
		{
			get { return (Brush)GetValue(FillProperty); }
			set { SetValue(FillProperty, value); }
		}

		/// <summary>
		/// The width is applied in screen units after the transform, so bars keep the same
		/// on-screen width at any zoom; the default is 4.
		/// </summary>
		public static readonly DependencyProperty BarWidthProperty = 
			DependencyProperty.Register("BarWidth", typeof(double), typeof(BarChart), new UIPropertyMetadata(4.0));

		public double BarWidth
		{
			get { return (double)GetValue(BarWidthProperty); }
			set { SetValue(BarWidthProperty, value); }
		}

		public BarChart()
		{
			// The data-source constructor chains through this one, so this setting holds for both
			// construction paths.
			ManualTranslate = true;
		}

		public BarChart(IPointDataSource dataSource) : this()
		{
			DataSource = dataSource;
		}

		protected override void OnVisibleChanged(DataRect newRect, DataRect oldRect)
		{
			base.OnVisibleChanged(newRect, oldRect);
			// Bars are computed in screen space from the current transform, so a change of the
			// visible rectangle must trigger a redraw.
			InvalidateVisual();
		}

		protected override void OnRenderCore(DrawingContext dc, RenderState state)
		{
			if (DataSource == null)
				return;

			var trans = Plotter2D.Viewport.Transform;

			// If the source yields no points, these bounds stay empty and are set that way.
			DataRect contentBounds = DataRect.Empty;

			using (var enumerator = DataSource.GetEnumerator(GetContext()))
			{
				Point point = new Point();

				while (enumerator.MoveNext())
				{
					enumerator.GetCurrent(ref point);
					enumerator.ApplyMappings(this);

					Point y0Point = new Point(point.X, 0.0);
					Point screenPoint = point.DataToScreen(trans);
					Point y0ScreenPoint = y0Point.DataToScreen(trans);

					// Screen Y grows downward, and a Rect needs a non-negative height, hence the
					// two branches. For example, with the baseline at screen y 200 and the point
					// at 120, dy is -80, so the else branch draws from 120 with height 80.
					var dy = screenPoint.Y - y0ScreenPoint.Y;

					if (dy >= 0)
					{
						dc.DrawRectangle(Fill, new Pen(Stroke, StrokeThickness),
							 new Rect(screenPoint.X - BarWidth / 2, y0ScreenPoint.Y, BarWidth, dy));
					}
					else
					{
						dc.DrawRectangle(Fill, new Pen(Stroke, StrokeThickness),
							 new Rect(screenPoint.X - BarWidth / 2, screenPoint.Y, BarWidth, -dy));
					}

					// Bounds are built from the data points only, not the baseline, so if all
					// values are above zero, y = 0 lies outside the content bounds.
					contentBounds = DataRect.Union(contentBounds, point);
				}
			}

			Viewport2D.SetContentBounds(this, contentBounds);
		}
	}
}
