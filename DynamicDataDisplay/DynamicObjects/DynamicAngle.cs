/*
 * Draws and edits an angle on a ChartPlotter from four draggable handles, two segments joining
 * them in pairs, a translucent polygon filling the wedge between the segments, and a label showing
 * the measured angle. Construction puts all four handles on one data point. While the user drags,
 * OnCurrPointPositionChanged fans the second and fourth handles out around the cursor, and
 * FinalizeAngle then drops the white helper segment and shows the label. Handle moves, polygon
 * drags and MatchPoints rescaling all end in OnPositionChanged. It re-fits the segments and
 * polygon to the handles, recomputes the angle, places the label and republishes the coordinate
 * properties through PropertyChanged. Hover handlers on handles, segments and polygon show or hide
 * the handles.
 */
using System.Windows;
using Microsoft.Research.DynamicDataDisplay.Charts.Shapes;
using Microsoft.Research.DynamicDataDisplay.Components;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.Charts;
using System.Windows.Input;
using System;
using System.ComponentModel;

namespace Microsoft.Research.DynamicDataDisplay.DynamicObjects
{
    /// <summary>
    /// Angle is a dynamic object drawn in ChartPlotter. 
    /// It consists of four dynamic points, two segments and other stuff. 
    /// Due to observed objects pattern with INotifyPropertyChanged realization and heavy formatting. 
    /// </summary>
    public class DynamicAngle : DynamicObject, IDisposable, INotifyPropertyChanged
    {
        #region Private fields

        private const double _Angle = 15; // Angle to rotate a point (in degrees)
        /// <summary>
        /// Used only to turn the normalized degree value into Radians in OnPositionChanged.
        /// </summary>
        private const double _Pi = 3.1415926535;

        // Points of the angle. The first two relate to one segment, the second - to the second segment.
        private DynamicPoint _point1, _point2, _point3, _point4;

        // Label to place angle value inside. Supports drag and drop behaviours.
        private DraggableLabel _dlb;

        // Two segments composes an angle
        private Segment _line1, _line2;

        // Auxiliary lines to form an angle (segments are already declared but this is for "interactivity" purpose)
        private Segment _auxLine;

        // Some data to be stored here
        private string _objName;
        /// <summary>
        /// OnPositionChanged first fills _degrees with the raw measured angle, then replaces it
        /// with the normalized value in the 0 to 180 range.
        /// </summary>
        private double _degrees, _radians;
        private Brush _normalColor;
        /// <summary>
        /// Start location in data coordinates; Init places all four handles here, so changing it
        /// after construction moves nothing.
        /// </summary>
        private Point _position;
        private int _ID;

        #endregion

        /// <summary>
        /// This construction is used by Edit Object Data dialog
        /// </summary>
        public Point Position
        {
            // Read by Init when the handles are created; later writes only change the stored
            // value.
            get { return _position; }
            set { _position = value; }
        }

        public int ID
        {
            // Plain storage; nothing in this class reads it.
            get { return _ID; }
            set { _ID = value; }
        }
        
        /// <summary>
        /// ChPlotter and Position must both be set before Init, because Init creates the handles at
        /// Position and adds every part to ChPlotter.Children.
        /// </summary>
        public DynamicAngle(ChartPlotter cp, Point p)
        {
            // Construct angle based on chartplotter and the first point location
            ChPlotter = cp;
            Position = p;
            Init();
        }

        /// <summary>
        /// Bold the lines when focused
        /// </summary>
        public override void HighLight(bool hl)
        {
            // Thickness 2 marks the focused state and 1 is the normal width; only the two segments
            // change, not the handles.
            if (hl)
            {
                _line1.StrokeThickness = 2;
                _line2.StrokeThickness = 2;
            }
            else
            {
                _line1.StrokeThickness = 1;
                _line2.StrokeThickness = 1;
            }
        }

        #region Angle properties

        public string ObjName
        {
            get { return _objName; }
            set
            {
                _objName = value;
                OnPropertyChanged("ObjName");
            }
        }

        public double Degrees
        {
            // The setter only stores the value and raises the notification; it does not move any
            // handle, so the angle on screen and the stored value can differ until the next
            // OnPositionChanged.
            get { return _degrees; }
            set
            {
                _degrees = value;
                OnPropertyChanged("Degrees");
            }
        }

