/*
 * Overlays up to five guide lines on a 2D plotter: three vertical (Xc, X1, X2) and two horizontal
 * (Y1, Y2). The user drags them with the mouse. Each line's state lives in a OneLineGraph: whether
 * it is shown, whether it is armed for dragging, its stored data position and the callback that
 * reports its position. Hovering a line's "behind" hit target arms it and turns off mouse
 * navigation, moving with the left button held drags the armed lines, and leaving the target or
 * pressing Escape disarms them. Every placement goes through the private UpdateUIRepresentation,
 * which converts a screen point to data, moves the visible line and its label, and returns the
 * data point. Viewport changes re-project those stored data points so the lines stay put in data
 * space while panning or zooming.
 */
namespace Microsoft.Research.DynamicDataDisplay.Charts.Navigation {
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using Microsoft.Research.DynamicDataDisplay.Navigation;
    using Microsoft.Research.DynamicDataDisplay.Common.Auxiliary;
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// Interaction logic for TwoHorizOneVertLineGraphs.xaml
    /// </summary>
    public partial class TwoHorizOneVertLineGraphs : ContentGraph, INotifyPropertyChanged {
        /// <summary>
        /// The navigation passed to the constructor; its Cursor and MouseNavigationEnable are
        /// switched while a line is armed, and its Plotter supplies the KeyUp event.
        /// </summary>
        private MouseNavigation mouseNavigation;
        public MouseNavigation MouseNavigation { get { return mouseNavigation; } }

        /// <summary>
        /// Showing Xc places it at the current mouse position, unlike X1, X2, Y1 and Y2, which
        /// start at fixed fractions of the output area. Hiding only clears the flag and leaves
        /// PrePosInData as it was.
        /// </summary>
        public bool ShowVertLineXc {
            get { return vertLGXc.ShowLine; }
            set {
                vertLGXc.ShowLine = value;
                if (vertLGXc.ShowLine) {
                    vertLGXc.PrePosInData = UpdateUIRepresentation(vertLineXc, vertXcGrid, Mouse.GetPosition(this), vertLGXc);
                }
                RaisePropertyChanged("ShowVertLineXc");
            }
        }
        public bool ShowVertLineX1 {
            get { return vertLGX1.ShowLine; }
            set {
                vertLGX1.ShowLine = value;
                if (vertLGX1.ShowLine) {
                    Point currentMousePos = Mouse.GetPosition(this);
                    Rect rectOutput = Plotter2D.Viewport.Output;
                    // X is set to 20% of the output width, measured from zero rather than from
                    // Output.Left; for an output 500 pixels wide the line starts at X = 100. The
                    // mouse Y is kept and only feeds the dash offset.
                    currentMousePos.X = Math.Abs(rectOutput.Left - rectOutput.Right) * 0.2;
                    vertLGX1.PrePosInData = UpdateUIRepresentation(vertLineX1, vertX1Grid, currentMousePos, vertLGX1);
                }
                RaisePropertyChanged("ShowVertLineX1");
            }
        }
        public bool ShowVertLineX2 {
            get { return vertLGX2.ShowLine; }
            set {
                vertLGX2.ShowLine = value;
                if (vertLGX2.ShowLine) {
                    Point currentMousePos = Mouse.GetPosition(this);
                    Rect rectOutput = Plotter2D.Viewport.Output;
                    // Same as X1 but at 80% of the width, so with a 500 pixel output the line
                    // starts at X = 400.
                    currentMousePos.X = Math.Abs(rectOutput.Left - rectOutput.Right) * 0.8;
                    vertLGX2.PrePosInData = UpdateUIRepresentation(vertLineX2, vertX2Grid, currentMousePos, vertLGX2);
                }
                RaisePropertyChanged("ShowVertLineX2");
            }
        }
        public bool ShowHorizLineY1 {
            get { return horizLGY1.ShowLine; }
            set {
                horizLGY1.ShowLine = value;
                if (horizLGY1.ShowLine) {
                    Point currentMousePos = Mouse.GetPosition(this);
                    Rect rectOutput = Plotter2D.Viewport.Output;
                    // Screen Y grows downward, so 20% of the height puts Y1 near the top; with a
                    // 300 pixel tall output it starts at Y = 60.
                    currentMousePos.Y = Math.Abs(rectOutput.Top - rectOutput.Bottom) * 0.2;
                    horizLGY1.PrePosInData = UpdateUIRepresentation(horizLineY1, horizY1Grid, currentMousePos, horizLGY1);
                }
                RaisePropertyChanged("ShowHorizLineY1");
            }
        }
        public bool ShowHorizLineY2 {
            get { return horizLGY2.ShowLine; }
            set {
                horizLGY2.ShowLine = value;
                if (horizLGY2.ShowLine) {
                    Point currentMousePos = Mouse.GetPosition(this);
                    Rect rectOutput = Plotter2D.Viewport.Output;
                    // At 80% of the height, Y2 starts near the bottom, at Y = 240 for a 300 pixel
                    // output.
                    currentMousePos.Y = Math.Abs(rectOutput.Top - rectOutput.Bottom) * 0.8;
                    horizLGY2.PrePosInData = UpdateUIRepresentation(horizLineY2, horizY2Grid, currentMousePos, horizLGY2);
                }
                RaisePropertyChanged("ShowHorizLineY2");
            }
        }
        /// <summary>
        /// Callbacks that receive the line's data coordinate (X for vertical lines, Y for
        /// horizontal) each time the line is placed. UpdateUIRepresentation invokes them without a
        /// null check and discards the bool result, so they must be assigned before a line is shown
        /// or moved.
        /// </summary>
        public Func<double,bool> SetVertLineXcPos {
            get { return vertLGXc.SetLinePos; }
            set { vertLGXc.SetLinePos = value; }
        }
        public Func<double, bool> SetVertLineX1Pos {
            get { return vertLGX1.SetLinePos; }
            set { vertLGX1.SetLinePos = value; }
        }
        public Func<double, bool> SetVertLineX2Pos {
            get { return vertLGX2.SetLinePos; }
            set { vertLGX2.SetLinePos = value; }
        }
        public Func<double, bool> SetHorizLineY1Pos {
            get { return horizLGY1.SetLinePos; }
            set { horizLGY1.SetLinePos = value; }
        }
        public Func<double, bool> SetHorizLineY2Pos {
            get { return horizLGY2.SetLinePos; }
            set { horizLGY2.SetLinePos = value; }
        }

