/*
 * Adds itself to the given plotter on construction, using start as both its start and end point,
 * and places itself half of grid's width to the right of start.
 */
using Microsoft.Research.DynamicDataDisplay.Charts;
using System.Windows;
using Microsoft.Research.DynamicDataDisplay.Markers;
using Microsoft.Research.DynamicDataDisplay.Charts.Shapes;
using Microsoft.Research.DynamicDataDisplay.Common;
using Microsoft.Research.DynamicDataDisplay.Filters;
using Microsoft.Research.DynamicDataDisplay.Charts.Navigation;

namespace Microsoft.Research.DynamicDataDisplay.DynamicObjects
{
    /// <summary>
    /// Hybrid of DimensionedLine and DimensionedArrow,
    /// draggable but no arrows
    /// </summary>
    public partial class DimLine : PositionalViewportUIContainer
    {
        private Point _start;
        private Point _end;
        private ChartPlotter _plotter;
        public DimLine(ChartPlotter chp, Point start)
        {
            InitializeComponent();
            _plotter = chp;
            _start = _end = start;
            _plotter.Children.Add(this);
            // grid.Width is added directly to the data X coordinate. Example: start (2,3) and a
            // grid width of 20 give Position (12,3).
            Position = new Point(start.X + grid.Width / 2, start.Y);
        }

        public void MoveEndPoint(Point end)
        {
        }
    }
}
