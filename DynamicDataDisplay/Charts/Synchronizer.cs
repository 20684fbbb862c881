/*
 * Keeps the visible regions of two chart plotters in step. Assigning Master or Slave hooks that
 * plotter's mouse, keyboard and axis navigation events, and each handler pushes the same change
 * onto the other plotter's viewport, so either side can drive. Pans add the event's pan vector to
 * the other viewport's location, zooms copy the source's visible rectangle, and fit-to-view calls
 * FitToView on the other viewport. Both Constraint overloads read Axis when an event fires, so
 * only the chosen axis or axes are carried across.
 */
using System.Windows;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.Navigation;

namespace Microsoft.Research.DynamicDataDisplay.Charts
{
    internal class Synchronizer
    {
        ChartPlotter master;

        /// <summary>
        /// The handlers check slave when they fire rather than when attached, so Master and Slave
        /// can be set in either order; value must not be null because its navigation members are
        /// read at once.
        /// </summary>
        public ChartPlotter Master {
            get { return master; }
			set {
                master = value;

                master.MouseNavigation.Pan += (s, e) => {
                    if (slave != null) {
                        // Only the offset is applied, not the master's location, so the slave
                        // keeps its own position and size and moves by the same amount.
                        Point loc = slave.Viewport.Visible.Location;
                        loc += Constraint(e.Pan);
                        DataRect visible = slave.Viewport.Visible;
                        // The rectangle is edited as a local and then assigned back to Visible, so
                        // the viewport receives the moved region as a whole.
                        visible.Location = loc;
                        slave.Viewport.Visible = visible;
                    }
                };

                master.MouseNavigation.Zoom += (s, e) => {
                    if (slave != null) {
                        // Zoom transfers the master's whole visible rectangle, filtered by
                        // Constraint, so after a zoom the synchronized axes match exactly, unlike
                        // panning, which shifts by a delta.
                        slave.Viewport.Visible = Constraint(master.Viewport.Visible, slave.Viewport.Visible);
                    }
                };

                master.KeyboardNavigation.FitToView += (s, e) => {
                    if (slave != null) {
                        // Fit-to-view is replayed as a command on the slave rather than by copying
                        // the master's rectangle.
                        slave.Viewport.FitToView();
                    }
                };

                master.HorizontalAxisNavigation.Zoom += (s, e) => {
                    if (slave != null) {
                        slave.Viewport.Visible = Constraint(master.Viewport.Visible, slave.Viewport.Visible);
                    }
                };

                master.HorizontalAxisNavigation.Pan += (s, e) => {
                    if (slave != null) {
                        Point loc = slave.Viewport.Visible.Location;
                        loc += Constraint(e.Pan);
                        DataRect visible = slave.Viewport.Visible;
                        visible.Location = loc;
                        slave.Viewport.Visible = visible;
                    }
                };

                master.VerticalAxisNavigation.Zoom += (s, e) => {
                    if (slave != null) {
                        slave.Viewport.Visible = Constraint(master.Viewport.Visible, slave.Viewport.Visible);
                    }
                };

                master.VerticalAxisNavigation.Pan += (s, e) => {
                    if (slave != null) {
                        Point loc = slave.Viewport.Visible.Location;
                        loc += Constraint(e.Pan);
                        DataRect visible = slave.Viewport.Visible;
                        visible.Location = loc;
                        slave.Viewport.Visible = visible;
                    }
                };

			}
		}

		// Constrains the given pan vector based on the currently set axis
		private Vector Constraint(Vector vector)
		{
			// Example: with Horizontal, a pan of (5, 3) becomes (5, 0); any value other than XY or
			// Horizontal keeps only the Y part, giving (0, 3).
			if (Axis == AxisToSynchronize.XY) return vector;
			if (Axis == AxisToSynchronize.Horizontal) return new Vector(vector.X, 0);
			else return new Vector(0, vector.Y);
		}

		ChartPlotter slave;
		public ChartPlotter Slave {
			get { return slave; }
			set {
				slave = value;

				// Mirror of the Master handlers in the other direction, so a pan on the slave
				// moves the master by the same constrained offset.
				slave.MouseNavigation.Pan += (s, e) => {
                    if (master != null) {
                        Point loc = master.Viewport.Visible.Location;
                        loc += Constraint(e.Pan);
                        DataRect visible = master.Viewport.Visible;
                        visible.Location = loc;
                        master.Viewport.Visible = visible;
                    }
                };

                slave.MouseNavigation.Zoom += (s, e) => {
                    if (master != null) {
                        master.Viewport.Visible = Constraint(slave.Viewport.Visible, master.Viewport.Visible);
                    }
                };

                slave.KeyboardNavigation.FitToView += (s, e) => {
                    if (master != null) {
                        master.Viewport.FitToView();
                    }
                };

				slave.HorizontalAxisNavigation.Zoom += (s, e) => {
                    if (master != null) {
                        master.Viewport.Visible = Constraint(slave.Viewport.Visible, master.Viewport.Visible);
                    }
                };

                slave.HorizontalAxisNavigation.Pan += (s, e) => {
                    if (master != null) {
                        Point loc = master.Viewport.Visible.Location;
                        loc += Constraint(e.Pan);
                        DataRect visible = master.Viewport.Visible;
                        visible.Location = loc;
                        master.Viewport.Visible = visible;
                    }
                };

                slave.VerticalAxisNavigation.Zoom += (s, e) => {
                    if (master != null) {
                        master.Viewport.Visible = Constraint(slave.Viewport.Visible, master.Viewport.Visible);
                    }
                };

                slave.VerticalAxisNavigation.Pan += (s, e) => {
                    if (master != null) {
                        Point loc = master.Viewport.Visible.Location;
                        loc += Constraint(e.Pan);
                        DataRect visible = master.Viewport.Visible;
                        visible.Location = loc;
                        master.Viewport.Visible = visible;
                    }
                };

			}
		}

		// Constrains the given Visible into another rectangle - old Visible.
		// Values of the axis that is not synchronized are taken from old Visible,
		// values of the synchronized axis are taken from the new Visible rectangle
		private DataRect Constraint(DataRect dataRect, DataRect oldRect)
		{
			// Example with Horizontal: a new rect with XMin 0, YMin 10, width 4, height 2 and an
			// old rect with 1, 2, 3, 5 give 0, 2, 4, 5, keeping the old vertical span.
			if (Axis == AxisToSynchronize.XY) return dataRect;
			else if (Axis == AxisToSynchronize.Horizontal) return new DataRect(dataRect.XMin, oldRect.YMin, dataRect.Width, oldRect.Height);
			else return new DataRect(oldRect.XMin, dataRect.YMin, oldRect.Width, dataRect.Height);
		}

		/// <summary>
		/// Specify whether vertical and horizontal axes will be synchronized or just one of them
		/// </summary>
		public AxisToSynchronize Axis { get; set; }
	}
}