        /// <summary>
        /// One state object per line; they are created in the constructor and stay null until then.
        /// </summary>
        OneLineGraph vertLGXc = null;
        OneLineGraph vertLGX1 = null;
        OneLineGraph vertLGX2 = null;
        OneLineGraph horizLGY1 = null;
        OneLineGraph horizLGY2 = null;
        public TwoHorizOneVertLineGraphs(MouseNavigation mouseNavigation) {
            InitializeComponent();

            // The control is its own DataContext, so the XAML can bind to the stroke properties
            // and the Show* flags defined here.
            this.DataContext = this;

            this.mouseNavigation = mouseNavigation;
            // All five lines start hidden and disarmed.
            vertLGXc = new OneLineGraph() { BindingName = "Xc", IsDragLine = false, ShowLine = false, Orientation = LineGraphOrientation.Vertical };
            vertLGX1 = new OneLineGraph() { BindingName = "X1", IsDragLine = false, ShowLine = false, Orientation = LineGraphOrientation.Vertical };
            vertLGX2 = new OneLineGraph() { BindingName = "X2", IsDragLine = false, ShowLine = false, Orientation = LineGraphOrientation.Vertical };
            horizLGY1 = new OneLineGraph() { BindingName = "Y1", IsDragLine = false, ShowLine = false, Orientation = LineGraphOrientation.Horizontal };
            horizLGY2 = new OneLineGraph() { BindingName = "Y2", IsDragLine = false, ShowLine = false, Orientation = LineGraphOrientation.Horizontal };
            // Escape is heard through the plotter's KeyUp, while dragging is driven by this
            // control's own MouseMove.
            this.mouseNavigation.Plotter.KeyUp += OneVerticalLineGraph_KeyUp;
            this.MouseMove += OneVerticalLineGraph_MouseMove;
            EllipseTextVertXc.Text = "Xc";
            EllipseTextVertX1.Text = "X1";
            EllipseTextVertX2.Text = "X2";
            EllipseTextHorizY1.Text = "Y1";
            EllipseTextHorizY2.Text = "Y2";

            // All five hit-target lines share one enter handler and one leave handler, which tell
            // them apart by the sender's Name.
            behindVertLineXc.MouseEnter += new System.Windows.Input.MouseEventHandler(lineGraph_MouseEnter);
            behindVertLineXc.MouseLeave += new System.Windows.Input.MouseEventHandler(lineGraph_MouseLeave);
            behindVertLineX1.MouseEnter += new System.Windows.Input.MouseEventHandler(lineGraph_MouseEnter);
            behindVertLineX1.MouseLeave += new System.Windows.Input.MouseEventHandler(lineGraph_MouseLeave);
            behindVertLineX2.MouseEnter += new System.Windows.Input.MouseEventHandler(lineGraph_MouseEnter);
            behindVertLineX2.MouseLeave += new System.Windows.Input.MouseEventHandler(lineGraph_MouseLeave);
            behindHorizLineY1.MouseEnter += new System.Windows.Input.MouseEventHandler(lineGraph_MouseEnter);
            behindHorizLineY1.MouseLeave += new System.Windows.Input.MouseEventHandler(lineGraph_MouseLeave);
            behindHorizLineY2.MouseEnter += new System.Windows.Input.MouseEventHandler(lineGraph_MouseEnter);
            behindHorizLineY2.MouseLeave += new System.Windows.Input.MouseEventHandler(lineGraph_MouseLeave);
        }

