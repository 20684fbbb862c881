// Stand-in for the WPF Toolkit's charting, with only the types and members the dashboard uses.
// They are plain controls that keep their axes, series, bindings and titles; nothing is drawn.
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Data;

namespace System.Windows.Controls.DataVisualization.Charting
{
    public enum AxisOrientation
    {
        X,
        Y
    }

    public interface IAxis
    {
        AxisOrientation Orientation { get; set; }
    }

    public class Chart : Control
    {
        private readonly Collection<IAxis> axes = new Collection<IAxis>();
        private readonly Collection<LineSeries> series = new Collection<LineSeries>();

        public Collection<IAxis> Axes { get { return axes; } }
        public Collection<LineSeries> Series { get { return series; } }
    }

    public abstract class Axis : Control, IAxis
    {
        public object Title { get; set; }
        public AxisOrientation Orientation { get; set; }
    }

    public class LinearAxis : Axis
    {
        public bool ShowGridLines { get; set; }
    }

    public class DateTimeAxis : Axis
    {
    }

    public class DataPoint : Control
    {
    }

    public class LineDataPoint : DataPoint
    {
    }

    /// <summary>
    /// A line through the items of ItemsSource, X from IndependentValueBinding and Y from
    /// DependentValueBinding, against DependentRangeAxis.
    /// </summary>
    public class LineSeries : Control
    {
        public IEnumerable ItemsSource { get; set; }
        public Binding IndependentValueBinding { get; set; }
        public Binding DependentValueBinding { get; set; }
        public object Title { get; set; }
        public IAxis DependentRangeAxis { get; set; }

        protected virtual DataPoint CreateDataPoint()
        {
            return new LineDataPoint();
        }
    }
}