        public double Radians
        {
            // Stored at full precision but read back rounded to four decimals, for example
            // 1.5707963 reads as 1.5708.
            get { return Math.Round(_radians, 4); }
            set
            {
                _radians = value;
                OnPropertyChanged("Radians");
            }
        }

        public double StartX1
        {
            // The getter rounds to four decimals, and the setter moves the handle itself, keeping
            // the other coordinate. The same holds for the seven properties below, which map
            // StartX1/StartY1 to _point1, EndX1/EndY1 to _point2, StartX2/StartY2 to _point3 and
            // EndX2/EndY2 to _point4.
            get { return Math.Round(_point1.Position.X, 4); }
            set
            {
                _point1.Position = new Point(value, _point1.Position.Y);
                OnPropertyChanged("StartX1");
            }
        }

        public double StartY1
        {
            get { return Math.Round(_point1.Position.Y, 4); }
            set
            {
                _point1.Position = new Point(_point1.Position.X, value);
                OnPropertyChanged("StartY1");
            }
        }

        public double EndX1
        {
            get { return Math.Round(_point2.Position.X, 4); }
            set
            {
                _point2.Position = new Point(value, _point2.Position.Y);
                OnPropertyChanged("EndX1");
            }
        }

        public double EndY1
        {
            get { return Math.Round(_point2.Position.Y, 4); }
            set
            {
                _point2.Position = new Point(_point2.Position.X, value);
                OnPropertyChanged("EndY1");
            }
        }

        public double StartX2
        {
            get { return Math.Round(_point3.Position.X, 4); }
            set
            {
                _point3.Position = new Point(value, _point3.Position.Y);
                OnPropertyChanged("StartX2");
            }
        }

        public double StartY2
        {
            get { return Math.Round(_point3.Position.Y, 4); }
            set
            {
                _point3.Position = new Point(_point3.Position.X, value);
                OnPropertyChanged("StartY2");
            }
        }

        public double EndX2
        {
            get { return Math.Round(_point4.Position.X, 4); }
            set
            {
                _point4.Position = new Point(value, _point4.Position.Y);
                OnPropertyChanged("EndX2");
            }
        }

        public double EndY2
        {
            get { return Math.Round(_point4.Position.Y, 4); }
            set
            {
                _point4.Position = new Point(_point4.Position.X, value);
                OnPropertyChanged("EndY2");
            }
        }

        public Brush NormalColor
        {
            get
            {
                return _normalColor;
            }
            set
            {
                // Unlike the other properties, this raises no PropertyChanged; it repaints every
                // part at once through SetColor.
                _normalColor = value;
                SetColor();
            }
        }

        #endregion

        /// <summary>
        /// Applies _normalColor to the outline and foreground of each handle, to both segments and
        /// to the polygon fill. It dereferences every part, so it works only while Init has created
        /// them and Dispose has not cleared them.
        /// </summary>
        void SetColor()
        {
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
            _line1.Stroke = _normalColor;
            _line2.Stroke = _normalColor; 
            VPolygon.Fill = _normalColor;
        }

