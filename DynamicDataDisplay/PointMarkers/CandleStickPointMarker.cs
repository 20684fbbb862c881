using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources;

namespace Microsoft.Research.DynamicDataDisplay.PointMarkers
{
    /// <summary>
    /// Marker for CandleStick chart. Draws a candlestick or, for other chart types, a bar.
    /// </summary>
    public class CandleStickPointMarker : ShapePointMarker, ITransformAware
    {
        #region CandelstickWidth property
        /// <summary>
        /// Identifies the CandelstickWidth dependency property.
        /// </summary>
        public static readonly DependencyProperty CandelstickWidthProperty = DependencyProperty.Register(
            "CandelstickWidth",
            typeof(double),
            typeof(CandleStickPointMarker),
             new UIPropertyMetadata(4.0));

        /// <summary>
        /// Gets/sets Width parameter of  candlestick.
        /// </summary>
        public double CandelstickWidth
        {
            // Width of the candle body in screen units, centred on the point's X: a width of 4 at
            // X 100 spans 98 to 102.
            get { return (double)GetValue(CandelstickWidthProperty); }
            set { SetValue(CandelstickWidthProperty, value); }
        }
        #endregion

        #region CandelstickStrokeWidth property
        /// <summary>
        /// Identifies the CandelstickStrokeWidth dependency property.
        /// </summary>
        public static readonly DependencyProperty CandelstickStrokeWidthProperty = DependencyProperty.Register(
            "CandelstickStrokeWidth",
            typeof(double),
            typeof(CandleStickPointMarker),
            new UIPropertyMetadata(1.0));

        /// <summary>
        /// Gets/sets Width parameter of Middle line of  candlestick.
        /// </summary>
        public double CandelstickStrokeWidth
        {
            // Pen width for both the body outline and the wicks.
            get { return (double)GetValue(CandelstickStrokeWidthProperty); }
            set { SetValue(CandelstickStrokeWidthProperty, value); }
        }
        #endregion

        #region WhiteCandleFill property
        /// <summary>
        /// Identifies the WhiteCandleFill dependency property.
        /// </summary>
        public static readonly DependencyProperty WhiteCandleFillProperty =
            DependencyProperty.Register(
              "WhiteCandleFill",
              typeof(Brush),
              typeof(CandleStickPointMarker),
              new UIPropertyMetadata(Brushes.White));

          
        /// <summary>
        /// Gets/sets Fill color of  candlestick (when close > open).
        /// </summary>
        public Brush WhiteCandleFill {
            // The White brushes are used when the point's value is above Open. The Black ones are
            // used when it is at or below Open, so equal values draw black.
            get { return (Brush)GetValue(WhiteCandleFillProperty); }
            set { SetValue(WhiteCandleFillProperty, value); }
        }
        #endregion

        #region WhiteCandleStroke property
        /// <summary>
        /// Identifies the WhiteCandleStroke dependency property.
        /// </summary>
        public static readonly DependencyProperty WhiteCandleStrokeProperty =
            DependencyProperty.Register(
              "WhiteCandleStroke",
              typeof(Brush),
              typeof(CandleStickPointMarker),
              new UIPropertyMetadata(Brushes.DarkGray));
  

        /// <summary>
        /// Gets/sets Stroke color of  candlestick (when close > open).
        /// </summary>
        public Brush WhiteCandleStroke {
            get { return (Brush)GetValue(WhiteCandleStrokeProperty); }
            set { SetValue(WhiteCandleStrokeProperty, value); }
        }
        #endregion

        #region BlackCandleFill property
        /// <summary>
        /// Identifies the BlackCandleFill dependency property.
        /// </summary>
        public static readonly DependencyProperty BlackCandleFillProperty =
            DependencyProperty.Register(
              "BlackCandleFill",
              typeof(Brush),
              typeof(CandleStickPointMarker),
              new UIPropertyMetadata(Brushes.Black));

        /// <summary>
        /// Gets/sets Fill color of  candlestick (when close less then open).
        /// </summary>
        public Brush BlackCandleFill {
            get { return (Brush)GetValue(BlackCandleFillProperty); }
            set { SetValue(BlackCandleFillProperty, value); }
        }
        #endregion

        #region BlackCandleStroke property
        /// <summary>
        /// Identifies the BlackCandleStroke dependency property.
        /// </summary>
        public static readonly DependencyProperty BlackCandleStrokeProperty =
            DependencyProperty.Register(
              "BlackCandleStroke",
              typeof(Brush),
              typeof(CandleStickPointMarker),
              new UIPropertyMetadata(Brushes.Gray));

        /// <summary>
        /// Gets/sets Stroke color of  candlestick (when close less then open).
        /// </summary>
        public Brush BlackCandleStroke {
            get { return (Brush)GetValue(BlackCandleStrokeProperty); }
            set { SetValue(BlackCandleStrokeProperty, value); }
        }
        #endregion  
		
