/*
 * Draws a chart element at a data-space Position that the user can drag with the left mouse
 * button. Mouse down stores the pointer in data coordinates and its offset from Position. Mouse
 * move, while dragging, captures the mouse and sets Position to pointer plus offset. Release or
 * mouse leave ends the drag.
 */
using System.Windows;
using System.Windows.Input;
using Microsoft.Research.DynamicDataDisplay.Charts;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.Charts.Shapes;

namespace Microsoft.Research.DynamicDataDisplay.DynamicObjects
{
    /// <summary>
    /// Interaction logic for DynamicArrow.xaml
    /// Object that can be dragged.
    /// </summary>
    public partial class DynamicArrow : PositionalViewportUIContainer 
    {
        /// <summary>
        /// True from a press on the arrow until release or mouse leave.
        /// </summary>
        private bool _dragging = false;
        private Point _dragStart;
        private Vector _shift;

        /// <summary>
        /// Default constructor with no args
        /// </summary>
        public DynamicArrow() { InitializeComponent(); }

        /// <summary>
        /// Setting color when highlighting, 
        /// Arrows don't need to set color, as in the Arrow,
        /// the two lines are different colors.
        /// </summary>
        /// <param name="color"></param>
        public void SetColor(Brush color) { }

        public DynamicArrow(Point position)
            : this()
        {
            Position = position;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (Plotter != null)
            {
                _dragStart =
                    e.GetPosition(Plotter.ViewportPanel).ScreenToData(Plotter.Viewport.Transform); ;
                // Keeps the grabbed spot under the pointer, e.g. Position (2,2) pressed at (1.5,2)
                // gives _shift (0.5,0).
                _shift = Position - _dragStart;
                _dragging = true;
            }
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            // Leaving ends the drag and releases the capture.
            ReleaseMouseCapture();
            _dragging = false;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (!_dragging)
            {
                if (IsMouseCaptured)
                    ReleaseMouseCapture();
            }
            else
            {
                if (!IsMouseCaptured)
                    CaptureMouse();

                var position = e.GetPosition(Plotter.ViewportPanel).ScreenToData(Plotter.Viewport.Transform);
                // A pointer report equal to the press point causes no move and leaves the event
                // unhandled.
                if (position != _dragStart)
                {
                    var endPosition = position + _shift;
                    Position = endPosition;
                    e.Handled = true;
                }
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // A release with no preceding press on the arrow does nothing.
            if (!_dragging) return;

            _dragging = false;
            if (IsMouseCaptured)
            {
                ReleaseMouseCapture();
                e.Handled = true;
            }
        }
    }
}