        void Init()
        {
            #region Declaration
            // All four handles start on the same point; the drawing phase then spreads out the
            // second and fourth handles, while the third stays at the start until it is dragged.
            _point1 = new DynamicPoint(Position);
            _point1.PositionChanged += new EventHandler<PositionChangedEventArgs>(Point1PositionChanged);
            _point1.MouseEnter += new MouseEventHandler(Point1MouseEnter);
            _point1.MouseLeave += new MouseEventHandler(Point1MouseLeave);

            _point2 = new DynamicPoint(Position);
            _point2.PositionChanged += new EventHandler<PositionChangedEventArgs>(Point2PositionChanged);
            _point2.MouseEnter += new MouseEventHandler(Point2MouseEnter);
            _point2.MouseLeave += new MouseEventHandler(Point2MouseLeave);

            _point3 = new DynamicPoint(Position);
            _point3.PositionChanged += new EventHandler<PositionChangedEventArgs>(Point3PositionChanged);
            _point3.MouseEnter += new MouseEventHandler(Point3MouseEnter);
            _point3.MouseLeave += new MouseEventHandler(Point3MouseLeave);

            _point4 = new DynamicPoint(Position);
            _point4.PositionChanged += new EventHandler<PositionChangedEventArgs>(Point4PositionChanged);
            _point4.MouseEnter += new MouseEventHandler(Point4MouseEnter);
            _point4.MouseLeave += new MouseEventHandler(Point4MouseLeave);

            _dlb = new DraggableLabel();
            // Kept hidden while the angle is being drawn; FinalizeAngle makes it visible.
            _dlb.Visibility = Visibility.Collapsed;

            VPolygon = new ViewportPolygon();
            VPolygon.MouseLeftButtonDown += new MouseButtonEventHandler(VppMouseLeftButtonDown);
            VPolygon.MouseLeftButtonUp += new MouseButtonEventHandler(VppMouseLeftButtonUp);
            VPolygon.MouseMove += new MouseEventHandler(VppMouseMove);
            VPolygon.MouseEnter += new MouseEventHandler(VppMouseEnter);
            VPolygon.MouseLeave += new MouseEventHandler(VppMouseLeave);
            // Low opacity and no outline let the polygon act as a faint clickable area over the
            // wedge rather than hide the chart.
            VPolygon.Opacity = 0.2;
            VPolygon.Stroke = null;

            PointCollection vppPoints = new PointCollection();
            // Order 4, 3, 1, 2 walks from the end of segment 2 back to its start, then out along
            // segment 1, giving a quadrilateral that fills the wedge. MatchPolygon writes the same
            // indices, so this collection must keep exactly four entries.
            vppPoints.Add(_point4.Position);
            vppPoints.Add(_point3.Position);
            vppPoints.Add(_point1.Position);
            vppPoints.Add(_point2.Position);
            VPolygon.Points = vppPoints;

            // _normalColor has not been assigned yet at this point, so the segments get their real
            // colour only when SetColor runs.
            _line1 = new Segment(_point1.Position, _point2.Position)
            {
                Stroke = _normalColor
            };

            _line2 = new Segment(_point3.Position, _point4.Position)
            {
                Stroke = _normalColor
            };

            _line1.MouseEnter += new MouseEventHandler(Line1MouseEnter);
            _line2.MouseEnter += new MouseEventHandler(Line2MouseEnter);
            _line1.MouseLeave += new MouseEventHandler(Line1MouseLeave);
            _line2.MouseLeave += new MouseEventHandler(Line2MouseLeave);

            // A faint white guide from the third handle to the cursor, visible only while the
            // angle is being drawn.
            _auxLine = new Segment(_point3.Position, _point4.Position)
            {
                Stroke = Brushes.White,
                StrokeThickness = 1,
                Opacity = 0.2
            };

            #endregion

            // Unlike Load, this also adds _auxLine, because the guide is needed only in the
            // drawing phase.
            ChPlotter.Children.AddMany(_point1, _point2, _point3, _point4, _dlb, VPolygon, _line1, _line2, _auxLine);
        }

        /// <summary>
        /// The angle is completed. Add it to semi-dynamic list in the Plotter and update all of its attributes.
        /// </summary>
        public void FinalizeAngle()
        {

            // Copies the segments' current end points back onto handles 2 and 4 so that the
            // handles and segments agree once the guide is gone.
            _point2.Position = _line1.EndPoint;
            _point4.Position = _line2.EndPoint;
            SetColor();   
 
            // The guide is removed from the plotter and then set to null, so Load never re-adds
            // it.
            ChPlotter.Children.Remove(_auxLine);

            _dlb.Visibility = Visibility.Visible;
            // Because dlb overlaps points at random
            ShowPoints(false);

            _auxLine = null;

            // Further there will be some ability to shape angle by it's own anchor points
            Finalized = true;
        }

