// Stand-in for the DynamicDataDisplay charting core, with only the types and members the dashboard
// uses. They are plain: the plotter is a grid that holds the graphs, lines and points declared in
// XAML and keeps their data and positions, but draws no axes, curves or markers of its own. The
// data sources keep their data and mappings and say when it changed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.DataSources;

namespace Microsoft.Research.DynamicDataDisplay
{
    public class ChartPlotter : Grid
    {
        private readonly Grid axisGrid = new Grid();
        private readonly Grid legend = new Grid();

        public FrameworkElement AxisGrid { get { return axisGrid; } }
        public FrameworkElement Legend { get { return legend; } }

        /// <summary>
        /// The area of data space in view.
        /// </summary>
        public DataRect Visible { get; set; }
    }

    public class LineGraph : FrameworkElement
    {
        public IPointDataSource DataSource { get; set; }
    }

    public struct DataRect
    {
        public DataRect(double xMin, double yMin, double width, double height)
        {
            XMin = xMin;
            YMin = yMin;
            Width = width;
            Height = height;
        }

        public double XMin { get; private set; }
        public double YMin { get; private set; }
        public double Width { get; private set; }
        public double Height { get; private set; }
    }
}

namespace Microsoft.Research.DynamicDataDisplay.Charts
{
    /// <summary>
    /// A vertical line at Value on the X axis.
    /// </summary>
    public class VerticalLine : FrameworkElement
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(double), typeof(VerticalLine), new FrameworkPropertyMetadata(0.0));
        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register(
            "Stroke", typeof(Brush), typeof(VerticalLine));

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public Brush Stroke
        {
            get { return (Brush)GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }
    }
}

namespace Microsoft.Research.DynamicDataDisplay.Charts.Shapes
{
    /// <summary>
    /// A point the user can drag; Position binds both ways.
    /// </summary>
    public class DraggablePoint : FrameworkElement
    {
        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register(
            "Position", typeof(Point), typeof(DraggablePoint),
            new FrameworkPropertyMetadata(new Point(), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public Point Position
        {
            get { return (Point)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }
    }
}

namespace Microsoft.Research.DynamicDataDisplay.DataSources
{
    public interface IPointDataSource
    {
        event EventHandler DataChanged;
    }

    /// <summary>
    /// Points made from a sequence through X and Y mappings.
    /// </summary>
    public class EnumerableDataSource<T> : IPointDataSource
    {
        private readonly IEnumerable<T> data;
        private Func<T, double> xMapping;
        private Func<T, double> yMapping;

        public EnumerableDataSource(IEnumerable<T> data)
        {
            this.data = data;
        }

        public event EventHandler DataChanged;

        public void SetXMapping(Func<T, double> mapping)
        {
            xMapping = mapping;
        }

        public void SetYMapping(Func<T, double> mapping)
        {
            yMapping = mapping;
        }

        public void RaiseDataChanged()
        {
            if (DataChanged != null)
                DataChanged(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Joins sources that give X and Y parts of the same points.
    /// </summary>
    public class CompositeDataSource : IPointDataSource
    {
        private readonly IPointDataSource[] parts;

        public CompositeDataSource(params IPointDataSource[] parts)
        {
            this.parts = parts;
            foreach (IPointDataSource part in parts)
                part.DataChanged += (sender, e) => RaiseDataChanged();
        }

        public event EventHandler DataChanged;

        private void RaiseDataChanged()
        {
            if (DataChanged != null)
                DataChanged(this, EventArgs.Empty);
        }
    }
}
