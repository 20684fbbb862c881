/*
 * A chart marker that the user can drag with the left mouse button, with its Position kept in data
 * coordinates. Pressing records the cursor's data location and its offset from the marker. Moving
 * captures the mouse and re-places the marker at the cursor plus that offset, and releasing the
 * button or leaving the marker ends the drag. Units raises PropertyChanged so a bound dialog can
 * follow edits.
 */
#region Usings
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.Charts;
using System.ComponentModel;
#endregion

namespace Microsoft.Research.DynamicDataDisplay.DynamicObjects
{
    /// <summary>
    /// DynamicPoint is a draggable marker.
    /// Due to INotifyPropertyChanged implementation and
    /// dialog box realization.
    /// </summary>
    public partial class DynamicPoint : PositionalViewportUIContainer, INotifyPropertyChanged
    {
        #region Private fields

        private bool _dragging = false;
        private string _units;
        private bool _isFocused;
        private Point _dragStart;
        /// <summary>
        /// Offset from the press point to the marker, so the marker keeps its grip point instead of
        /// jumping its centre onto the cursor.
        /// </summary>
        private Vector _shift;

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="DynamicPoint"/> class.
        /// </summary>
        public DynamicPoint()
        {
            InitializeComponent();
        }

        public int ID { get; set; }

        // Point units
        public string Units
        {
            get
            {
                return _units;
            }
            set
            {
                _units = value;
                // Router tells the binding that it should read new value.
                OnPropertyChanged("Units");
            }
        }

        // Shaping rectangle
        public bool IsFocused
        {
            get
            {
                return _isFocused;
            }
            set
            {
                _isFocused = value;
                // A focused marker draws its rectangle at thickness 3, otherwise 1.
                if (_isFocused == true)
                    _rect.StrokeThickness = 3;
                else
                    _rect.StrokeThickness = 1;
            }
        }

        // Color setter
        public void SetColor(Brush color)
        {
            _ell.Stroke = color;
            // Unlike DynamicAngle.SetColor, this also fills the ellipse.
            _ell.Fill = color;
            _rect.Stroke = color;
            this.Foreground = color;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DynamicPoint"/> class.
        /// </summary>
        /// <param name="position">The position.</param>
        public DynamicPoint(Point position)
            : this()
        {
            Position = position;
        }

        /// <summary>
        /// Invokes when something called OnMouseLeftButtonDown, according to declaration
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Without a plotter, no drag can start, so OnMouseMove never reaches the Plotter
            // lookups with a null plotter.
            if (Plotter == null)
                return;

            _dragStart = e.GetPosition(Plotter.ViewportPanel).ScreenToData(Plotter.Viewport.Transform);
            // For example, with Position (2,3) and a press at (2.1,2.9), the shift is (-0.1,0.1);
            // moving the cursor to (4,4) then places the marker at (3.9,4.1).
            _shift = Position - _dragStart;
            _dragging = true;

        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            // Leaving the marker both releases capture and ends the drag.
            ReleaseMouseCapture();
            _dragging = false;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (!_dragging)
            {
                if (IsMouseCaptured)
                    ReleaseMouseCapture();

                return;
            }

            if (!IsMouseCaptured)
                CaptureMouse();

            Point p = e.GetPosition(Plotter.ViewportPanel).ScreenToData(Plotter.Viewport.Transform);
            // Skips the update while the cursor is still on the exact press point; otherwise it
            // marks the event handled.
            if (p != _dragStart)
            {
                Position = p + _shift;
                e.Handled = true;
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (_dragging)
            {
                _dragging = false;
                if (IsMouseCaptured)
                {
                    ReleaseMouseCapture();
                    e.Handled = true;
                }
            }
        }

        // OnPropertyChanged event implementation.
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