        /// <summary>
        /// Update attributes and draw angle in movable flow.
        /// </summary>
        /// <param name="pt"></param>
        /// 
        /// <remarks>
        /// PAY ATTENTION: the method shows collision when point goes over the segment.
        /// It is suggested that there is no compulsion to rotate an angle for more than 180 degrees.
        /// </remarks>
        public void OnCurrPointPositionChanged(Point pt)
        {
            // Get the first point location for rotating purpose, others are needless
            Point center = ChPlotter.Transform.DataToScreen(_point1.Position);

            // Both segments start at the first handle, so the angle's vertex stays on the first
            // point while the cursor moves.
            _line2.StartPoint = _line1.StartPoint = _point1.Position;
            // Everything first snaps to the cursor, and the two rotations below then split handles
            // 2 and 4 apart from it.
            _point2.Position = _point4.Position = _line2.EndPoint = _line1.EndPoint = pt;

            // Create transformations
            RotateTransform rt1 = new RotateTransform(_Angle, center.X, center.Y);
            // Equal and opposite 15-degree turns about the first handle's screen location spread
            // the two arms symmetrically about the direction to the cursor, about 30 degrees
            // apart. This is why center is taken in screen rather than data coordinates.
            RotateTransform rt2 = new RotateTransform(-_Angle, center.X, center.Y);

            // Rotate points
            _point2.Position = MathHelperX.GetTransformedPoint(ChPlotter, _point2.Position, rt1);
            // Each assignment replaces a handle's position, so the handle's PositionChanged
            // handler can re-run OnPositionChanged with the rotated arms.
            _point4.Position = MathHelperX.GetTransformedPoint(ChPlotter, _point4.Position, rt2);

            // Only the guide follows the raw cursor, so it shows the pointer direction between the
            // two rotated arms.
            _auxLine.EndPoint = pt;

        }

        #region VPolygon events

        void VppMouseEnter(object sender, MouseEventArgs e)
        {
            // Before finalizing, the polygon does not react to hover, so the handles are not
            // toggled during drawing.
            if (this.Finalized)
            {
                _dlb.SetMask(true);
                ShowPoints(true);
            }
        }

        void VppMouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving the polygon always cancels a drag, so a drag never stays armed after the
            // pointer has left.
            if (this.Dragging)
                this.Dragging = false;

            if (this.Finalized)
            {
                _dlb.SetMask(false);
                ShowPoints(false);
            }
        }

        void VppMouseMove(object sender, MouseEventArgs e)
        {
            if (this.Dragging)
            {
                // The cursor is converted to data coordinates so that the offset matches the units
                // of the handle positions.
                Point p = ChPlotter.Transform.ScreenToData(e.GetPosition(ChPlotter));
                // dy holds the X difference and dx the Y difference. Subtracting them moves each
                // handle by the same amount as the mouse. For example, with MouseDown (5,5) and p
                // (6,4), dy = -1 and dx = 1, so every handle shifts by (+1,-1).
                double dy = MouseDown.X - p.X;
                double dx = MouseDown.Y - p.Y;

                _point1.Position = new Point(_point1.Position.X - dy, _point1.Position.Y - dx); 
                _point2.Position = new Point(_point2.Position.X - dy, _point2.Position.Y - dx);
                _point3.Position = new Point(_point3.Position.X - dy, _point3.Position.Y - dx);
                _point4.Position = new Point(_point4.Position.X - dy, _point4.Position.Y - dx);

                // Called explicitly after all four moves so that segments, polygon, label and
                // properties end up consistent with the fully shifted handles.
                OnPositionChanged();

                // Resetting the reference point makes each move event apply only the step since
                // the previous one, not the total since the press.
                MouseDown = p;
            }
        }