        /// <summary>
        /// Escape disarms all lines and restores the arrow cursor and mouse navigation. It has the
        /// same effect as leaving a line with the button released. The handler is attached to the
        /// plotter's KeyUp, so the plotter needs keyboard focus for Escape to reach it.
        /// </summary>
        private void OneVerticalLineGraph_KeyUp(object sender, KeyEventArgs e) {
            if (e.Key == Key.Escape) {
                mouseNavigation.Cursor = Cursors.Arrow;
                // The chained assignment disarms all five lines at once, whichever one was armed.
                vertLGXc.IsDragLine = vertLGX1.IsDragLine = vertLGX2.IsDragLine =
                    horizLGY1.IsDragLine = horizLGY2.IsDragLine = false;
                mouseNavigation.MouseNavigationEnable = true;
            }
        }

        /// <summary>
        /// Only acts while the left button is held. Every armed line moves to the cursor and stores
        /// the new data point in PrePosInData. Marking the event handled stops later handlers in
        /// the route that did not ask for handled events.
        /// </summary>
        void OneVerticalLineGraph_MouseMove(object sender, MouseEventArgs e) {
            if (e.MouseDevice.LeftButton == MouseButtonState.Pressed) {
                // More than one line can be armed at the same time: a vertical and a horizontal
                // one where they cross, or Xc together with X1 or X2. All of them then follow the
                // cursor together.
                if (vertLGXc.IsDragLine) vertLGXc.PrePosInData = UpdateUIRepresentation(vertLineXc, vertXcGrid, Mouse.GetPosition(this), vertLGXc);
                if (vertLGXc.IsDragLine)
                    e.Handled = true;

                if (vertLGX1.IsDragLine) vertLGX1.PrePosInData = UpdateUIRepresentation(vertLineX1, vertX1Grid, Mouse.GetPosition(this), vertLGX1);
                if (vertLGX1.IsDragLine)
                    e.Handled = true;

                if (vertLGX2.IsDragLine) vertLGX2.PrePosInData = UpdateUIRepresentation(vertLineX2, vertX2Grid, Mouse.GetPosition(this), vertLGX2);
                if (vertLGX2.IsDragLine)
                    e.Handled = true;

                if (horizLGY1.IsDragLine) horizLGY1.PrePosInData = UpdateUIRepresentation(horizLineY1, horizY1Grid, Mouse.GetPosition(this), horizLGY1);
                if (horizLGY1.IsDragLine)
                    e.Handled = true;

                if (horizLGY2.IsDragLine) horizLGY2.PrePosInData = UpdateUIRepresentation(horizLineY2, horizY2Grid, Mouse.GetPosition(this), horizLGY2);
                if (horizLGY2.IsDragLine)
                    e.Handled = true;
            }
        }

