/*
 * Draws two draggable vertical cursor lines, A and B, over a plot, each labelled with its X value
 * in data coordinates. For every line graph in ItemSource, each line also gets a marker snapped to
 * that graph's visible point nearest the cursor in X. A change of ItemSource rebuilds three
 * index-aligned collections (searchers, markersA and markersB), and UpdateUIRepresentation walks
 * them in step with ItemSource. Hovering the hit line behind a cursor enters drag mode, which
 * moves that line with the mouse and disables plotter navigation until the button is released or
 * Enter is pressed. Each line's last position is kept in data coordinates so viewport changes can
 * reproject it, and UpdateDistance then shows the X gap between A and B.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using Microsoft.Research.DynamicDataDisplay.Common.DataSearch;
using System.ComponentModel;
using Microsoft.Research.DynamicDataDisplay.Navigation;
using System.Windows.Media;
using System.Collections.ObjectModel;
using Microsoft.Research.DynamicDataDisplay.Common.Auxiliary;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using System.Windows.Shapes;
using Microsoft.Research.DynamicDataDisplay.Charts;

namespace Microsoft.Research.DynamicDataDisplay.Charts.Navigation {
	public partial class TwoVerticalABLineGraph : ContentGraph, INotifyPropertyChanged {
		#region dependency properties
		/// <summary>Identifies the <see cref="ItemSource"/> dependency property. </summary>
		public static readonly DependencyProperty ItemSourceProperty =
			DependencyProperty.Register(
			  "ItemSource",
			  typeof(IList<LineGraph>), typeof(TwoVerticalABLineGraph),
			  new FrameworkPropertyMetadata(null, OnItemSourcChanged));

		/// <summary>
		/// custom logic for handling property change
		/// </summary>
		private static void OnItemSourcChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			TwoVerticalABLineGraph graph = (TwoVerticalABLineGraph)d;

			// Everything built for the previous source is torn down first: the searchers, the
			// lookup dictionary and both marker sets, with the markers also removed from the
			// content canvas.
			graph.searchers.Clear();
			graph.dictionary.Clear();

			foreach (FrameworkElement marker in graph.markersA) {
				graph.content.Children.Remove(marker);
			}

			graph.markersA.Clear();

			foreach (var marker in graph.markersB) {
				graph.content.Children.Remove(marker);
			}
			graph.markersB.Clear();

			// unsubscribe from old element's events
			IList<LineGraph> oldValue = e.OldValue as IList<LineGraph>;
			// Unsubscribing the old graphs stops them from driving searcher rebuilds for a list
			// this element no longer shows.
			if (oldValue != null) {
				foreach (var lineSource in oldValue) {
					lineSource.VisiblePointsChanged -= graph.Source_VisiblePointsChanged;
				}
			}

			IList<LineGraph> newValue = e.NewValue as IList<LineGraph>;

			if (newValue != null) {
				foreach (var lineSource in newValue) {
					// Asking for visible points makes each source publish the point list that its
					// searcher is built over.
					lineSource.ProvideVisiblePoints = true;
					lineSource.VisiblePointsChanged += graph.Source_VisiblePointsChanged;

					// Every source gets a searcher slot, null until it has visible points, so
					// searchers stay matched to ItemSource and the markers by index.
					var searcher = lineSource.VisiblePoints != null ? new SortedXSearcher1d(lineSource.VisiblePoints) : null;
					graph.searchers.Add(searcher);
					graph.dictionary.Add(lineSource, searcher);
                    // Each source gets one marker per line, added in the same order, so index i in
                    // markersA and markersB refers to ItemSource[i].
                    FrameworkElement marker = graph.GetMarker();
					graph.markersA.Add(marker);
					graph.content.Children.Add(marker);

                    marker = graph.GetMarker();
                    graph.markersB.Add(marker);
                    graph.content.Children.Add(marker);
				}
			}

			// Redraw at once so any shown line picks up markers for the new sources at the current
			// mouse position.
			graph.UpdateUIRepresentation();

		}

		/// <summary>Gets or sets the item source.
		/// It is a list of <see cref="LineGraph"/>s.
		/// Each source element will be represented as a marker on the plotter.</summary>
		/// <value>The item source.</value>
		public IList<LineGraph> ItemSource {
			get { return (IList<LineGraph>)GetValue(ItemSourceProperty); }
			set { SetValue(ItemSourceProperty, value); }
		}

		#endregion

		#region public

		private bool showLineA = false;
		/// <summary>Gets or sets the flag that indicates whether this element must be visible or not.</summary>
		/// <value>if <c>true</c> line A will be visible; otherwise <c>false</c>.</value>
		public bool ShowLineA {
			get { return showLineA; }
			set {
				showLineA = value;
				// Turning the line on snaps it to where the mouse is now and stores that spot.
				// Turning it off keeps the stored position and only updates marker visibility.
				if (showLineA) {
					prePosAInData = UpdateUIRepresentation(vertLineA, vertTextBlockA, vertGridA,
						 Mouse.GetPosition(this), markersA);
					UpdateDistance();
				}
				UpdateMarkersVisibility();
				RaisePropertyChanged("ShowLineA");
			}
		}

		private bool showLineB = false;
		/// <summary>Gets or sets the flag that indicates whether this element must be visible or not.</summary>
		/// <value>if <c>true</c> line B will be visible; otherwise <c>false</c>.</value>
		public bool ShowLineB {
			get { return showLineB; }
			set {
				showLineB = value;
				if (showLineB) {
					prePosBInData = UpdateUIRepresentation(vertLineB, vertTextBlockB, vertGridB,
						 Mouse.GetPosition(this), markersB);
					UpdateDistance();
				}
				UpdateMarkersVisibility();
				RaisePropertyChanged("ShowLineB");
			}
		}

		/// <summary>
		/// Gates marker visibility: with it off, UpdateMarkersVisibility hides every marker on both
		/// lines.
		/// </summary>
		private bool showTip = false;

		public bool ShowTip {
			get { return showTip; }
			set {
				showTip = value;
				RaisePropertyChanged("ShowTip");
				UpdateMarkersVisibility();
			}
		}

		private bool showDistance;
		/// <summary>Gets or sets the flag that indicates whether this element must be visible or not.</summary>
		/// <value>if <c>true</c> distance between Lines A and B will be visible; otherwise <c>false</c>.</value>
		public bool ShowDistance {
			get { return showDistance; }
			set {
				showDistance = value;
				RaisePropertyChanged("ShowDistance");
			}
		}

		/// <summary>
		/// Holds the formatted gap text that UpdateDistance writes; the setter raises
		/// PropertyChanged so bound views refresh.
		/// </summary>
		private string distance = "";
		/// <summary>Serves only for UpdateDistance. Belongs neither to CustomFormat nor to DataRect.</summary>
		public string Distance {
			get { return distance; }
			set {
				distance = value;
				RaisePropertyChanged("Distance");
			}
		}

        /// <summary>
        /// Used as a composite format with the already formatted value as argument {0}, applied
        /// after TextMapping or rounding. Changing it raises nothing and redraws nothing, so it
        /// shows on the next update.
        /// </summary>
        private string customFormat = null;
        public string CustomFormat {
			get { return customFormat; }
			set {
				if (customFormat != value) {
					customFormat = value;
				}
			}
		}

        /// <summary>
        /// Maps a data X value, or a distance, to label text; returning null falls back to
        /// GetRoundedValue.
        /// </summary>
        private Func<double, string> textMapping = null;

        public Func<double, string> TextMapping {
			get { return textMapping; }
			set {
				if (textMapping != value) {
					textMapping = value;
				}
			}
		}

        public static readonly DependencyProperty UseDashOffsetProperty =
			DependencyProperty.Register("UseDashOffset", typeof(bool), typeof(TwoVerticalABLineGraph),
				new FrameworkPropertyMetadata(true, UpdateUIRepresentation));

		private static void UpdateUIRepresentation(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			var p = (TwoVerticalABLineGraph)d;
			// Turning the offset on redraws, which sets StrokeDashOffset again from the mouse
			// position. Turning it off clears the local offset on both lines.
			if ((bool)e.NewValue) {
				p.UpdateUIRepresentation();
			}
			else {
				p.vertLineA.ClearValue(Shape.StrokeDashOffsetProperty);
				p.vertLineB.ClearValue(Shape.StrokeDashOffsetProperty);
			}
		}

		public bool UseDashOffset {
			get { return (bool)GetValue(UseDashOffsetProperty); }
			set { SetValue(UseDashOffsetProperty, value); }
		}

        public Brush LineStroke {
			get {
				return (Brush)GetValue(LineStrokeProperty);
			}
			set {
				SetValue(LineStrokeProperty, value);
			}
		}

		public double LineStrokeThickness {
			get {
				return (double)GetValue(LineStrokeThicknessProperty);
			}
			set {
				SetValue(LineStrokeThicknessProperty, value);
			}
		}

		[SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
		public DoubleCollection LineStrokeDashArray {
			get {
				return (DoubleCollection)GetValue(LineStrokeDashArrayProperty);
			}
			set {
				SetValue(LineStrokeDashArrayProperty, value);
			}
		}

		/// <summary>
		/// The default stroke is a translucent blue with alpha 170.
		/// </summary>
		public static readonly DependencyProperty LineStrokeProperty =
			  DependencyProperty.Register("LineStroke", typeof(Brush), typeof(TwoVerticalABLineGraph), new PropertyMetadata(
				  new SolidColorBrush(Color.FromArgb(170, 0, 0, 255))));

		public static readonly DependencyProperty LineStrokeThicknessProperty =
			  DependencyProperty.Register("LineStrokeThickness", typeof(double), typeof(TwoVerticalABLineGraph), new PropertyMetadata(
				  3.0));

		public static readonly DependencyProperty LineStrokeDashArrayProperty =
			  DependencyProperty.Register(
			  "LineStrokeDashArray",
			  typeof(DoubleCollection), typeof(TwoVerticalABLineGraph),
			  new FrameworkPropertyMetadata
				  (
					  DoubleCollectionHelper.Create(new double[] { 1, 1 })
				  ));
		#endregion

		/// <summary>
		/// Pixel gap between the cursor and its value label, used on either side of the line.
		/// </summary>
		private Vector blockShift = new Vector(3, 3);
		/// <summary>
		/// Last position of line A in data coordinates, so a pan or zoom can put the line back at
		/// the same data X.
		/// </summary>
		private Point prePosAInData;
		private Point prePosBInData;
		/// <summary>
		/// The previous result is passed back into each search and then overwritten, across all
		/// searchers in turn.
		/// </summary>
		private SearchResult1d searchResult = SearchResult1d.Empty;
		/// <summary>
		/// One slot per ItemSource item, null while that source has no visible points.
		/// </summary>
		private Collection<SortedXSearcher1d> searchers = new Collection<SortedXSearcher1d>();
		/// <summary>
		/// Used to check that a VisiblePointsChanged sender belongs to the current ItemSource.
		/// </summary>
		private Dictionary<PointsGraphBase, SortedXSearcher1d> dictionary = new Dictionary<PointsGraphBase, SortedXSearcher1d>();
		private Collection<FrameworkElement> markersA = new Collection<FrameworkElement>();
		private Collection<FrameworkElement> markersB = new Collection<FrameworkElement>();

        MouseNavigation mouseNavigation;
		public MouseNavigation MouseNavigation {
			get { return mouseNavigation; }
		}

        public TwoVerticalABLineGraph(MouseNavigation mouseNavigation) {
			InitializeComponent();

			// The element is its own DataContext so its markup can bind to properties such as
			// ShowDistance and Distance.
			DataContext = this;
			this.mouseNavigation = mouseNavigation;
			mouseNavigation.Plotter.KeyUp += TwoVerticalABLineGraph_KeyUp;
			this.MouseMove += TwoVerticalABLineGraph_MouseMove;
			this.MouseLeftButtonUp += TwoVerticalABLineGraph_MouseLeftButtonUp;
			this.MouseLeftButtonDown += TwoVerticalABLineGraph_MouseLeftButtonDown;

			// The hit lines behind A and B start drag mode on enter and end it on leave.
			behindVertLineA.MouseEnter += vertLine_MouseEnter;
			behindVertLineB.MouseEnter += vertLine_MouseEnter;
			behindVertLineA.MouseLeave += vertLine_MouseLeave;
			behindVertLineB.MouseLeave += vertLine_MouseLeave;
		}

		/// <summary>
		/// Enter cancels any drag and gives the mouse back to plot navigation, even while the
		/// button is still held.
		/// </summary>
		private void TwoVerticalABLineGraph_KeyUp(object sender, KeyEventArgs e) {
			//check if "Enter" key is pressed
			if (e.Key == Key.Enter) {
				mouseNavigation.Cursor = System.Windows.Input.Cursors.Arrow;
				isDragLineA = isDragLineB = false;
				mouseNavigation.MouseNavigationEnable = true;
			}
		}

		/// <summary>
		/// Set by TwoVerticalABLineGraph_MouseLeftButtonDown and restored by TwoVerticalABLineGraph_MouseLeftButtonUp.
		/// </summary>
		private bool preShowDistance;

		/// <summary>
		/// The current ShowDistance is saved for restore on release; a press that starts a drag
		/// forces the gap to show while dragging.
		/// </summary>
		private void TwoVerticalABLineGraph_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
			preShowDistance = ShowDistance;
			if (isDragLineA || isDragLineB) {
				ShowDistance = true;
			}
		}

		private void TwoVerticalABLineGraph_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
			ShowDistance = preShowDistance; //Back to normal behaviour: distance will set only if the mouse is over Line A or B
		}

        private bool isDragLineA = false;
		private bool isDragLineB = false;
        private void TwoVerticalABLineGraph_MouseMove(object sender, MouseEventArgs e) {
			// The line follows only while the left button is held and drag mode is on; A takes
			// precedence if both flags are set. Handled keeps the move from reaching other
			// handlers.
			if (e.MouseDevice.LeftButton == MouseButtonState.Pressed) {
				if (isDragLineA)
					prePosAInData = UpdateUIRepresentation(vertLineA, vertTextBlockA, vertGridA,
						 Mouse.GetPosition(this), markersA);
				else if (isDragLineB)
					prePosBInData = UpdateUIRepresentation(vertLineB, vertTextBlockB, vertGridB,
						 Mouse.GetPosition(this), markersB);
				if (isDragLineA || isDragLineB) {
					UpdateDistance();
					e.Handled = true;
				}
			}
		}

		private void vertLine_MouseLeave(object sender, MouseEventArgs e) {
			// Leaving the hit line ends the drag only once the button is up, so a fast drag that
			// outruns the thin line keeps going while the button is held.
			if (e.MouseDevice.LeftButton == MouseButtonState.Released) {
				MouseNavigation.Cursor = System.Windows.Input.Cursors.Arrow;
				isDragLineA = isDragLineB = false;
				MouseNavigation.MouseNavigationEnable = true;
			}
		}
		/// <summary>
		/// Set properties IsDragLineA (IsDragLineB), if the mouse cursor is over the behindVertLineA (behindVertLineB).
		/// </summary>
		private void vertLine_MouseEnter(object sender, MouseEventArgs e) {
			// The sender's name tells which hit line was entered. Navigation is switched off so
			// the drag moves the line instead of panning the plot.
			if ((sender as Line).Name == "behindVertLineA") {
				if (ShowLineA) {
					isDragLineA = true;
					MouseNavigation.Cursor = System.Windows.Input.Cursors.SizeWE;
					MouseNavigation.MouseNavigationEnable = false;
				}
			}
			else
				if ((sender as Line).Name == "behindVertLineB") {
					isDragLineB = true;
					MouseNavigation.Cursor = System.Windows.Input.Cursors.SizeWE;
					MouseNavigation.MouseNavigationEnable = false;
				}
		}

        /// <summary>
        /// Places line A at a given screen point instead of the mouse. The backing field is set
        /// directly, so the ShowLineA setter's marker visibility update does not run here.
        /// </summary>
        public void ShowLineAOnScreen(Point pos) {
			showLineA = true;

            prePosAInData = UpdateUIRepresentation(vertLineA, vertTextBlockA, vertGridA,
					pos, markersA);
			UpdateDistance();
            RaisePropertyChanged("ShowLineA");
		}

        public void ShowLineBOnScreen(Point pos) {
			showLineB = true;

			prePosBInData = UpdateUIRepresentation(vertLineB, vertTextBlockB, vertGridB,
					pos, markersB);
			UpdateDistance();
			RaisePropertyChanged("ShowLineB");
		}



		private void Source_VisiblePointsChanged(object sender, EventArgs e) {
			PointsGraphBase lineSource = (PointsGraphBase)sender;
			// Events from graphs outside the current ItemSource are ignored.
			if (dictionary.ContainsKey(lineSource)) {
				// The searcher is replaced in the source's own slot, so that searchers keep the same
				// order as ItemSource and the marker lists, which UpdateUIRepresentation relies on.
				// The slot is null while the source has no visible points.
				int i = ItemSource.IndexOf((LineGraph)lineSource);
				searchers[i] = lineSource.VisiblePoints != null ? new SortedXSearcher1d(lineSource.VisiblePoints) : null;
				dictionary[lineSource] = searchers[i];
			}
		}

		/// <summary>
		/// Markers start hidden and disabled. UpdateUIRepresentation enables those that find a
		/// point, and UpdateMarkersVisibility turns enabled markers visible.
		/// </summary>
		private FrameworkElement GetMarker() {
			return new MarkerWithTip {
				Visibility = Visibility.Hidden,
				IsEnabled = false,
				EllipseStroke = Brushes.Red,
				EllipseFill = Brushes.Pink,
				ShowTip = true
			};
		}

		/// <summary>
		/// Stored data positions are converted back to screen points, so after a pan or zoom each
		/// line sits on the same data X as before.
		/// </summary>
		protected override void OnViewportPropertyChanged(ExtendedPropertyChangedEventArgs e) {
			CoordinateTransform transform = Plotter2D.Viewport.Transform;
			if (showLineA)
				UpdateUIRepresentation(vertLineA, vertTextBlockA, vertGridA, prePosAInData.DataToScreen(transform),
					markersA);
			if (showLineB)
				UpdateUIRepresentation(vertLineB, vertTextBlockB, vertGridB, prePosBInData.DataToScreen(transform),
					markersB);
			 UpdateDistance();
		}

		/// <summary>
		/// Moves every shown line to the current mouse position, for example after ItemSource or
		/// UseDashOffset changes.
		/// </summary>
		protected void UpdateUIRepresentation() {
			Point mousePosition = Mouse.GetPosition(this);
			if (showLineA)
				 UpdateUIRepresentation(vertLineA, vertTextBlockA, vertGridA, mousePosition,
					markersA);
			if (showLineB)
				UpdateUIRepresentation(vertLineB, vertTextBlockB, vertGridB, mousePosition,
					markersB);
			 UpdateDistance();
		}

		/// <summary>
		/// Converts a screen point to data, snaps the line to the nearest point, places that
		/// source's marker and label, and returns the unsnapped data position. The loop overwrites
		/// posInScreen, so the line lands on the hit from the last searcher that finds one. The
		/// label and return value still use the raw point's X.
		/// </summary>
		private Point UpdateUIRepresentation(Line verLine, TextBlock vertTextBlock, Grid vertGrid,
				Point mousePos, Collection<FrameworkElement> markers) {

			// Without a plotter there is no transform, so nothing is drawn and the origin is
			// returned.
			if (Plotter2D == null)
				return new Point();

			CoordinateTransform transform = Plotter2D.Viewport.Transform;
			DataRect dataRect = Plotter2D.Viewport.Visible;
			Rect outputRect = Plotter2D.Viewport.Output;

			Point posInData = mousePos.ScreenToData(transform);
			Point posInScreen = mousePos;

			if (ItemSource != null) {
				int i = -1;
				foreach (var searcher in searchers) {
					i++;
					if (searcher != null) {
						searchResult = searcher.SearchXBetweenByClosing(posInData.X, searchResult);
						if (!searchResult.IsEmpty) {
							// Searchers, ItemSource and markers are matched by index i.
							Point nearestPoint = ItemSource[i].VisiblePoints[searchResult.Index];
							posInScreen = nearestPoint.DataToScreen(transform);
							((MarkerWithTip)(markers[i])).ValueText = nearestPoint.Y.ToString();
							// The marker is put 5 pixels left of the point and centred on it
							// vertically by half its current height.
							Canvas.SetLeft(markers[i], posInScreen.X - 5);
							Canvas.SetTop(markers[i], posInScreen.Y - markers[i].ActualHeight / 2);
							markers[i].IsEnabled = true;
						}
						else {
							(markers[i] as MarkerWithTip).IsEnabled = false;
						}
					}
				}
			}

			// The line runs the full height of the output area.
			verLine.X1 = posInScreen.X;
			verLine.X2 = posInScreen.X;
			verLine.Y1 = outputRect.Top;
			verLine.Y2 = outputRect.Bottom;

			// Offsetting the dash pattern by half the distance from the bottom edge moves the
			// dashes as the mouse moves vertically, while UseDashOffset is on.
			if (UseDashOffset)
				verLine.StrokeDashOffset = (outputRect.Bottom - mousePos.Y) / 2;

			// The label comes from TextMapping; if that is unset or returns null, it comes from
			// GetRoundedValue, and CustomFormat then wraps the result.
			string stringValue = null;

            double unroundedValue = posInData.X;
			if (textMapping != null)
				stringValue = textMapping(unroundedValue);
			if (stringValue == null)
                stringValue = GetRoundedValue(dataRect.XMin, dataRect.XMax, unroundedValue);

            if (!string.IsNullOrEmpty(customFormat))
				stringValue = string.Format(customFormat, stringValue);

			vertTextBlock.Text = stringValue;

			// The label flips to the left of the cursor if it would pass the right edge. With the
			// mouse at 500, a width of 60 and the edge at 550, 503 + 60 = 563 > 550, so the left
			// becomes 500 - 3 - 60 = 437.
			double blockWidth = vertGrid.ActualWidth;
			double blockLeft = mousePos.X + blockShift.X;
			if (blockLeft + blockWidth > outputRect.Right) {
				blockLeft = mousePos.X - blockShift.X - blockWidth;
			}
			Canvas.SetLeft(vertGrid, blockLeft);

			return posInData;
		}

		private void UpdateDistance() {
			// The gap exists only while both lines are shown. It is read back from the lines'
			// current screen X and converted to data as B minus A, so it is negative when B is
			// left of A.
			if (showLineA && showLineB && Plotter2D != null) {
				CoordinateTransform transform = Plotter2D.Viewport.Transform;
				DataRect datarect = Plotter2D.Viewport.Visible;
				Rect outputRect = Plotter2D.Viewport.Output;
				string stringValue = null;
                Point posBInData = new Point(vertLineB.X1, vertLineB.Y1).ScreenToData(transform);
				Point posAInData = new Point(vertLineA.X1, vertLineA.X2).ScreenToData(transform);
				double distanceInData = posBInData.X - posAInData.X;

				if (textMapping != null)
					stringValue = textMapping(distanceInData);
				if (stringValue == null)
					stringValue = GetRoundedValue(datarect.XMin, datarect.XMax, distanceInData);

                if (!string.IsNullOrEmpty(customFormat))
					stringValue = string.Format(customFormat, stringValue);

				Distance = stringValue;
				// The distance band starts at whichever line is further left, spans the absolute
				// gap and fills the output height.
				Canvas.SetLeft(distanceGrid, (vertLineA.X1 < vertLineB.X1 ?
					vertLineA.X1 : vertLineB.X1));
                distanceGrid.Height = outputRect.Bottom - outputRect.Top;
                distanceGrid.Width = Math.Abs(vertLineB.X1 - vertLineA.X1);

			}
		}

		/// <summary>
		/// Returns the mdified min string presentation of value.
		/// </summary>
		protected string GetRoundedValue(double min, double max, double value) {
			double valueToString = value;
			// The default is three significant digits. A visible span between 1000 and 1000000
			// switches to no decimals, so 1234.56 shows as 1235. A negative difference log
			// overrides both: -2 gives G4.
			int minDifferenceLog = RoundingHelper.GetDifferenceLog(min, max);
			string format = "G3";
			double difference = Math.Abs(max - min);
			if (1000 < difference && difference < 1000000) {
				format = "F0";
			}
			if (minDifferenceLog < 0)
				format = "G" + (-minDifferenceLog + 2).ToString();
			return valueToString.ToString(format);
		}

		private void UpdateMarkersVisibility() {
			// A marker is visible only when tips are on, its line is shown and it found a point in
			// the last update.
			if (showTip) {
				if (showLineA) {
					foreach (MarkerWithTip marker in markersA) {
						if (marker.IsEnabled)
							marker.Visibility = Visibility.Visible;
						else
							marker.Visibility = Visibility.Hidden;
					}
				}
				else {
					foreach (MarkerWithTip marker in markersA) {
						marker.Visibility = Visibility.Hidden;
					}
				}

				if (showLineB) {
					foreach (MarkerWithTip marker in markersB) {
						if (marker.IsEnabled)
							marker.Visibility = Visibility.Visible;
						else
							marker.Visibility = Visibility.Hidden;
					}
				}
				else {
					foreach (MarkerWithTip marker in markersB) {
						marker.Visibility = Visibility.Hidden;
					}
				}
			}
			else {
				foreach (MarkerWithTip marker in markersA) {
					marker.Visibility = Visibility.Hidden;
				}
				foreach (MarkerWithTip marker in markersB) {
					marker.Visibility = Visibility.Hidden;
				}
			}
		}

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Raises PropertyChanged for the named property if anyone is subscribed.
		/// </summary>
		protected void RaisePropertyChanged(string propertyName) {
			if (PropertyChanged != null) {
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion
	}
}
