using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources;

namespace Microsoft.Research.DynamicDataDisplay.PointMarkers
{
    /// <summary>
    /// BarChart type of markers.
    /// </summary>
    public class BarChartPointMarker : ShapePointMarker, ITransformAware
    {
        /// <summary>
        ///  Coordinate transform for this marker
        /// </summary>
        public CoordinateTransform Transform { get; set; }

        #region High property
        /// <summary>
        /// Identifies the High dependency property.
        /// </summary>
        public static readonly DependencyProperty HighProperty = DependencyProperty.Register(
            "High",
            typeof(double),
            typeof(BarChartPointMarker),
            new UIPropertyMetadata(0.0));

        /// <summary>
        /// Gets/sets High parameter of marker.
        /// </summary>
        public double High
        {
            get { return (double)GetValue(HighProperty); }
            set { SetValue(HighProperty, value); }
        }
        #endregion

        #region Low property
        /// <summary>
        /// Identifies the Low dependency property.
        /// </summary>
        public static readonly DependencyProperty LowProperty =
            DependencyProperty.Register(
            "Low",
            typeof(double),
            typeof(BarChartPointMarker),
            new UIPropertyMetadata(0.0));

        /// <summary>
        /// Gets/sets Low parameter of marker.
        /// </summary>
        public double Low
        {
            get { return (double)GetValue(LowProperty); }
            set { SetValue(LowProperty, value); }
        }
        #endregion

        #region Open property

        /// <summary>
        /// Identifies the Open dependency property.
        /// </summary>
        public static readonly DependencyProperty OpenProperty =
            DependencyProperty.Register(
            "Open",
            typeof(double),
            typeof(BarChartPointMarker),
            new UIPropertyMetadata(0.0));

        /// <summary>
        /// Gets/sets Open parameter of marker.
        /// </summary>
        public double Open
        {
            get { return (double)GetValue(OpenProperty); }
            set { SetValue(OpenProperty, value); }
        }
        #endregion

        /// <summary>
        /// Only the Y of the data point is converted. The given screen X is reused, so every part
        /// of the bar lies in one column. Transform must be set before rendering.
        /// </summary>
        private Point GetScreenPoint(double Open, double screenX)
        {
            Point po = new Point(0, Open);
            return new Point(screenX, Transform.DataToScreen(po).Y);
        }
        /// <summary>
        /// Rendering of Bar chart marker.
        /// </summary>
        /// <param name="dc"></param>
        /// <param name="screenPoint"></param>
        public override void Render(DrawingContext dc, Point screenPoint)
        {
            // Draws an OHLC bar: a vertical line from High to Low, a tick to the left at Open, and
            // a tick to the right at screenPoint, whose Y is the point's own value.
            Point open = GetScreenPoint(Open, screenPoint.X);
            Point hig = GetScreenPoint(High, screenPoint.X);
            Point low = GetScreenPoint(Low, screenPoint.X);

            double yValuePoint = Transform.ScreenToData(screenPoint).Y;

            // This marker always draws with a black pen 1 unit wide.
            Pen pen = new Pen(Brushes.Black, 1);
            dc.DrawLine(pen, hig, low);
            // The ticks are 4 screen units long whatever the zoom. With Open at screen (100, 40),
            // the open tick runs from (96, 40) to (100, 40).
            dc.DrawLine(pen, new Point(open.X - 4, open.Y), open);
            dc.DrawLine(pen, new Point(screenPoint.X + 4, screenPoint.Y), screenPoint);
        }
    }
}