        /// <summary>
        /// Leaving is ignored while the button is down, so a drag keeps going when the cursor
        /// outruns the thin hit target between moves. With the button up, it disarms every line,
        /// not just the one left.
        /// </summary>
        private void lineGraph_MouseLeave(object sender, MouseEventArgs e) {
            if (e.MouseDevice.LeftButton == MouseButtonState.Pressed)
                return;
            mouseNavigation.Cursor = Cursors.Arrow;
            vertLGXc.IsDragLine = vertLGX1.IsDragLine = vertLGX2.IsDragLine =
                horizLGY1.IsDragLine = horizLGY2.IsDragLine = false;
            mouseNavigation.MouseNavigationEnable = true;
        }

        /// <summary>
        /// Arms the line whose hit target was entered, provided that line is shown; hidden lines
        /// and unknown senders leave graphSender null and nothing changes.
        /// </summary>
        private void lineGraph_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e) {
            OneLineGraph graphSender = null;
            if ((sender as Line).Name == "behindVertLineXc" && vertLGXc.ShowLine)
                graphSender = vertLGXc;
            else if ((sender as Line).Name == "behindVertLineX1" && vertLGX1.ShowLine)
                graphSender = vertLGX1;
            else if ((sender as Line).Name == "behindVertLineX2" && vertLGX2.ShowLine)
                graphSender = vertLGX2;
            else if ((sender as Line).Name == "behindHorizLineY1" && horizLGY1.ShowLine)
                graphSender = horizLGY1;
            else if ((sender as Line).Name == "behindHorizLineY2" && horizLGY2.ShowLine)
                graphSender = horizLGY2;

            if (graphSender != null) {
                if (graphSender.Orientation == LineGraphOrientation.Vertical) {
                    // An armed X1 or X2 blocks arming another vertical line, and an armed Y1 or Y2
                    // blocks arming another horizontal one. An armed Xc does not block this check.
                    if (vertLGX1.IsDragLine || vertLGX2.IsDragLine)
                        return;
                    graphSender.IsDragLine = true;
                    // The cursor shape matches the axis the line can move along: west-east for
                    // vertical lines and north-south for horizontal ones.
                    mouseNavigation.Cursor = Cursors.SizeWE;
                }
                else {
                    if (horizLGY1.IsDragLine || horizLGY2.IsDragLine)
                        return;
                    graphSender.IsDragLine = true;
                    mouseNavigation.Cursor = Cursors.SizeNS;
                }
                // Turning off navigation keeps a drag from also panning the plot; the leave
                // handler or Escape turns it back on.
                mouseNavigation.MouseNavigationEnable = false;
            }
        }

        /// <summary>
        /// Converts each visible line's stored data point back to screen space with the new
        /// transform and redraws it there, so the line keeps its data coordinate. The returned
        /// point is dropped, so PrePosInData is not rewritten, and SetLinePos is called again with
        /// the round-tripped value.
        /// </summary>
        protected override void OnViewportPropertyChanged(ExtendedPropertyChangedEventArgs e) {
            CoordinateTransform transform = Plotter2D.Viewport.Transform;
            if (vertLGXc.ShowLine)
                UpdateUIRepresentation(vertLineXc, vertXcGrid, vertLGXc.PrePosInData.DataToScreen(transform), vertLGXc);
            if (vertLGX1.ShowLine)
                UpdateUIRepresentation(vertLineX1, vertX1Grid, vertLGX1.PrePosInData.DataToScreen(transform), vertLGX1);
            if (vertLGX2.ShowLine)
                UpdateUIRepresentation(vertLineX2, vertX2Grid, vertLGX2.PrePosInData.DataToScreen(transform), vertLGX2);
            if (horizLGY1.ShowLine)
                UpdateUIRepresentation(horizLineY1, horizY1Grid, horizLGY1.PrePosInData.DataToScreen(transform), horizLGY1);
            if (horizLGY2.ShowLine)
                UpdateUIRepresentation(horizLineY2, horizY2Grid, horizLGY2.PrePosInData.DataToScreen(transform), horizLGY2);
        }

