/*
 * Keeps the visible ranges of several registered chart plotters in step. Registration attaches
 * handlers to a plotter's double-click, mouse-navigation and axis-navigation events. When one of
 * these fires, the handler updates the other registered plotters' visible rectangles. Zoom and
 * double-click copy the source's visible rectangle, pans add the source's pan vector, and
 * fit-to-view is forwarded unchanged. Each target's SynchroVisible axis setting limits which
 * coordinates change, through the two Constraint overloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Navigation;
using Microsoft.Research.DynamicDataDisplay.Charts.Navigation;
using System.Windows.Input;

namespace Microsoft.Research.DynamicDataDisplay.Charts
{
	public class MultiChartSynchronizer : DependencyObject
	{
		/// <summary>
		/// Shared by all handlers, which read it when the event fires, so plotters registered later
		/// are also updated by earlier ones.
		/// </summary>
		private List<ChartPlotter> charts = new List<ChartPlotter>();

		public void Register(ChartPlotter chart)
		{
			// A duplicate registration is ignored, so handlers are attached only once per plotter.
			if (!charts.Contains(chart))
			{
				charts.Add(chart);

				// On Double click
				chart.MouseDoubleClick += (s, e) =>
				{
					foreach (ChartPlotter otherChart in charts.Where(k => k != s))
					{
						otherChart.Viewport.Visible =
							Constraint(chart.Viewport.Visible, otherChart.Viewport.Visible, SynchroVisible.GetAxis(otherChart));
					}
				};

				chart.MouseNavigation.Pan += (s, e) =>
				{
					foreach (ChartPlotter otherChart in charts.Where(k => k != s))
					{
						Point location = otherChart.Viewport.Visible.Location;
						// The pan is added in data coordinates to the target's current location,
						// keeping the target's own size. For example, with axis X, a pan of (3, 5)
						// moves the target by (3, 0).
						location += Constraint(e.Pan, SynchroVisible.GetAxis(otherChart));
						DataRect newRect = otherChart.Viewport.Visible;
						newRect.Location = location;
						otherChart.Viewport.Visible = newRect;
					}
				};

				chart.MouseNavigation.Zoom += (s, e) =>
				{
					foreach (ChartPlotter otherChart in charts.Where(k => k != s))
					{
						otherChart.Viewport.Visible =
							Constraint(chart.Viewport.Visible, otherChart.Viewport.Visible, SynchroVisible.GetAxis(otherChart));
					}
				};

				chart.KeyboardNavigation.FitToView += (s, e) =>
				{
					foreach (ChartPlotter otherChart in charts.Where(k => k != s))
					{
						// Each target fits itself independently; the axis setting is not applied
						// here.
						otherChart.Viewport.FitToView();
					}
				};

				chart.HorizontalAxisNavigation.Zoom += (s, e) =>
				{
					foreach (ChartPlotter otherChart in charts.Where(k => k != s))
					{
						otherChart.Viewport.Visible =
							Constraint(chart.Viewport.Visible, otherChart.Viewport.Visible, SynchroVisible.GetAxis(otherChart));
					}
				};

				chart.HorizontalAxisNavigation.Pan += (s, e) =>
				{
					foreach (ChartPlotter otherChart in charts.Where(k => k != s))
					{
						Point location = otherChart.Viewport.Visible.Location;
						location += Constraint(e.Pan, SynchroVisible.GetAxis(otherChart));
						DataRect newRect = otherChart.Viewport.Visible;
						newRect.Location = location;
						otherChart.Viewport.Visible = newRect;
					}
				};
				chart.VerticalAxisNavigation.Zoom += (s, e) =>
				{
					foreach (ChartPlotter otherChart in charts.Where(k => k != s))
					{
						otherChart.Viewport.Visible =
							Constraint(chart.Viewport.Visible, otherChart.Viewport.Visible, SynchroVisible.GetAxis(otherChart));
					}
				};

				chart.VerticalAxisNavigation.Pan += (s, e) =>
				{
					foreach (ChartPlotter otherChart in charts.Where(k => k != s))
					{
						Point location = otherChart.Viewport.Visible.Location;
						location += Constraint(e.Pan, SynchroVisible.GetAxis(otherChart));
						DataRect newRect = otherChart.Viewport.Visible;
						newRect.Location = location;
						otherChart.Viewport.Visible = newRect;
					}
				};
			}
		}

		/// <summary>
		/// XY passes the vector through, X zeroes the Y part, and any other value keeps only Y.
		/// </summary>
		private Vector Constraint(Vector vector, AxisToSynchronize Axis)
		{
			if (Axis == AxisToSynchronize.XY) return vector;
			if (Axis == AxisToSynchronize.X) { return new Vector(vector.X, 0); }
			return new Vector(0, vector.Y);
		}
		/// <summary>
		/// For X, this takes the source's horizontal start and width with the target's vertical
		/// start and height. For example, source (0,0,10,5) and target (2,1,4,8) give (0,1,10,8).
		/// Any other non-XY value does the reverse.
		/// </summary>
		private DataRect Constraint(DataRect dataRect, DataRect oldRect, AxisToSynchronize Axis)
		{
			if (Axis == AxisToSynchronize.XY) return dataRect;
			if (Axis == AxisToSynchronize.X)
			{
				return new DataRect(dataRect.XMin, oldRect.YMin, dataRect.Width, oldRect.Height);
			}
			return new DataRect(oldRect.XMin, dataRect.YMin, oldRect.Width, dataRect.Height);
		}
	}
}
