/*
 * Places a crosshair marker at a data-space Position on the chart and lets the user drag it with
 * the left mouse button. Its look changes with its state. Mouse down stores the pointer in data
 * coordinates and its offset from Position. Mouse move, while dragging, captures the mouse, moves
 * the marker to pointer plus offset and raises change notifications for X and Y. Release or mouse
 * leave ends the drag. SetState drives the visuals through SetDimension, SetStrength and SetColor,
 * which act on grd, ell1, line1 and line2. When Mode is "S", each left-button release toggles the
 * marker between "active" and "normal".
 */
using System;
using System.Windows;
using System.Windows.Input;
using Microsoft.Research.DynamicDataDisplay.Charts;
using System.ComponentModel;
using System.Windows.Media;

namespace Microsoft.Research.DynamicDataDisplay.Charts.Shapes
{
    /// <summary>
    /// Interaction logic for DraggableMarker.xaml
    /// Marker object that can be dragged.
    /// This is for data annotation.
    /// </summary>
    public partial class DraggableMarker : PositionalViewportUIContainer, INotifyPropertyChanged
    {
        /// <summary>
        /// Read as "active" on mouse leave and on release. It is written only by SetState's default
        /// branch and by the release toggle in mode "S"; SetState("hover") and SetState("active")
        /// do not write it.
        /// </summary>
        public string State { get; set; }
        public int ID { get; set; }

        // s is static point, d is dynamic point
        public string Mode { get; set; }

        /// <summary>
        /// True from a left-button press on the marker until release or mouse leave; OnMouseMove
        /// moves the marker only while it is set.
        /// </summary>
        private bool _dragging;
        /// <summary>
        /// Pointer position at press time, in data coordinates rather than screen pixels.
        /// </summary>
        private Point _dragStart;
        /// <summary>
        /// Offset from the pointer to Position at press time, so the marker keeps its grab offset
        /// instead of jumping to the pointer.
        /// </summary>
        private Vector _shift;

        #region properties and fields

        private string _units;
        /// <summary>
        /// Units for position
        /// </summary>
        public string Units
        {
            get
            {
                return _units;
            }
            set
            {
                _units = value;
                OnPropertyChanged("Units");
            }
        }

        private string _objName;
        /// <summary>
        /// Display this name in mouse over event
        /// </summary>
        public string ObjName
        {
            get
            {
                return _objName;
            }
            set 
            {
                _objName = value;
                OnPropertyChanged("ObjName");
            }
        }

        #region x, y
        
        /// <summary>
        /// x-position
        /// </summary>
        public double X
        {
            get 
            { 
                // Rounded to 4 decimals for display only, e.g. 1.234567 reads as 1.2346; Position
                // itself keeps the full value.
                return Math.Round(this.Position.X, 4); 
            }
            set 
            { 
                // Keeps the current Y and replaces only the X part of Position.
                Position = new Point(value, this.Position.Y);
                OnPropertyChanged("X");
            }
        }

        /// <summary>
        /// y-position
        /// </summary>
        public double Y
        {
            get 
            {
                return Math.Round(this.Position.Y, 4);
            }
            set 
            {
                Position = new Point(Position.X, value);
                OnPropertyChanged("Y");
            }
        }

        #endregion

        #region NotifyProperty

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // Raising with no subscribers is skipped rather than throwing.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        private Brush _normalColor;
        /// <summary>
        /// Normal color unless other states
        /// </summary>
        public Brush NormalColor
        {
            get 
            {
                return _normalColor;
            }
            set 
            {
                _normalColor = value;
                // Applies the brush to all three shapes at once; the Brush constructor only stores
                // the field, so that color first appears on a normal-state SetState.
                SetColor(_normalColor);
            }
        }

        /// <summary>
        /// Highlight the marker or not
        /// </summary>
        /// <param name="hl"></param>
        public void HighLight(bool hl)
        {
            // Remembered so that SetState's normal branch restores thickness 2 while highlighted
            // and 1 otherwise.
            _strength = hl ? 2d : 1;
            SetStrength(hl ? 2d : 1d);
        }

        #endregion

        #region constructors

        private double _strength = 1d;

        /// <summary>
        /// Default constructor without any args
        /// </summary>
        public DraggableMarker() 
        { 
            InitializeComponent();
        }

        /// <summary>
        /// Constructor with color defined
        /// </summary>
        /// <param name="b"></param>
        public DraggableMarker(Brush b)
        {
            InitializeComponent();
            // Stored only; the shapes keep their XAML strokes until NormalColor is set or SetState
            // falls into its normal branch.
            _normalColor = b;
        }

