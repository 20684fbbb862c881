/*
 * Shows an ellipse marker on the plot at a data-coordinate position that the user can drag, resize
 * and toggle. A left press stores the data-space press point and the offset to Position. Moves
 * while dragging capture the mouse and set Position to cursor plus offset, and a release or
 * leaving the marker ends the drag. In mode "S" each left release flips State between "active" and
 * "normal" before the drag is ended. OnResize sizes the ellipse so that a given data point sets
 * its half width and half height, measured in screen pixels from Position.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Microsoft.Research.DynamicDataDisplay.Charts.Shapes
{
    public partial class DynamicEllipse
    {
        private Brush _normalColor;
        private static readonly Brush _activeColor = Brushes.Red;
        private bool _dragging;
        private Point _dragStart;
        private Vector _shift;

        #region properties
        // OBJECT PROPERTIES
        //----------------------------------------------------------------------------------
        public string State { get; set; }
        public int GUID { get; set; }
        public string Mode { get; set; }

        /// <summary>
        /// The setter applies the brush to the ellipse stroke at once, so the color changes as soon
        /// as it is assigned.
        /// </summary>
        public Brush NormalColor
        {
            get { return _normalColor; }
            set
            {
                _normalColor = value;
                this.SetColor(_normalColor);
            }
        } 
        #endregion properties

        public DynamicEllipse()
        {
            InitializeComponent(); 
        }

        /// <summary>
        /// The template is loaded before the brush is set, because the setter writes to the ellipse
        /// element.
        /// </summary>
        public DynamicEllipse(Brush b)
        {
            InitializeComponent();           
            NormalColor = b;
        } 

        private void SetState(string state)
        {
        }

        private void SetColor(Brush color)
        {
            ellipse.Stroke = color;
        }

        private void SetStrength(double str)
        {
            ellipse.StrokeThickness = str;
        }

        /// <summary>
        /// Width and height get the same value on both the grid and the ellipse, giving a circle
        /// whose diameter is dim.
        /// </summary>
        public void SetDimension(double dim)
        {
            grd.Width = dim;
            grd.Height = dim;
            ellipse.Width = dim;
            ellipse.Height = dim;
        }

        // Constructor
        //---------------------------------------
        public DynamicEllipse(Point position)
            : this()
        {
            // Chains to the parameterless constructor, so the template exists before Position is
            // assigned.
            this.Position = position;
        }

        // Mouse Events
        //---------------------------------------
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Without a plotter the press point cannot be converted to data coordinates, so no
            // drag begins.
            if (Plotter == null)
                return;

            _dragStart = e.GetPosition(Plotter.ViewportPanel).ScreenToData(Plotter.Viewport.Transform);
            // Offset from press to Position keeps the marker from jumping under the cursor; a
            // marker at (10,10) pressed at (9,8) moves to (12,13) when the cursor reaches (11,11).
            _shift = (Vector)(this.Position - _dragStart);
            _dragging = true;
        }

        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            ReleaseMouseCapture();
            _dragging = false;
            // Any State other than "active", including null, is passed on as an empty string.
            SetState(State != "active" ? string.Empty : "active");
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (!_dragging)
            {
                // ja net capture
                if (IsMouseCaptured)
                {
                    ReleaseMouseCapture();
                }
            }
            else
            {
                // imamy capture
                if (!IsMouseCaptured)
                {
                    CaptureMouse();
                }

                Point screenDrag = e.GetPosition(Plotter.ViewportPanel);
                Point pt = screenDrag.ScreenToData(Plotter.Viewport.Transform);

                // Only a real change of data point moves the marker and marks the event handled.
                if (pt != _dragStart)
                {
                    Position = pt + _shift;
                    e.Handled = true;
                }
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // Every left release toggles State, whether or not a drag took place; a null or
            // "normal" State becomes "active", and "active" becomes "normal".
            if (Mode == "S")
            {
                State = State == "active" ? "normal" : "active";
                SetState(State);
            }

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

        /// <summary>
        /// Needs Plotter to be set, since both points are converted through its viewport transform.
        /// Position at screen (100,100) and pt at (130,80) give width 60 and height 40, so the
        /// ellipse is centred on Position when it is centre-aligned there. When both points map to
        /// the same pixel, the size is left unchanged instead of becoming zero.
        /// </summary>
        public void OnResize(Point pt)
        {
            Point first = Position.DataToScreen(Plotter.Viewport.Transform);
            Point second = pt.DataToScreen(Plotter.Viewport.Transform);

            if (first != second)
            {
                grd.Width = ellipse.Width = Math.Abs((first.X - second.X)) * 2d;
                grd.Height = ellipse.Height = Math.Abs((first.Y - second.Y)) * 2d;
            }
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            return base.ArrangeOverride(arrangeBounds);
        }
    }
}
