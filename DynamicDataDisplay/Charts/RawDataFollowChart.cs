using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Research.DynamicDataDisplay.Charts;

namespace Microsoft.Research.DynamicDataDisplay.Charts
{
    using System.ComponentModel;
    using Microsoft.Research.DynamicDataDisplay.Navigation;

    /// <summary>
    /// Represents marker over raw data.
    /// </summary>
    [ContentProperty("MarkerTemplate")]
    public class RawDataFollowChart : ViewportHostPanel, INotifyPropertyChanged
    {
        private MouseNavigation mouseNavigation;

        public delegate void MarkerPositionChangedHandler(object sender, MarkerEventArgs e);

        #region MouseNavigationLeftButtonUp event

        /// <summary>
        /// Event which is invoked when left mouse button is up while in custom mouse mode
        /// </summary>
        public event MouseNavigationLeftButtonUpHandler MouseNavigationLeftButtonUp;
        public delegate void MouseNavigationLeftButtonUpHandler(object sender, MouseNavigationButtonEventArgs e);

        #endregion

        #region Marker Template

        public static readonly DependencyProperty MarkerTemplateProperty =
            DependencyProperty.Register("MarkerTemplate", typeof(DataTemplate), typeof(RawDataFollowChart),
            new FrameworkPropertyMetadata(null, OnMarkerTemplateChanged));

        /// <summary>
        /// Marker template.
        /// </summary>
        public DataTemplate MarkerTemplate
        {
            get { return (DataTemplate)GetValue(MarkerTemplateProperty); }
            set { SetValue(MarkerTemplateProperty, value); }
        }

        /// <summary>
        /// Swaps the marker for one built from the new template, or for a hidden ellipse when the
        /// template is null. The old marker comes out of Children first so only one marker is ever
        /// drawn.
        /// </summary>
        private static void OnMarkerTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RawDataFollowChart chart = (RawDataFollowChart)d;
            DataTemplate newMarkerTemplate = (DataTemplate)e.NewValue;
            FrameworkElement newMarker;

            if (newMarkerTemplate != null)
            {
                newMarker = (FrameworkElement)newMarkerTemplate.LoadContent();
            }
            else
            {
                newMarker = CreateDefaultMarker();
            }

            chart.Children.Remove(chart.marker);
            // The Marker setter points the new marker's DataContext at followDataContext, so
            // template bindings keep working after the swap.
            chart.Marker = newMarker;

            chart.Children.Add(newMarker);
        }

        #endregion

        public static readonly DependencyProperty PointSourceProperty = DependencyProperty.Register(
          "PointSource",
          typeof(PointsGraphBase), typeof(RawDataFollowChart), new FrameworkPropertyMetadata(null,
              OnPointSourceChanged));

        /// <summary>
        /// Graph to follow for.
        /// </summary>
        public PointsGraphBase PointSource
        {
            get { return (PointsGraphBase)GetValue(PointSourceProperty); }
            set { SetValue(PointSourceProperty, value); }
        }

        /// <summary>
        /// The old source is unsubscribed first so its VisiblePointsChanged can no longer replace
        /// the searcher. ProvideVisiblePoints is turned on so the new graph publishes
        /// VisiblePoints. If it has none yet, the searcher is built later in
        /// Source_VisiblePointsChanged.
        /// </summary>
        private static void OnPointSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RawDataFollowChart chart = (RawDataFollowChart)d;

            var oldSource = e.OldValue as PointsGraphBase;
            if (oldSource != null)
            {
                oldSource.VisiblePointsChanged -= chart.Source_VisiblePointsChanged;
            }

            var newSource = e.NewValue as PointsGraphBase;
            if (newSource != null)
            {
                newSource.ProvideVisiblePoints = true;
                newSource.VisiblePointsChanged += chart.Source_VisiblePointsChanged;

                if (newSource.VisiblePoints != null)
                {
                    chart.searcher = new Common.DataSearch.SortedXSearcher1d(newSource.VisiblePoints);
                }
            }