        void VppMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Dragging = false;
            // Handles were hidden during the drag and reappear when it ends.
            ShowPoints(true);
            if (VPolygon.IsMouseCaptured)
                VPolygon.ReleaseMouseCapture();
        }

        void VppMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MouseDown = ChPlotter.Transform.ScreenToData(e.GetPosition(ChPlotter));
            Dragging = true;
            ShowPoints(false);
            // Capturing keeps move events coming to the polygon even if the pointer outruns it
            // during a fast drag; the button-up handler releases the capture.
            VPolygon.CaptureMouse();
        }

        #endregion

        #region Lines events

        private void Line2MouseLeave(object sender, MouseEventArgs e)
        {
            // Hovering over either segment or any handle shows all four handles, and leaving hides
            // them again.
            ShowPoints(false);
        }

        private void Line1MouseLeave(object sender, MouseEventArgs e)
        {
            ShowPoints(false);
        }

        private void Line2MouseEnter(object sender, MouseEventArgs e)
        {
            ShowPoints(true);
        }

        private void Line1MouseEnter(object sender, MouseEventArgs e)
        {
            ShowPoints(true);
        }
        #endregion

        #region Points events
        
        void Point4MouseLeave(object sender, MouseEventArgs e)
        {
            ShowPoints(false);
        }

        void Point4MouseEnter(object sender, MouseEventArgs e)
        {
            ShowPoints(true);
        }

        void Point3MouseLeave(object sender, MouseEventArgs e)
        {
            ShowPoints(false);
        }

        void Point3MouseEnter(object sender, MouseEventArgs e)
        {
            ShowPoints(true);
        }

        void Point2MouseLeave(object sender, MouseEventArgs e)
        {
            ShowPoints(false);
        }

        void Point2MouseEnter(object sender, MouseEventArgs e)
        {
            ShowPoints(true);
        }

        void Point1MouseLeave(object sender, MouseEventArgs e)
        {
            ShowPoints(false);
        }

        void Point1MouseEnter(object sender, MouseEventArgs e)
        {
            ShowPoints(true);
        }

        void OnPositionChanged()
        {
            // Angle in degrees
            _degrees = MathHelperX.GetAngle(_point1.Position, _point2.Position, _point3.Position, _point4.Position, true);

            // Segments and polygon must follow the handles before the label position and stored
            // values are read from them.
            MatchLines();
            MatchPolygon();

            // Default label position
            _dlb.OwnerPoint = MathHelperX.GetDistance(_point1.Position, _point3.Position) > MathHelperX.GetDistance(_point2.Position, _point4.Position) ?
                MathHelperX.GetLineCenter(_point1.Position, _point3.Position) : MathHelperX.GetLineCenter(_point2.Position, _point4.Position);
            _dlb.OwnerObject = this;

            // Match position of label if it should be fixed to an object
            if (_dlb.BindToObject)
                _dlb.Position = _dlb.OwnerPoint;

            // Normalize angle (there is no need to rotate an angle for more than 180 degrees)
            _degrees = Math.Abs(Math.Round(_degrees, 2));
            // For example, a raw value of -250.456 rounds to -250.46, becomes 250.46 as an
            // absolute value, and is then folded to 360 - 250.46 = 109.54.
            if (_degrees > 180) _degrees = 360 - _degrees;

            // Set label value
            _dlb.SetLabel(_degrees + " degrees");

            #region Storing data
            // Line #1
            StartX1 = _line1.StartPoint.X;
            // Each coordinate setter assigns the value back to a handle's position. Because
            // MatchLines has just copied the handles into the segments, these writes carry the
            // same values and serve mainly to raise PropertyChanged for bound dialogs.
            StartY1 = _line1.StartPoint.Y;
            EndX1 = _line1.EndPoint.X;
            EndY1 = _line1.EndPoint.Y;

            // Line #2
            StartX2 = _line2.StartPoint.X;
            StartY2 = _line2.StartPoint.Y;
            EndX2 = _line2.EndPoint.X;
            EndY2 = _line2.EndPoint.Y;

            // General attributes
            Degrees = _degrees;
            // For example, 90 degrees gives about 1.5708 radians, the value Radians reports after
            // rounding.
            Radians = _degrees * (_Pi / 180);

            #endregion
        }

        void MatchPolygon()
        {
            // Indexing assumes the four-entry collection built in Init; the order must match Init
            // so the polygon keeps tracing the wedge.
            VPolygon.Points[0] = _point4.Position;
            VPolygon.Points[1] = _point3.Position;
            VPolygon.Points[2] = _point1.Position;
            VPolygon.Points[3] = _point2.Position;
        }


        void MatchLines()
        {
            // Segment 1 always joins handles 1 and 2, and segment 2 joins handles 3 and 4.
            _line1.StartPoint = _point1.Position;
            _line1.EndPoint = _point2.Position;
            _line2.StartPoint = _point3.Position;
            _line2.EndPoint = _point4.Position;
        }

        #endregion

        void Point4PositionChanged(object sender, PositionChangedEventArgs e)
        {
            // Any single handle moving, whether dragged directly or set through a property,
            // triggers a full recomputation.
            OnPositionChanged();
        }

        void Point3PositionChanged(object sender, PositionChangedEventArgs e)
        {
            OnPositionChanged();
        }

        void Point2PositionChanged(object sender, PositionChangedEventArgs e)
        {
            OnPositionChanged();
        }

        void Point1PositionChanged(object sender, PositionChangedEventArgs e)
        {
            OnPositionChanged();
        }

        public void MatchPoints(double ratio)
        {
            // Change label relative position
            if (!_dlb.BindToObject)
            {
                // A free-floating label is scaled with the handles, for example (3,4) becomes
                // (6,8) for a ratio of 2. A label bound to the object is instead re-placed by
                // OnPositionChanged.
                Point tmp_pt = _dlb.Position;
                tmp_pt.X *= ratio;
                tmp_pt.Y *= ratio;
                _dlb.Position = tmp_pt;
            }

            // All four handle coordinates are multiplied by ratio about the data origin, not about
            // the angle's own vertex.
            Point pt = new Point();

            // line #1
            pt.X = _point1.Position.X * ratio;
            pt.Y = _point1.Position.Y * ratio;
            _point1.Position = pt;
            pt.X = _point2.Position.X * ratio;
            pt.Y = _point2.Position.Y * ratio;
            _point2.Position = pt;

            // line #2
            pt.X = _point3.Position.X * ratio;
            pt.Y = _point3.Position.Y * ratio;
            _point3.Position = pt;
            pt.X = _point4.Position.X * ratio;
            pt.Y = _point4.Position.Y * ratio;
            _point4.Position = pt;
            // Each handle assignment above may already trigger updates part-way through the
            // scaling, so this final call guarantees a consistent state once all four are scaled.
            OnPositionChanged(); // Update all stuff due to new position
        }

        void ShowPoints(bool show)
        {
            // Collapsed takes the handles out of layout and hit testing, so hidden handles cannot
            // be grabbed.
            _point1.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            _point2.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            _point3.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            _point4.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // Raises nothing when no handler is attached.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Reusable methods

        /// <summary>
        /// Use this to add the object to a plotter
        /// </summary>
        public void Load()
        {
            // Re-adds every visible part after Unload. The helper guide is left out because it
            // belongs only to the drawing phase.
            ChPlotter.Children.Add(_point1);
            ChPlotter.Children.Add(_point2);
            ChPlotter.Children.Add(_point3);
            ChPlotter.Children.Add(_point4);
            ChPlotter.Children.Add(_dlb);
            ChPlotter.Children.Add(VPolygon);
            ChPlotter.Children.Add(_line1);
            ChPlotter.Children.Add(_line2);
        }

        /// <summary>
        /// Use this to remove the object from a plotter
        /// </summary>
        public void Unload()
        {
            // Only detaches the parts from the plotter; they stay referenced, so Load can put the
            // same angle back.
            ChPlotter.Children.Remove(_point1);
            ChPlotter.Children.Remove(_point2);
            ChPlotter.Children.Remove(_point3);
            ChPlotter.Children.Remove(_point4);
            ChPlotter.Children.Remove(_dlb);
            ChPlotter.Children.Remove(VPolygon);
            ChPlotter.Children.Remove(_line1);
            ChPlotter.Children.Remove(_line2);
            ChPlotter.Children.Remove(_auxLine);
        }

        /// <summary>
        /// Use this to destroy the object. The object (and only the object) will removed from the memory.
        /// </summary>
        public void Dispose()
        {
            // Detaches the parts and then drops every reference. After this, any method that
            // touches the parts will fail, so the object must not be reused.
            ChPlotter.Children.Remove(_point1);
            ChPlotter.Children.Remove(_point2);
            ChPlotter.Children.Remove(_point3);
            ChPlotter.Children.Remove(_point4);
            ChPlotter.Children.Remove(_dlb);
            ChPlotter.Children.Remove(VPolygon);
            ChPlotter.Children.Remove(_line1);
            ChPlotter.Children.Remove(_line2);
            ChPlotter.Children.Remove(_auxLine);
            _point1 = null;
            _point2 = null;
            _point3 = null;
            _point4 = null;
            _dlb = null;
            VPolygon = null;
            _line1 = null;
            _line2 = null;
            _auxLine = null;
        }


        #endregion

    }

}