        /// <summary>
        /// Moves every visible line to the current mouse position but does not store PrePosInData.
        /// The next viewport change will therefore put the lines back at their last stored data
        /// positions.
        /// </summary>
        protected void UpdateUIRepresentation() {
            Point currentMousePos = Mouse.GetPosition(this);
            if (vertLGXc.ShowLine)
                UpdateUIRepresentation(vertLineXc, vertXcGrid, currentMousePos, vertLGXc);
            if (vertLGX1.ShowLine)
                UpdateUIRepresentation(vertLineX1, vertX1Grid, currentMousePos, vertLGX1);
            if (vertLGX2.ShowLine)
                UpdateUIRepresentation(vertLineX2, vertX2Grid, currentMousePos, vertLGX2);
            if (horizLGY1.ShowLine)
                UpdateUIRepresentation(horizLineY1, horizY1Grid, currentMousePos, horizLGY1);
            if (horizLGY2.ShowLine)
                UpdateUIRepresentation(horizLineY2, horizY2Grid, currentMousePos, horizLGY2);
        }


        /// <summary>
        /// Places one line at mousePos and returns that point in data coordinates. Callers store
        /// the result as the line's PrePosInData. Without a plotter it returns (0,0) and changes
        /// nothing.
        /// </summary>
        private Point UpdateUIRepresentation(Line line, Grid grid, Point mousePos, OneLineGraph lineGraph) {
            if (this.Plotter2D == null)
                return default(Point);

            CoordinateTransform transform = Plotter2D.Viewport.Transform;
            DataRect rectVisible = Plotter2D.Viewport.Visible;
            Rect rectOutput = Plotter2D.Viewport.Output;

            Point newPos = mousePos.ScreenToData(transform);
            Point currentScreenPos = mousePos;
            // A horizontal line spans the output from left to right at the cursor's Y, and its
            // dash offset is half the distance from the left edge to the cursor's X. For Left = 0
            // and X = 40, the offset is -20.
            if (lineGraph.Orientation == LineGraphOrientation.Horizontal) {
                lineGraph.SetLinePos(newPos.Y);
                line.X1 = rectOutput.Left;
                line.X2 = rectOutput.Right;
                line.Y1 = currentScreenPos.Y;
                line.Y2 = currentScreenPos.Y;
                line.StrokeDashOffset = (rectOutput.Left - mousePos.X) / 2;
                double gridHeight = grid.ActualHeight;
                double topGrid = mousePos.Y + lineGraph.BlockShift.Y;
                // The label normally sits BlockShift.Y below the cursor but flips above it if it
                // would cross Output.Bottom. For example, with Y = 380, shift 10, height 30 and
                // Bottom 400, 390 + 30 > 400 gives top = 380 - 10 - 30 = 340.
                if (topGrid + gridHeight > rectOutput.Bottom) {
                    topGrid = mousePos.Y - lineGraph.BlockShift.Y - gridHeight;
                }
                Canvas.SetTop(grid, topGrid);
            }
            else {
                // A vertical line reports its data X and spans the output from top to bottom at
                // the cursor's X.
                lineGraph.SetLinePos(newPos.X);
                line.X1 = currentScreenPos.X;
                line.X2 = currentScreenPos.X;
                line.Y1 = rectOutput.Top;
                line.Y2 = rectOutput.Bottom;
                line.StrokeDashOffset = (rectOutput.Bottom - mousePos.Y) / 2;
                double gridWidth = grid.ActualWidth;
                double leftGrid = mousePos.X + lineGraph.BlockShift.X;
                // The label flips to the left of the cursor when it would cross Output.Right. For
                // example, with X = 480, shift 10, width 40 and Right 500, 490 + 40 > 500 gives
                // left = 480 - 10 - 40 = 430.
                if (leftGrid + gridWidth > rectOutput.Right) {
                    leftGrid = mousePos.X - lineGraph.BlockShift.X - gridWidth;
                }
                Canvas.SetLeft(grid, leftGrid);
            }
            return newPos;
        }