            chart.UpdateUIRepresentation();
        }

        private Common.DataSearch.SortedXSearcher1d searcher;
        /// <summary>
        /// The previous result is passed back into each search. It is never reset when the source
        /// changes.
        /// </summary>
        private Common.DataSearch.SearchResult1d searchResult = Common.DataSearch.SearchResult1d.Empty;
        private FrameworkElement marker;
        private FollowDataContext followDataContext = new FollowDataContext();

        /// <summary>
        /// Initializes a new instance of the <see cref="RawDataFollowChart"/> class.
        /// </summary>
        public RawDataFollowChart()
        {
            // The default marker is a MarkerWithTip. MarkerTipText and MarkerTipVisible cast the
            // marker to that type, so they need a marker of this kind; UpdateUIRepresentation
            // sets its value text only on a marker of this kind.
            Marker = new MarkerWithTip();

            ViewportPanel.SetX(marker, 0);
            ViewportPanel.SetY(marker, 0);
            Children.Add(marker);
        }

        /// <summary>
        /// Creates default marker.
        /// </summary>
        /// <returns></returns>
        private static FrameworkElement CreateDefaultMarker()
        {
            Ellipse ellipse = new Ellipse
            {
                Width = 10,
                Height = 10,
                Stroke = Brushes.Green,
                StrokeThickness = 1,
                Fill = Brushes.LightGreen,
                Visibility = Visibility.Hidden
            };

            return ellipse;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RawDataFollowChart"/> class.
        /// </summary>
        /// <param name="pointSource">The point source.</param>
        /// <param name="mouseNavigation">The mouse navigation</param>
        public RawDataFollowChart(PointsGraphBase pointSource, MouseNavigation mouseNavigation) : this()
        {
            this.PointSource = pointSource;
            this.mouseNavigation = mouseNavigation;
        }

        /// <summary>
        /// Handles the MouseNavigationLeftButtonUp event of the mouseNavigation control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Microsoft.Research.DynamicDataDisplay.Navigation.MouseNavigationButtonEventArgs"/> instance containing the event data.</param>
        void mouseNavigation_MouseNavigationLeftButtonUp(object sender, MouseNavigationButtonEventArgs e)
        {
            e.ViewportPosition = this.followDataContext.Position;
            e.Index = (int)(this.PointSource as LineGraph).Tag;
            if (MouseNavigationLeftButtonUp != null)
                MouseNavigationLeftButtonUp(sender, e);
        }

        #region Marker property and its FollowDataContext

        /// <summary>
        /// Gets marker which is displayed on top of graph. Note that marker stays in final point that's visible.
        /// </summary>
        /// <value></value>
        [NotNull]
        public FrameworkElement Marker
        {
            get { return marker; }
            protected set
            {
                marker = value;
                marker.DataContext = followDataContext;

                PropertyChanged.Raise(this, "Marker");
            }
        }

        /// <summary>
        /// Gets or sets marker tip text
        /// </summary>
        public string MarkerTipText
        {
            get { return (Marker as MarkerWithTip).TipText; }
            set { (Marker as MarkerWithTip).TipText = value; }
        }

        /// <summary>
        /// Gets or sets the marker tip visible
        /// </summary>
        public bool MarkerTipVisible
        {
            get { return (Marker as MarkerWithTip).ShowTip; }
            set { (Marker as MarkerWithTip).ShowTip = value; }
        }

        /// <summary>
        /// Gets follow data context.
        /// </summary>
        /// <value></value>
        public FollowDataContext FollowDataContext
        {
            get { return followDataContext; }
        }

        #endregion

        /// <summary>
        /// Updates marker representation when it's data context is FollowDataContext
        /// </summary>
        /// <remarks>Better approach when marker can be any type</remarks>
        private void UpdateUIRepresentation()
        {
            // Without a plotter there is no CentralGrid to measure the mouse against, so nothing
            // changes.
            if (this.Plotter == null) return;
            PointsGraphBase source = PointSource;
            if (source == null || (source != null && source.VisiblePoints == null))
            {
                SetValue(IsMouseOverPropertyKey, false);
                SetValue(MarkerPositionPropertyKey, new Point(double.NaN, double.NaN));
                marker.Visibility = System.Windows.Visibility.Hidden;
                return;
            }

            Point absMousePos = Mouse.GetPosition(this.Plotter.CentralGrid);
            CoordinateTransform transform = this.Plotter.Transform;
            // Only the X of the mouse position is used; the search runs along X alone.
            Point mousePos = absMousePos.ScreenToViewport(transform);

            double xcoord = mousePos.X;

            searchResult = searcher.SearchXBetweenByClosing(xcoord, searchResult);
            // Set before the emptiness check, so ClosestPointIndex updates even when no point is
            // found. It defaults to -1 before the first search.
            SetValue(ClosestPointIndexPropertyKey, searchResult.Index);

            //here,if mouse isn't over the graph then no marker is displayed
            if (!searchResult.IsEmpty)
            {
                this.marker.Visibility = System.Windows.Visibility.Visible;
                IList<Point> data = source.VisiblePoints;

                Point curPoint = data[searchResult.Index];

                double xvalue = 0;

                Rect markerRect;
                // ActualWidth is 0 before the first layout, and then the marker sits exactly on
                // the point. Otherwise X is shifted by half the marker's width, less 10 pixels, in
                // data units. For example, a 110-pixel marker gives a 100-pixel rectangle, and
                // half of that width converted to data units is added.
                if (marker.ActualWidth > 0)
                {
                    markerRect = new Rect(0, 0, marker.ActualWidth - 10, marker.ActualHeight);
                    markerRect = markerRect.ScreenToData(transform);
                    xvalue = curPoint.X + markerRect.Width / 2;
                }
                else
                    xvalue = curPoint.X;

                marker.SetValue(ViewportPanel.XProperty, xvalue);
                if (Marker is MarkerWithTip)
                    (Marker as MarkerWithTip).ValueText = curPoint.Y + "";

                // A viewport that is not independent shares the source's data coordinates, so Y is
                // used as is.
                if (!this.Plotter.Viewport.IsIndependent)
                {
                    marker.SetValue(ViewportPanel.YProperty, curPoint.Y);
                }
                else
                {

                    // For an independent viewport, the source's visible Y range is mapped linearly
                    // onto this plotter's range, but only when both show the same XMax; otherwise
                    // Y keeps its last value. For example, with a source range of 0..10 and this
                    // range of 100..200, muilty is 10 and bias is 100, so Y 5 is drawn at 150.
                    if (this.Plotter.Visible.XMax == ((source.Plotter) as Plotter2D).Visible.XMax)
                    {
                        double muilty = this.Plotter.Visible.Height / (((source.Plotter) as Plotter2D).Visible.Height);
                        double bias = this.Plotter.Visible.YMin - muilty * ((source.Plotter) as Plotter2D).Visible.YMin;
                        marker.SetValue(ViewportPanel.YProperty, curPoint.Y * muilty + bias);
                    }
                }


                Point position = curPoint;
                followDataContext.Position = position;
                // The bounds are strict: a point on or beyond the visible Y edges hides the
                // marker. followDataContext.Position has still been updated to that point above.
                if (curPoint.Y < this.Plotter.Visible.YMax && curPoint.Y > this.Plotter.Visible.YMin)
                {
                    // SearchIndex and IsMouseOver are set before MarkerPosition because the
                    // MarkerPosition change handler reads them. IsMouseOver is set to false
                    // wherever the marker is hidden.
                    SetValue(SearchIndexPropertyKey, searchResult.Index);
                    SetValue(IsMouseOverPropertyKey, true);
                    SetValue(MarkerPositionPropertyKey, position);


                }
                else
                {

                    SetValue(IsMouseOverPropertyKey, false);
                    SetValue(MarkerPositionPropertyKey, new Point(double.NaN, double.NaN));
                    marker.Visibility = System.Windows.Visibility.Hidden;

                }
            }
            else
            {
                SetValue(IsMouseOverPropertyKey, false);
                SetValue(MarkerPositionPropertyKey, new Point(double.NaN, double.NaN));
                marker.Visibility = System.Windows.Visibility.Hidden;
            }
        }



        /// <summary>
        /// Gets <seealso cref="ClosestPointIndex"/> dependency property.
        /// </summary>
        public int ClosestPointIndex
        {
            get { return (int)GetValue(ClosestPointIndexProperty); }
        }

        private static readonly DependencyPropertyKey ClosestPointIndexPropertyKey =
          DependencyProperty.RegisterReadOnly(
            "ClosestPointIndex",
            typeof(int), typeof(RawDataFollowChart), new PropertyMetadata(-1));

        /// <summary>
        /// Gets index of nearest data point (dependency property)
        /// </summary>
        public static readonly DependencyProperty ClosestPointIndexProperty =
          ClosestPointIndexPropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey SearchIndexPropertyKey =
         DependencyProperty.RegisterReadOnly("SearchIndex", typeof(int), typeof(RawDataFollowChart),
         new PropertyMetadata(0));

        private static readonly DependencyPropertyKey IsMouseOverPropertyKey =
          DependencyProperty.RegisterReadOnly("IsMouseOver", typeof(bool), typeof(RawDataFollowChart),
          new PropertyMetadata(false));

        private static readonly DependencyPropertyKey MarkerPositionPropertyKey =
          DependencyProperty.RegisterReadOnly("MarkerPosition", typeof(Point), typeof(RawDataFollowChart),
          new PropertyMetadata(new Point(), OnMarkerPositionChanged));

        /// <summary>
        /// Fires only when MarkerPosition actually changes value. PointSource must be a LineGraph
        /// with a non-null Description and an int Tag; with no PointSource nothing is raised.
        /// </summary>
        private static void OnMarkerPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RawDataFollowChart chart = (RawDataFollowChart)d;
            if (chart.PointSource == null)
                return;

            MarkerEventArgs arg = new MarkerEventArgs() { Description = (chart.PointSource as LineGraph).Description.ToString(), Index = (int)(chart.PointSource as LineGraph).Tag, MarkerPosition = chart.MarkerPosition, SearchIndex = chart.SearchIndex, IsMouseOver = chart.IsMouseOver };
            if (chart.MarkerPositionChanged != null)
                chart.MarkerPositionChanged(chart, arg);

        }

        /// <summary>
        /// Gets <see cref="MarkerPosition"/> dependency property
        /// </summary>
        public static readonly DependencyProperty MarkerPositionProperty = MarkerPositionPropertyKey.DependencyProperty;

        /// <summary>
        /// Gets <see cref="SearchIndex"/> dependency property
        /// </summary>
        public static readonly DependencyProperty SearchIndexProperty = SearchIndexPropertyKey.DependencyProperty;

        /// <summary>
        /// Gets <see cref="IsMouseOver"/> dependency property
        /// </summary>
        public static readonly DependencyProperty IsMouseOverProperty = IsMouseOverPropertyKey.DependencyProperty;

        /// <summary>
        /// Gets marker position in data coordinates.
        /// Value is NaN if marker isn't visible
        /// </summary>
        public Point MarkerPosition
        {
            get { return (Point)GetValue(MarkerPositionProperty); }
        }

        /// <summary>
        /// Gets current index in visiblePoints array, where marker stands.
        /// </summary>
        public int SearchIndex
        {
            get { return (int)GetValue(SearchIndexProperty); }
        }

        /// <summary>
        /// Gets whether mouse is over some point
        /// </summary>
        public bool IsMouseOver
        {
            get { return (bool)GetValue(IsMouseOverProperty); }
        }

        /// <summary>
        /// Occurs when marker position has changed
        /// </summary>
        public event MarkerPositionChangedHandler MarkerPositionChanged;

        /// <summary>
        /// Fires when <see cref="ChartPanel.OnPlotterAttached"/> is called
        /// </summary>
        /// <param name="plotter">The plotter.</param>
        public override void OnPlotterAttached(Plotter plotter)
        {
            base.OnPlotterAttached(plotter);
            // Paired with the removals in OnPlotterDetaching, so a detached chart stops tracking
            // the mouse, and one attached again tracks it again.
            plotter.MainGrid.MouseMove += new MouseEventHandler(MainGrid_MouseMove);
            if (mouseNavigation != null)
                mouseNavigation.MouseNavigationLeftButtonUp += new MouseNavigation.MouseNavigationLeftButtonUpHandler(mouseNavigation_MouseNavigationLeftButtonUp);
        }

        private void MainGrid_MouseMove(object sender, MouseEventArgs e)
        {
            UpdateUIRepresentation();
        }

        /// <summary>
        /// Fires when <see cref="ChartPanel.OnPlotterDetaching"/> is called
        /// </summary>
        /// <param name="plotter">The plotter.</param>
        public override void OnPlotterDetaching(Plotter plotter)
        {
            // Removal works with a new delegate instance because delegates compare by target and
            // method.
            plotter.MainGrid.MouseMove -= new MouseEventHandler(MainGrid_MouseMove);
            if (mouseNavigation != null)
                mouseNavigation.MouseNavigationLeftButtonUp -= new MouseNavigation.MouseNavigationLeftButtonUpHandler(mouseNavigation_MouseNavigationLeftButtonUp);
            base.OnPlotterDetaching(plotter);
        }

        /// <summary>
        /// Fires when changes on underlying <see cref="Viewport2D"/> is observed,
        /// such as Restricion is changed, or Visible is changed
        /// </summary>
        /// <param name="sender">Object that sends event</param>
        /// <param name="e">Argument</param>
        protected override void Viewport_PropertyChanged(object sender, ExtendedPropertyChangedEventArgs e)
        {
            base.Viewport_PropertyChanged(sender, e);
            UpdateUIRepresentation();
        }

        /// <summary>
        /// Only the searcher is replaced here. The marker is redrawn on the next mouse move or
        /// viewport change.
        /// </summary>
        private void Source_VisiblePointsChanged(object sender, EventArgs e)
        {
            var source = (PointsGraphBase)sender;
            if (source.VisiblePoints != null)
            {
                this.searcher = new Common.DataSearch.SortedXSearcher1d(source.VisiblePoints);
            }
        }

        /// <summary>
        /// Occurs when property was changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