        /// <summary>
        /// Set the state of the marker, either hover, active or normal
        /// </summary>
        /// <param name="state"></param>
        public void SetState(string state)
        {
            // "hover" grows the marker to 50 and shows ell1 but keeps the current color. "active"
            // uses size 30, thickness 2 and red. Any other string, including the empty string from
            // OnMouseLeave, restores the normal look and sets State to "normal".
            switch (state)
            {
                case "hover":
                    SetDimension(50d);
                    SetStrength(2d);
                    ell1.Visibility = System.Windows.Visibility.Visible;
                    break;
                case "active":
                    SetDimension(30d);
                    SetStrength(2d);
                    SetColor(_activeColor);
                    ell1.Visibility = System.Windows.Visibility.Hidden;
                    break;
                default: 
                    SetDimension(30d);
                    SetStrength(_strength);
                    SetColor(_normalColor);
                    ell1.Visibility = System.Windows.Visibility.Hidden;
                    State = "normal";
                    break;
            }
        }

        // Color related
        private static readonly Brush _activeColor = Brushes.Red;

        /// <summary>
        /// Changing the color of the marker
        /// </summary>
        /// <param name="color"></param>
        private void SetColor(Brush color)
        {
            ell1.Stroke = color;
            line1.Stroke = color;
            line2.Stroke = color;
        }

        /// <summary>
        /// Set line strength of different status
        /// </summary>
        /// <param name="str"></param>
        private void SetStrength(double str)
        {
            ell1.StrokeThickness = str;
            line1.StrokeThickness = str;
            line2.StrokeThickness = str;
        }

        /// <summary>
        /// Sets dimension of the marker
        /// </summary>
        /// <param name="dim"></param>
        public void SetDimension(double dim)
        {
            // Draws a dim-by-dim crosshair whose two lines cross at the center. For dim 30, line1
            // runs from (0,15) to (30,15) and line2 from (15,0) to (15,30).
            grd.Width = dim;
            grd.Height = dim;

            ell1.Width = dim;
            ell1.Height = dim;

            line1.X1 = 0;
            line1.Y1 = dim / 2;
            line1.X2 = dim;
            line1.Y2 = dim / 2;

            line2.X1 = dim / 2;
            line2.Y1 = 0;
            line2.X2 = dim / 2;
            line2.Y2 = dim;
        }

        /// <summary>
        /// Constructor with an initial position
        /// </summary>
        /// <param name="position"></param>
        public DraggableMarker(Point position)
            : this()
        {
            // The chained this() has already run InitializeComponent before Position is set.
            Position = position;
        }


        #endregion

        #region mouse events

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // With no Plotter there is no viewport transform to convert with, so no drag starts.
            if (Plotter != null)
            {
                _dragStart =
                    e.GetPosition(Plotter.ViewportPanel).ScreenToData(Plotter.Viewport.Transform); ;
                // Example: Position (5,5), press at (4.8,5.1), giving _shift (0.2,-0.1).
                _shift = Position - _dragStart;
                _dragging = true;
            }
        }

        /// <summary>
        /// If mouse hover it, it becomes a bit bigger
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            SetState("hover");
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            // Leaving ends any drag. The marker keeps the active look if State is "active";
            // otherwise it returns to normal.
            ReleaseMouseCapture();
            _dragging = false;
            SetState(this.State == "active"? "active": string.Empty);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (!_dragging)
            {
                // Drops a capture left over from an earlier drag.
                if (IsMouseCaptured)
                    ReleaseMouseCapture();
            }
            else
            {
                if (!IsMouseCaptured)
                    CaptureMouse();

                // Plotter is dereferenced without a check; this is reached only when _dragging is
                // true, which requires a non-null Plotter at press time.
                var position = e.GetPosition(Plotter.ViewportPanel).ScreenToData(Plotter.Viewport.Transform);
                if (position != _dragStart)
                {
                    // Example: pointer (5.0,6.0) plus _shift (0.2,-0.1) moves Position to
                    // (5.2,5.9).
                    var endPosition = position + _shift;
                    Position = endPosition;

                    // Writes the same coordinates back only to raise PropertyChanged for "X" and
                    // "Y", so bound views refresh.
                    X = Position.X;
                    Y = Position.Y;

                    e.Handled = true;
                }
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // Runs on every release in mode "S", including the end of a drag, and before the drag
            // check below.
            if (Mode == "S")
            {
                State = State == "active" ? "normal" : "active";
                SetState(State);
            } 
            
            // A release with no press on this marker leaves the event unhandled.
            if (!_dragging) 
                return;

            _dragging = false;

            if (IsMouseCaptured)
            {
                ReleaseMouseCapture();
                e.Handled = true;
            }
        }


        #endregion

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // Adds no layout logic of its own.
            return base.ArrangeOverride(arrangeBounds);
        }
    }
}