        #region High property
        /// <summary>
        /// Identifies the High dependency property.
        /// </summary>
        public static readonly DependencyProperty HighProperty = DependencyProperty.Register(
            "High",
            typeof(double),
            typeof(CandleStickPointMarker),
            new UIPropertyMetadata(0.0));

        /// <summary>
        /// Gets/sets High parameter of candlestick.
        /// </summary>
        public double High {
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
            typeof(CandleStickPointMarker),
            new UIPropertyMetadata(0.0));

        /// <summary>
        /// Gets/sets Low parameter of candlestick.
        /// </summary>
        public double Low {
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
            typeof(CandleStickPointMarker),
            new UIPropertyMetadata(0.0));

        /// <summary>
        /// Gets/sets Open parameter of candlestick.
        /// </summary>
        public double Open {
            get { return (double)GetValue(OpenProperty); }
            set { SetValue(OpenProperty, value); }
        }
        #endregion

        #region ChartType property

        /// <summary>
        /// Identifies the ChartType dependency property.
        /// </summary>
        public static readonly DependencyProperty ChartTypeProperty =
            DependencyProperty.Register(
            "ChartType",
            typeof(string),
            typeof(CandleStickPointMarker),
            new UIPropertyMetadata("Candlestick"));

        /// <summary>
        /// Gets/sets chart type of the marker ("Candlestick" or a bar).
        /// </summary>
        public string ChartType
        {
            // Compared case-sensitively with "Candlestick". Any other string, null included, draws
            // the bar form.
            get { return (string)GetValue(ChartTypeProperty); }
            set { SetValue(ChartTypeProperty, value); }
        }
        #endregion
        /// <summary>
        ///  Coordinate transform for this marker
        /// </summary>
        public CoordinateTransform Transform { get; set; }

        /// <summary>
        /// Only Y goes through Transform, which must be set before Render. The given screen X keeps
        /// all parts in one column.
        /// </summary>
        private Point GetScreenPoint(double Open, double screenX)
        {
            Point po = new Point(0, Open);
            return new Point(screenX, Transform.DataToScreen(po).Y);
        }
        /// <summary>
        /// Getting, preparing all needed elements for drawing marker
        /// </summary>
        /// <param name="dc"></param>
        /// <param name="screenPoint"></param>
        public override void Render(DrawingContext dc, Point screenPoint)
        {
            Point open = GetScreenPoint(Open, screenPoint.X);
            Point hig = GetScreenPoint(High, screenPoint.X);
            Point low = GetScreenPoint(Low, screenPoint.X);
           
            // The point's own value is the close. It is mapped back to data units so it can be
            // compared with Open.
            double yValuePoint = Transform.ScreenToData(screenPoint).Y;
            Pen pen;
            double highablen,lowablen;

            if (ChartType == "Candlestick")
            {
                // Falling or flat candle. Equal values land here and give a body of zero height.
                if (Open >= yValuePoint)
                {
                    pen = new Pen(BlackCandleStroke, CandelstickStrokeWidth);
                    // Body height is the screen distance from Open down to the close. Screen Y
                    // grows downward, so with Open at Y 40 and the close at Y 70 the body starts
                    // at 40 with height 30. This assumes higher values map to smaller screen Y;
                    // otherwise the height is negative and the Rect constructor throws
                    // ArgumentException.
                    highablen = -open.Y + screenPoint.Y;
                    dc.DrawRectangle(BlackCandleFill, pen, new Rect(screenPoint.X - CandelstickWidth / 2, open.Y, CandelstickWidth, highablen));
                    // The lower wick runs from Low to the close at the body's bottom. The upper
                    // wick runs from High to Open at its top.
                    dc.DrawLine(pen, low, screenPoint);
                    dc.DrawLine(pen, hig, open);
                }
                else
                {
                    pen = new Pen(WhiteCandleStroke, CandelstickStrokeWidth);
                    // Rising candle: the close lies above Open on screen, so the body starts at
                    // the close and runs down to Open. A close at Y 40 and Open at Y 70 give
                    // height 30.
                    lowablen = open.Y - screenPoint.Y;
                    dc.DrawRectangle(WhiteCandleFill, pen, new Rect(screenPoint.X - CandelstickWidth / 2, screenPoint.Y, CandelstickWidth, lowablen));
                    // The wicks swap ends here: Low joins Open at the bottom, and High joins the
                    // close at the top.
                    dc.DrawLine(pen, low, open);
                    dc.DrawLine(pen, hig, screenPoint);
                }
            }
            else
            {
                // Any other ChartType draws the same OHLC bar as BarChartPointMarker, with a fixed
                // black pen and 4-unit ticks. The candle brushes and widths are not used.
                Pen pen2 = new Pen(Brushes.Black, 1);
                dc.DrawLine(pen2, hig, low);
                dc.DrawLine(pen2, new Point(open.X - 4, open.Y), open);
                dc.DrawLine(pen2, new Point(screenPoint.X + 4, screenPoint.Y), screenPoint);
            }
        }
    }
}