        /// <summary>
        /// Each line has its own stroke brush, which defaults to a semi-transparent blue with alpha
        /// 170 of 255.
        /// </summary>
        public static readonly DependencyProperty XcLineStrokeProperty =
            DependencyProperty.Register("XcLineStroke", typeof(Brush), typeof(TwoHorizOneVertLineGraphs),
                new PropertyMetadata(new SolidColorBrush(Color.FromArgb(170, 0, 0, 255))));
        public Brush XcLineStroke {
            get { return (Brush)GetValue(XcLineStrokeProperty); }
            set { SetValue(XcLineStrokeProperty, value); }
        }
        public static readonly DependencyProperty X1LineStrokeProperty =
            DependencyProperty.Register("X1LineStroke", typeof(Brush), typeof(TwoHorizOneVertLineGraphs),
                new PropertyMetadata(new SolidColorBrush(Color.FromArgb(170, 0, 0, 255))));
        public Brush X1LineStroke {
            get { return (Brush)GetValue(X1LineStrokeProperty); }
            set { SetValue(X1LineStrokeProperty, value); }
        }
        public static readonly DependencyProperty X2LineStrokeProperty =
            DependencyProperty.Register("X2LineStroke", typeof(Brush), typeof(TwoHorizOneVertLineGraphs),
                new PropertyMetadata(new SolidColorBrush(Color.FromArgb(170, 0, 0, 255))));
        public Brush X2LineStroke {
            get { return (Brush)GetValue(X2LineStrokeProperty); }
            set { SetValue(X2LineStrokeProperty, value); }
        }
        public static readonly DependencyProperty Y1LineStrokeProperty =
            DependencyProperty.Register("Y1LineStroke", typeof(Brush), typeof(TwoHorizOneVertLineGraphs),
                new PropertyMetadata(new SolidColorBrush(Color.FromArgb(170, 0, 0, 255))));
        public Brush Y1LineStroke {
            get { return (Brush)GetValue(Y1LineStrokeProperty); }
            set { SetValue(Y1LineStrokeProperty, value); }
        }
        public static readonly DependencyProperty Y2LineStrokeProperty =
            DependencyProperty.Register("Y2LineStroke", typeof(Brush), typeof(TwoHorizOneVertLineGraphs),
                new PropertyMetadata(new SolidColorBrush(Color.FromArgb(170, 0, 0, 255))));
        public Brush Y2LineStroke {
            get { return (Brush)GetValue(Y2LineStrokeProperty); }
            set { SetValue(Y2LineStrokeProperty, value); }
        }

        /// <summary>
        /// One thickness is shared by all five lines and defaults to 3.0.
        /// </summary>
        public static readonly DependencyProperty LineStrokeThicknessProperty =
            DependencyProperty.Register(
            "LineStrokeThickness",
            typeof(double),
            typeof(TwoHorizOneVertLineGraphs),
            new PropertyMetadata(3.0));
        public double LineStrokeThickness {
            get { return (double)GetValue(LineStrokeThicknessProperty); }
            set { SetValue(LineStrokeThicknessProperty, value); }
        }

        /// <summary>
        /// One dash pattern is shared by all five lines and defaults to {1, 1}, equal dash and gap.
        /// The dash offsets set in UpdateUIRepresentation shift this pattern.
        /// </summary>
        public static readonly DependencyProperty LineStrokeDashArrayProperty =
        DependencyProperty.Register(
            "LineStrokeDashArray",
            typeof(DoubleCollection),
            typeof(TwoHorizOneVertLineGraphs),
            new FrameworkPropertyMetadata(DoubleCollectionHelper.Create(new double[] { 1, 1 })));

        /// <summary>
        /// A settable collection is kept so the pattern can be replaced through the dependency
        /// property, for example from XAML.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public DoubleCollection LineStrokeDashArray {
            get { return (DoubleCollection)GetValue(LineStrokeDashArrayProperty); }
            set { SetValue(LineStrokeDashArrayProperty, value); }
        }

        // === INotifyPropertyChanged members ===

        /// <summary>Event raised when a property changes.</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Raises the PropertyChanged event.</summary>
        /// <param name="propertyName">The name of the property that was changed.</param>
        protected void RaisePropertyChanged(string propertyName) {
            // The event is raised only when a handler is attached.
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        // === end of INotifyPropertyChanged members ===
    }
}
