/*
 * Places four draggable DynamicPoint markers at the corners of a 30 by 20 box whose top-left
 * corner is the given position, and adds them to the plotter. When any marker moves, some of the
 * others are realigned with it. NormalColor applies one brush to every marker's ellipse, rectangle
 * and foreground.
 */
using System.Windows.Media;
using System.Windows;
using System.ComponentModel;

namespace Microsoft.Research.DynamicDataDisplay.DynamicObjects {
    public class DynamicLabel: DynamicObject , INotifyPropertyChanged {
        private DynamicPoint _point1;
        private DynamicPoint _point2;
        private DynamicPoint _point3;
        private DynamicPoint _point4;
        private Charts.Segment _line1;
        private Charts.Segment _line2;
        private Charts.Segment _line3;
        private Charts.Segment _line4;
        private Brush _normalColor;

        public Point Position {
            get;
            set;
        }
        public int ID {
            get;
            set;
        }

        public Brush NormalColor {
            get {
                return _normalColor;
            }
            set {
                _normalColor = value;
                SetColor();
            }
        }

        /// <summary>
        /// Position and ChPlotter must be assigned before Create, because Create reads the first
        /// and adds the markers to the second.
        /// </summary>
        public DynamicLabel( ChartPlotter cp, Point pos ) {
            Position = pos;
            ChPlotter = cp;
            Create();
        }

        /// <summary>
        /// Example: a position of (10, 5) gives markers at (10, 5), (40, 5), (10, 25) and (40, 25).
        /// Every marker reports its moves to PointPositionChanged.
        /// </summary>
        private void Create() {
            double x = Position.X;
            double y = Position.Y;
            _point1 = new DynamicPoint( Position );
            _point1.PositionChanged += PointPositionChanged;
            _point2 = new DynamicPoint( new Point(x + 30, y) );
            _point2.PositionChanged += PointPositionChanged;
            _point3 = new DynamicPoint( new Point( x, y + 20 ) );
            _point3.PositionChanged += PointPositionChanged;
            _point4 = new DynamicPoint( new Point( x + 30, y + 20 ) );
            _point4.PositionChanged += PointPositionChanged;

            ChPlotter.Children.AddMany( _point1, _point2, _point3, _point4 );
        }

        /// <summary>
        /// Whichever marker moved, the second marker takes its Y. The third marker takes its X
        /// together with the second marker's new Y. The first and fourth markers are not touched
        /// here.
        /// </summary>
        private void PointPositionChanged( object sender, Charts.PositionChangedEventArgs e ) {
            DynamicPoint sPoint = ( DynamicPoint )sender;
            double x = sPoint.Position.X;
            double y = sPoint.Position.Y;
            _point2.Position = new Point( _point2.Position.X, y );
            _point3.Position = new Point( x, _point2.Position.Y );
        }

        /// <summary>
        /// Called from the NormalColor setter. It reaches into each marker's _ell and _rect, so the
        /// markers built by Create must already exist.
        /// </summary>
        private void SetColor() {
            _point1._ell.Stroke = _normalColor;
            _point1._rect.Stroke = _normalColor;
            _point1.Foreground = _normalColor;
            _point2._ell.Stroke = _normalColor;
            _point2._rect.Stroke = _normalColor;
            _point2.Foreground = _normalColor;
            _point3._ell.Stroke = _normalColor;
            _point3._rect.Stroke = _normalColor;
            _point3.Foreground = _normalColor;
            _point4._ell.Stroke = _normalColor;
            _point4._rect.Stroke = _normalColor;
            _point4.Foreground = _normalColor;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
