/*
 * Shows a measured line on a ChartPlotter, built from two draggable end points, a segment and a
 * draggable length label. The constructor creates the four elements, wires their events and adds
 * them to the plotter. When either point raises PositionChanged, the segment is updated, Length is
 * recomputed and the label text is rewritten; the end point also carries a bound label with it.
 * While drawing is unfinished (Finalized false), the end handler shows the line solid and thicker
 * when the two points share an integer X or Y, and dashed otherwise. Setters raise PropertyChanged
 * for coordinates, length, name and units.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Microsoft.Research.DynamicDataDisplay.Charts;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.Charts.Shapes;
using System.ComponentModel;
using Components;

namespace Microsoft.Research.DynamicDataDisplay.DynamicObjects
{
    public class DynamicLine : DynamicObject, IDisposable, INotifyPropertyChanged
    {
        private DynamicPoint _startPoint;
        private DynamicPoint _endPoint;
        private Segment _line;
        /// <summary>
        /// Shows Length and Units; it receives this line as OwnerObject, so its bind item goes into
        /// this plotter's context menu.
        /// </summary>
        private DraggableLabel _dlb;
        /// <summary>
        /// Cached distance between the points; LineMouseEnter writes it directly, without raising
        /// PropertyChanged.
        /// </summary>
        private double _length;
        private string _units;

        private string _objName;
        /// <summary>
        /// Toggled by clicking the segment or set through HighLight; while true, LineMouseLeave
        /// keeps the thicker stroke.
        /// </summary>
        private bool _highlighted;
        public int ID { get; set; }

        private Brush _normalColor;
        /// <summary>
        /// Until this is assigned, the brush is null and the segment and points get no stroke color
        /// from SetProperties.
        /// </summary>
        public Brush NormalColor
        {
            get { return _normalColor; }
            set
            {
                _normalColor = value;
                SetProperties();
            }
        }

        public string Units
        {
            get { return _units; }
            set
            {
                _units = value;               
                OnPropertyChanged("Units");
            }
        }

        public double Length
        {
            get { return _length; }
            set
            {
                _length = value;               
                OnPropertyChanged("Length");
            }
        }

        public string ObjName
        {
            get { return _objName; }
            set
            {
                _objName = value;               
                OnPropertyChanged("ObjName");
            }
        }

        /// <summary>
        /// Only the getter rounds, to four decimals (1.234567 reads as 1.2346); the stored position
        /// keeps full precision. The setter builds a new point that keeps the other coordinate.
        /// </summary>
        public double StartX
        {
            get { return Math.Round(_startPoint.Position.X, 4); }
            set
            {
                this.StartPoint = new Point(value, _startPoint.Position.Y);              
                OnPropertyChanged("StartX");
            }
        }

        public double StartY
        {
            get { return Math.Round(_startPoint.Position.Y, 4); }
            set
            {
                this.StartPoint = new Point(_startPoint.Position.X, value);                
                OnPropertyChanged("StartY");
            }
        }

        public double EndX
        {
            get { return Math.Round(_endPoint.Position.X, 4); }
            set
            {
                this.EndPoint = new Point(value, _endPoint.Position.Y);               
                OnPropertyChanged("EndX");
            }
        }

        public double EndY
        {
            get { return Math.Round(_endPoint.Position.Y, 4); }
            set
            {
                this.EndPoint = new Point(_endPoint.Position.X, value);                
                OnPropertyChanged("EndY");
            }
        }

        /// <summary>
        /// Reads and writes the start point's Position directly and raises no PropertyChanged of
        /// its own.
        /// </summary>
        public Point StartPoint
        {
            get { return _startPoint.Position; }
            set { _startPoint.Position = value; }
        }

        public Point EndPoint
        {
            get { return _endPoint.Position; }
            set { _endPoint.Position = value; }
        }

        // Constructor
        //-------------------------------------------
        public DynamicLine(ChartPlotter cp)
        {
            this.ChPlotter = cp;
            this.Init();
        }

        /// <summary>
        /// Dash and gap lengths are multiples of the stroke thickness, so 4,4 at thickness 1 draws
        /// 4-pixel dashes with 4-pixel gaps; a null array makes the stroke solid again.
        /// </summary>
        public void IsDashed(bool dashed)
        {
            if (_line != null)
            {
                if (dashed)
                {
                    DoubleCollection coll = new DoubleCollection();
                    coll.Add(4);
                    coll.Add(4);
                    _line.StrokeDashArray = coll;
                    _line.StrokeDashCap = PenLineCap.Round;
                }
                else
                    _line.StrokeDashArray = null;
            }
        }

        /// <summary>
        /// ChPlotter must already be set, because the last step adds every element to it; the end
        /// point starts collapsed, so only the start is shown until FinalizeLine.
        /// </summary>
        private void Init()
        {
            // create start point
            //------------------------
            this._startPoint = new DynamicPoint();
            this._startPoint.PositionChanged += this.StartPointPositionChanged;

            // create end point
            //------------------------
            this._endPoint = new DynamicPoint();
            this._endPoint.PositionChanged += this.EndPointPositionChanged;
            this._endPoint.Visibility = Visibility.Collapsed;

            // create line
            //--------------      
            this._line = new Segment { StrokeThickness = 1 };
            this._line.MouseEnter += this.LineMouseEnter;
            this._line.MouseLeave += this.LineMouseLeave;
            this._line.MouseLeftButtonDown += this.LineMouseLeftButtonDown;

            // create line length label
            //-------------------------------
            this._dlb = new DraggableLabel { OwnerObject = this };


            // add elemets to chartplotter
            //-------------------------------
            this.ChPlotter.Children.AddMany(this._startPoint, this._endPoint, this._line, this._dlb);
        }

        /// <summary>
        /// Hover effects are undone only on a finalized line that is not highlighted, so a
        /// highlighted line keeps its thick stroke.
        /// </summary>
        private void LineMouseLeave(object sender, MouseEventArgs e)
        {
            if (!_highlighted && Finalized)
            {
                _line.StrokeThickness = 1;
                _dlb.SetMask(false);
            }
        }

        /// <summary>
        /// Length is recomputed for the tooltip, and the label is re-added so it comes after the
        /// line's other elements.
        /// </summary>
        private void LineMouseEnter(object sender, MouseEventArgs e)
        {
            if (Finalized) {
                _length = MathHelperX.GetDistance(_startPoint.Position, _endPoint.Position);
                _line.ToolTip = "Line length: " + _length;
                _line.StrokeThickness = 2;
                _dlb.SetMask(true);
                this.LabelZIndex();
            }              
        }

        /// <summary>
        /// Each click on the segment flips the highlight; SetProperties also reapplies the color.
        /// </summary>
        private void LineMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _highlighted = !_highlighted;
            SetProperties();
        }

        public override void HighLight(bool hl)
        {
            _highlighted = hl;
            SetProperties();
        }

        /// <summary>
        /// Thickness 2 marks a highlighted line and 1 a normal one; the same brush goes to the
        /// segment and both points.
        /// </summary>
        private void SetProperties()
        {
            _line.StrokeThickness = _highlighted ? 2 : 1;
            
            _line.Stroke = _normalColor;
            _startPoint.SetColor(_normalColor);
            _endPoint.SetColor(_normalColor);
        }

        /// <summary>
        /// All four elements are shown or collapsed together, so the label never stays visible
        /// without its line.
        /// </summary>
        public void Visible(bool visibility)
        {
            if (visibility)
            {
                this._line.Visibility = Visibility.Visible;
                this._startPoint.Visibility = Visibility.Visible;
                this._endPoint.Visibility = Visibility.Visible;
                this._dlb.Visibility = Visibility.Visible;
            }
            else
            {
                this._line.Visibility = Visibility.Collapsed;
                this._startPoint.Visibility = Visibility.Collapsed;
                this._endPoint.Visibility = Visibility.Collapsed;
                this._dlb.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Length is set before SetLabel because the label text reads _length. A bound label is
        /// moved to the end point and OwnerPoint follows it, so a later rebind returns to the
        /// latest end position.
        /// </summary>
        private void EndPointPositionChanged(object sender, PositionChangedEventArgs e)
        {
            _line.EndPoint = _endPoint.Position;
            Length = MathHelperX.GetDistance(_startPoint.Position, _endPoint.Position);

            if (_dlb.BindToObject)
                _dlb.OwnerPoint = _dlb.Position = _endPoint.Position;
            
            _dlb.SetLabel(_length + " " + _units);
            EndX = _endPoint.Position.X;
            EndY = _endPoint.Position.Y;

            if (!Finalized)
            {
                // Casting truncates, so start (2.3,5.9) and end (2.8,9.1) share X column 2 and the
                // line is drawn solid and thick. A value of -0.5 and 0.5 both truncate to 0.
                if ((int)_startPoint.Position.X == (int)_endPoint.Position.X || (int)_startPoint.Position.Y == (int)_endPoint.Position.Y)
                {
                    IsDashed(false);
                    _line.StrokeThickness = 2;
                }
                else
                {
                    IsDashed(true);
                    _line.StrokeThickness = 1;
                }
            }
        }

        /// <summary>
        /// Unlike the end handler, this one does not move the label; the label stays with the end
        /// point.
        /// </summary>
        private void StartPointPositionChanged(object sender, PositionChangedEventArgs e)
        {
            _line.StartPoint = _startPoint.Position;
            StartX = _startPoint.Position.X;
            StartY = _startPoint.Position.Y;
            Length = MathHelperX.GetDistance(_startPoint.Position, _endPoint.Position);
            _dlb.SetLabel(_length + " " + _units);
        }

        /// <summary>
        /// Sets the end point, segment and label position directly; the label moves here whatever
        /// its binding.
        /// </summary>
        public void OnEndPointPositionChanged(Point pt)
        {
            _endPoint.Position = pt;
            _line.EndPoint = pt;
            _dlb.Position = pt;
        }

        /// <summary>
        /// Setting Finalized stops the end handler's dash styling and turns on the hover effects of
        /// LineMouseEnter and LineMouseLeave.
        /// </summary>
        public void FinalizeLine(Point pt)
        {
            _endPoint.Visibility = Visibility.Visible;
            Finalized = true;
            IsDashed(false);
            _line.StrokeThickness = 1;
        }

        /// <summary>
        /// Scales both points about the origin; with ratio 2, the points (1,3) and (4,5) become
        /// (2,6) and (8,10), and the label is placed at the new end whatever its binding.
        /// </summary>
        public void MatchPoints(double ratio)
        {
            Point start = this.StartPoint;
            Point end = this.EndPoint;

            start.X *= ratio; start.Y *= ratio;
            end.X *= ratio; end.Y *= ratio;

            this.StartPoint = start;
            this.EndPoint = end;

            _dlb.Position = end;
        }

        /// <summary>
        /// The label is rebuilt from the cached _length, so it shows the new unit with the last
        /// computed length.
        /// </summary>
        public void SetUnits(string units)
        {
            this.Units = units;
            _dlb.SetLabel(_length + " " + _units);
        }

        /// <summary>
        /// Removing and re-adding moves the label to the end of the plotter's children, after the
        /// line's other elements.
        /// </summary>
        private void LabelZIndex()
        {
            ChPlotter.Children.Remove(_dlb);
            ChPlotter.Children.Add(_dlb);
        }

        public void Load()
        {
            ChPlotter.Children.Add(_startPoint);
            ChPlotter.Children.Add(_endPoint);
            ChPlotter.Children.Add(_line);
            ChPlotter.Children.Add(_dlb);
        }

        /// <summary>
        /// Element references are kept, so Load can put the same elements back.
        /// </summary>
        public void Unload()
        {
            ChPlotter.Children.Remove(_startPoint);
            ChPlotter.Children.Remove(_endPoint);
            ChPlotter.Children.Remove(_line);
            ChPlotter.Children.Remove(_dlb);
        }

        /// <summary>
        /// Unlike Unload, this also clears the element references, so Load cannot restore them
        /// afterwards.
        /// </summary>
        public void Dispose()
        {
            ChPlotter.Children.Remove(_startPoint);
            ChPlotter.Children.Remove(_endPoint);
            ChPlotter.Children.Remove(_line);
            ChPlotter.Children.Remove(_dlb);
            this._startPoint = null;
            this._endPoint = null;
            this._line = null;
            this._dlb = null;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null check skips raising the event when nothing is subscribed.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
