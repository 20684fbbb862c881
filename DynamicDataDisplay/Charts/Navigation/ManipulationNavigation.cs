/*
 * Turns touch manipulation gestures into pans and zooms of a Plotter2D viewport. On attach it
 * chooses a listening panel from Placement, may narrow ManipulationMode to one axis, enables
 * manipulation on that panel and subscribes to its starting, delta and completed events. The
 * starting handler picks the active plotter from the plotter's IManipulatableNavigation children
 * and cancels the gesture if none of their panels contains every touch point. Delta events then
 * move or rescale the active viewport's Visible rect, and the completed handler clears the
 * per-gesture state. _ActiveManipulation, _IsScaleStarting and the scale start point and rect
 * carry state from one delta event to the next within a gesture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Research.DynamicDataDisplay.Common;
using Microsoft.Research.DynamicDataDisplay.ViewportRestrictions;
using System.Diagnostics;
using Microsoft.Research.DynamicDataDisplay.Navigation;

namespace Microsoft.Research.DynamicDataDisplay.Charts.Navigation
{
    /// <summary>Navigation that provides different manipulations of <see cref="Plotter2D"/>, such as
    /// translation and scaling.
    /// </summary>
    public class ManipulationNavigation : DependencyObject, IPlotterElement
    {
        /// <summary>Стартовый порог смещения, при котором перемещение может быть обнаружено</summary>
        readonly double TRANSLATION_LENGTH_THRESHOLD = 2;

        /// <summary>
        /// Bounds on a single event's delta scale. A component below 0.95 or above 1.05 on either
        /// axis means a pinch has begun: a delta of 1.06 starts scaling, while 1.03 does not.
        /// </summary>
        readonly Vector SCALE_THRESHOLD_LOWER = new Vector(0.95, 0.95);
        readonly Vector SCALE_THRESHOLD_UPPER = new Vector(1.05, 1.05);

        /// <summary>Флаг, сигнализирующий, что происходит изменение масштаба</summary>
        bool _IsScaleStarting = false;        
        /// <summary>
        /// Viewport point under the manipulation origin when scaling began. Every later zoom in the
        /// gesture passes it to ZoomX and ZoomY as the zoom point.
        /// </summary>
        Point _ScaleViewportStartPoint = new Point();
        /// <summary>
        /// Visible rect captured when scaling began. Each zoom is recomputed from this rect with
        /// the cumulative scale, so each event replaces the previous zoom rather than compounding
        /// it.
        /// </summary>
        DataRect _ScaleViewportStartDataRect = new DataRect();

        /// <summary>
        /// Once scaling, a delta scale within 0.999 to 1.001 on both axes causes no viewport update
        /// in that event.
        /// </summary>
        readonly Vector SCALE_SHAKE_THRESHOLD_LOWER = new Vector(0.999, 0.999);
        readonly Vector SCALE_SHAKE_THRESHOLD_UPPER = new Vector(1.001, 1.001);

        /// <summary>
        /// The manipulation this gesture is performing. Translate and Scale are never both set
        /// after a delta event, because starting to scale clears Translate, and translation
        /// detection stops once scaling has begun.
        /// </summary>
        NavigationManipulationModes _ActiveManipulation = NavigationManipulationModes.None;

        /// <summary>Panel, which recognizes manipulation gestures and passes them to this rect.</summary>
        private Panel _ListeningPanel;

        /// <summary>Panel, that hosts all viewport.</summary>
        private Panel _HostPanel;

        /// <summary>Active plotter: the <see cref="Plotter2D"/> whose listening panel contains all manipulators.
        /// </summary>
        private Plotter2D _ActivePlotter;

        /// <summary>Gets or sets manipulation mode of this <see cref="Plotter2D"/>.</summary>
        /// <value>The manipulation mode.</value>
        public NavigationManipulationModes ManipulationMode
        {
            get { return (NavigationManipulationModes)GetValue(ManipulationModeProperty); }
            set { SetValue(ManipulationModeProperty, value); }
        }

        /// <summary>Identifies the <see cref="ManipulationMode"/> dependency property.</summary>
        public static readonly DependencyProperty ManipulationModeProperty =
            DependencyProperty.Register(
              "ManipulationMode",
              typeof(NavigationManipulationModes),
              typeof(ManipulationNavigation),
              new FrameworkPropertyMetadata(NavigationManipulationModes.TranslateX | NavigationManipulationModes.TranslateY | NavigationManipulationModes.ScaleX | NavigationManipulationModes.ScaleY, 
                  OnManipulationModeChanged));

        /// <summary>
        /// Routes property changes to the instance, whose handler does nothing. A new mode is still
        /// read at the next gesture start and in every delta event.
        /// </summary>
        private static void OnManipulationModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ManipulationNavigation manipulationNavigation = (ManipulationNavigation)d;
            manipulationNavigation.OnManipulationModeChanged();
        }


        /// <summary>Gets or sets <see cref="AxisPlacement"/> value that indicates on which side of plotter
        /// manipulations are listened.<br/>
        /// If value is null, manipulations are listened on entire plotter space.</summary>
        /// <value>The placement.</value>
        public AxisPlacement? Placement
        {
            get { return (AxisPlacement?)GetValue(PlacementProperty); }
            set { SetValue(PlacementProperty, value); }
        }

        /// <summary>Identifies the <see cref="Placement"/> dependency property.</summary>
        public static readonly DependencyProperty PlacementProperty =
            DependencyProperty.Register(
              "Placement",
              typeof(AxisPlacement?),
              typeof(ManipulationNavigation),
              new FrameworkPropertyMetadata(null, OnPlacementChanged));

        /// <summary>
        /// Routes Placement changes to the instance, which moves the gesture handlers to the panel
        /// for the new placement.
        /// </summary>
        private static void OnPlacementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ManipulationNavigation manipulationNavigation = (ManipulationNavigation)d;
            manipulationNavigation.OnPlacementChanged();
        }

        /// <summary>Gets panel, that listens manipulation gestures.<br/>
        /// <seealso cref="Placement"/></summary>
        /// <value>The listening panel.</value>
        public Panel ListeningPanel
        {
            get { return _ListeningPanel; }
            private set { _ListeningPanel = value; }
        }

        #region IPlotterElement Members

        /// <summary>
        /// Set on attach and cleared on detach. SetListeningPanel and UpdateManipulationMode do
        /// nothing while it is null.
        /// </summary>
        private Plotter2D plotter;
        Plotter IPlotterElement.Plotter
        {
            get { return plotter; }
        }

        /// <summary>
        /// The cast throws InvalidCastException if the plotter is not a Plotter2D. ListeningPanel
        /// must be chosen before subscribing, because the handlers are added to whatever panel it
        /// holds at that moment, and detaching removes them from the same property.
        /// </summary>
        void IPlotterElement.OnPlotterAttached(Plotter plotter)
        {
            this.plotter = (Plotter2D)plotter;
            _HostPanel = plotter.MainGrid;

            SetListeningPanel(this.Placement);
            // Runs after the panel is chosen. For an axis placement it overwrites
            // ManipulationMode, replacing any value set before attachment.
            UpdateManipulationMode(this.Placement);

            if (_HostPanel != null)
            {
                // Without IsManipulationEnabled the panel raises no manipulation events.
                ListeningPanel.IsManipulationEnabled = true;

                ListeningPanel.ManipulationStarting += ParentUIElement_ManipulationStarting;
                ListeningPanel.ManipulationDelta += ParentUIElement_ManipulationDelta;
                ListeningPanel.ManipulationCompleted += ParentUIElement_ManipulationCompleted;
            }
        }

        void IPlotterElement.OnPlotterDetaching(Plotter plotter)
        {
            if (_HostPanel != null)
            {
                ListeningPanel.ManipulationStarting -= ParentUIElement_ManipulationStarting;
                ListeningPanel.ManipulationDelta -= ParentUIElement_ManipulationDelta;
                ListeningPanel.ManipulationCompleted -= ParentUIElement_ManipulationCompleted;
            }

            // Cleared after unsubscribing, so the next attach chooses a fresh panel.
            ListeningPanel = null;
            this.plotter = null;
        }

        #endregion

        private void OnManipulationModeChanged()
        {
        }

        private void OnPlacementChanged()
        {
            // Changing Placement after attach detaches and attaches again, so the handlers move
            // with ListeningPanel to the new placement's panel.
            Plotter2D attached = plotter;
            if (attached != null)
            {
                ((IPlotterElement)this).OnPlotterDetaching(attached);
                ((IPlotterElement)this).OnPlotterAttached(attached);
            }
            // When no plotter is attached, both calls return without effect because plotter is
            // null.
            SetListeningPanel(this.Placement);
            UpdateManipulationMode(this.Placement);
        }

        private void SetListeningPanel(AxisPlacement? placement)
        {
            if (plotter == null)
                return;

            // A null placement falls to the default branch and listens on the central grid. A
            // non-null value outside the four handled cases listens on the whole main grid.
            switch (placement)
            {
                case AxisPlacement.Left:
                    ListeningPanel = plotter.LeftPanel;
                    break;
                case AxisPlacement.Right:
                    ListeningPanel = plotter.RightPanel;
                    break;
                case AxisPlacement.Top:
                    ListeningPanel = plotter.TopPanel;
                    break;
                case AxisPlacement.Bottom:
                    ListeningPanel = plotter.BottomPanel;
                    break;
                default:
                    if (placement == null)
                        ListeningPanel = plotter.CentralGrid;
                    else
                        ListeningPanel = plotter.MainGrid;
                    break;
            }
        }

        private NavigationManipulationModes ManipulationModesToNavigationManipulationModes(ManipulationModes manipulationModes)
        {
            NavigationManipulationModes navigationManipulationModes = NavigationManipulationModes.None;

            if (manipulationModes.HasFlag(ManipulationModes.TranslateX))
                navigationManipulationModes |= NavigationManipulationModes.TranslateX;

            if (manipulationModes.HasFlag(ManipulationModes.TranslateY))
                navigationManipulationModes |= NavigationManipulationModes.TranslateY;

            if (manipulationModes.HasFlag(ManipulationModes.Scale))
                navigationManipulationModes |= NavigationManipulationModes.Scale;

            if (manipulationModes.HasFlag(ManipulationModes.Rotate))
                navigationManipulationModes |= NavigationManipulationModes.Rotate;

            return navigationManipulationModes;
        }

        /// <summary>
        /// The platform offers a single Scale mode, so requesting either ScaleX or ScaleY enables
        /// it, and the per-axis restriction is applied later in the delta handler. Example:
        /// TranslateX | ScaleX becomes TranslateX | Scale.
        /// </summary>
        private ManipulationModes NavigationManipulationModesToManipulationModes(NavigationManipulationModes navigationManipulationModes)
        {
            ManipulationModes manipulationModes = ManipulationModes.None;

            if (navigationManipulationModes.HasFlag(NavigationManipulationModes.TranslateX))
                manipulationModes |= ManipulationModes.TranslateX;

            if (navigationManipulationModes.HasFlag(NavigationManipulationModes.TranslateY))
                manipulationModes |= ManipulationModes.TranslateY;

            if (navigationManipulationModes.HasFlag(NavigationManipulationModes.ScaleX) || navigationManipulationModes.HasFlag(NavigationManipulationModes.ScaleY))
                manipulationModes |= ManipulationModes.Scale;

            if (navigationManipulationModes.HasFlag(NavigationManipulationModes.Rotate))
                manipulationModes |= ManipulationModes.Rotate;

            return manipulationModes;
        }

        /// <summary>
        /// When <see cref="ManipulationDelta.Scale"/> is transformed to screen point, we get new screen points for visual content:
        /// we should transform this points to viewport points and find delta between <see cref="DataRect"/> and new points.
        /// </summary>
        /// <param name="scale"></param>
        /// <returns></returns>
        private Vector ManipulationDeltaScaleToDataReactRatio(Vector scale)
        {
            // Inverts the cumulative scale to get the zoom ratio. Spreading the fingers to a
            // cumulative scale of 2 gives 0.5, and pinching to 0.5 gives 2.
            double ratioX = 1 / scale.X;
            double ratioY = 1 / scale.Y;
            Vector dataRectRatio = new Vector(ratioX, ratioY);
            return dataRectRatio;
        }

        private void UpdateManipulationMode(AxisPlacement? placement)
        {
            // A null placement keeps the current ManipulationMode.
            if (plotter == null || placement == null)
                return;

            // Top and bottom bands allow only horizontal pan and zoom, and left and right bands
            // allow only vertical pan and zoom.
            switch(placement)
            {
                case AxisPlacement.Bottom:
                case AxisPlacement.Top:
                    ManipulationMode = NavigationManipulationModes.TranslateX | NavigationManipulationModes.ScaleX;
                    break;
                case AxisPlacement.Left:
                case AxisPlacement.Right:
                    ManipulationMode = NavigationManipulationModes.TranslateY | NavigationManipulationModes.ScaleY;
                    break;
            }
        }

        /// <summary>
        /// Determine if one IManipulatableNavigation contains location of receiving manipulation.
        /// </summary>
        /// <param name="e">Manipulation starting event data.</param>
        /// <returns>True if ActivePlotter has been successfully determined.</returns>
        private bool UpdateActivePlotter(ManipulationStartingEventArgs e)
        {
            // Returns false when there is no plotter or no children, which makes the starting
            // handler cancel the gesture.
            if (plotter?.Children == null)
                return false;

            IEnumerable<IManipulatableNavigation> manipulatableNavigations =
                plotter.Children.OfType<IManipulatableNavigation>();

            // Children are checked in order, and the first navigation whose listening panel holds
            // every touch point wins. Later matches are not checked.
            foreach (IManipulatableNavigation manipulatableNavigation in manipulatableNavigations)
            {
                Panel listeningPanel = manipulatableNavigation?.ManipulationNavigation?.ListeningPanel;

                if (listeningPanel == null)
                    continue;

                 // All returns true for an empty manipulator set, so with no manipulators the
                 // first candidate that has a panel is chosen.
                 bool referredToPlotter = e.Manipulators.All(
                    m =>
                        {
                            Point position = m.GetPosition(listeningPanel);
                            // Bounds are in the panel's own coordinates, starting at 0,0 with its
                            // rendered size. Rect.Contains counts a touch on the edge as inside.
                            Rect listeningRect = new Rect(listeningPanel.RenderSize);

                            return listeningRect.Contains(position);
                        }
                    );

                if (referredToPlotter)
                {
                    // The active plotter is taken from the matching child, not from this
                    // instance's own plotter field.
                    _ActivePlotter = manipulatableNavigation.Plotter as Plotter2D;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Occurs when <see cref="ManipulationStarting"/> event is fired by platform.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ParentUIElement_ManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            bool updated = this.UpdateActivePlotter(e);

            // When no panel matches, the manipulation is cancelled, so no delta reaches a
            // plotter that this gesture did not start on.
            if (!updated)
            {
                e.Cancel();
                return;
            }

            // Using the host panel as container makes the origins and translations in delta events
            // relative to it.
            e.ManipulationContainer = _HostPanel;
            e.Mode = NavigationManipulationModesToManipulationModes(ManipulationMode);

            // Stays marked as panning until the completed handler sets NotPanning.
            _ActivePlotter.Viewport.PanningState = Viewport2DPanningState.Panning;
        }

        /// <summary>
        /// Invoked when ManipulationDelta event occurs. Calculates new <see cref="DataRect"/> Visible property and
        /// passes result to viewport.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">Event data form platform.</param>
        private void ParentUIElement_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            DateTime timestamp = DateTime.Now;

            // With no touch points, the handler returns without changing the viewport or marking
            // the event handled.
            if (e.Manipulators.Count() < 1)
                return;

            Point screenOrigin = e.ManipulationOrigin;
            // The origin and the origin plus the delta translation go through the same transform,
            // so their difference is the finger's movement in viewport units.
            Point originalCursorViewport = screenOrigin.ScreenToViewport(_ActivePlotter.Viewport.Transform);
            Point screenCursor = screenOrigin + e.DeltaManipulation.Translation;
            
            Point cursorViewport = screenCursor.ScreenToViewport(_ActivePlotter.Viewport.Transform);
            // Origin minus moved point, so the Visible rect shifts opposite to the finger's
            // movement in viewport coordinates. Example: a move of +3 viewport units in X gives a
            // translation of -3.
            Vector viewportTranslation = originalCursorViewport - cursorViewport;

            // Captured before either block below changes Visible.
            Point origin = _ActivePlotter.Viewport.Visible.Location;

            if (!_IsScaleStarting)
            {
                // Panning starts only once the total movement since the gesture began exceeds 2
                // units. After that, each event applies its own delta translation, so movement
                // made before the threshold is never applied.
                if (e.CumulativeManipulation.Translation.Length > TRANSLATION_LENGTH_THRESHOLD)
                {
                    _ActiveManipulation |= NavigationManipulationModes.Translate;
                }

                //Detect zooming starting
                Vector manipulationDeltaScale = e.DeltaManipulation.Scale;
                // Checked in every event until scaling begins. Once it does, _IsScaleStarting
                // skips this whole block for the rest of the gesture, so panning cannot resume.
                if (manipulationDeltaScale.X > SCALE_THRESHOLD_UPPER.X || 
                    manipulationDeltaScale.X < SCALE_THRESHOLD_LOWER.X || 
                    manipulationDeltaScale.Y > SCALE_THRESHOLD_UPPER.Y || 
                    manipulationDeltaScale.Y < SCALE_THRESHOLD_LOWER.Y)
                {
                    _IsScaleStarting = true;
                    // The scale anchor is the viewport point under the current origin, and the
                    // start rect is the current Visible rect.
                    _ScaleViewportStartPoint = originalCursorViewport;
                    _ScaleViewportStartDataRect = _ActivePlotter.Viewport.Visible;

                    _ActiveManipulation |= NavigationManipulationModes.Scale;
                    _ActiveManipulation &= ~NavigationManipulationModes.Translate;
                }
            }

            #region Translation
           if (_ActiveManipulation.HasFlag(NavigationManipulationModes.Translate))
            {
                double transX = 0;
                double transY = 0;

                ChangeType changeType = ChangeType.None;

                // HasFlag(Translate) needs both axis bits, so it is checked before the single-axis
                // cases. With only TranslateX set, the Y offset stays 0.
                if (ManipulationMode.HasFlag(NavigationManipulationModes.Translate))
                {
                    changeType = ChangeType.Pan;
                    transX = viewportTranslation.X;
                    transY = viewportTranslation.Y;
                }
                else if (ManipulationMode.HasFlag(NavigationManipulationModes.TranslateX))
                {
                    changeType = ChangeType.PanX;
                    transX = viewportTranslation.X;
                }
                else if (ManipulationMode.HasFlag(NavigationManipulationModes.TranslateY))
                {
                    changeType = ChangeType.PanY;
                    transY = viewportTranslation.Y;
                }
                
                Vector translation = new Vector(transX, transY);
                // A zero translation skips the update, so Visible is not reassigned.
                if (translation.X != 0 || translation.Y != 0)
                {
                    origin += translation;

                    DataRect visibleChanged = _ActivePlotter.Viewport.Visible;
                    visibleChanged.Location = origin;

                    // The change type is set only for this assignment and reset to None right
                    // after, so later Visible changes are not tagged as a pan.
                    _ActivePlotter.Viewport.SetChangeType(changeType);
                    _ActivePlotter.Viewport.Visible = visibleChanged;
                    _ActivePlotter.Viewport.SetChangeType(ChangeType.None);
                }
            }
#endregion

            #region Scale
            if (_ActiveManipulation.HasFlag(NavigationManipulationModes.Scale))
            {
                //Detect zooming shake
                Vector manipulationDeltaScale = e.DeltaManipulation.Scale;
                // Nothing is applied within the shake band. The next event still uses the
                // cumulative scale, so no zoom is lost.
                if (manipulationDeltaScale.X > SCALE_SHAKE_THRESHOLD_UPPER.X ||
                    manipulationDeltaScale.X < SCALE_SHAKE_THRESHOLD_LOWER.X ||
                    manipulationDeltaScale.Y > SCALE_SHAKE_THRESHOLD_UPPER.Y ||
                    manipulationDeltaScale.Y < SCALE_SHAKE_THRESHOLD_LOWER.Y)
                {
                    Point originalViewportPoint = _ScaleViewportStartPoint;
                    Vector totalScale = e.CumulativeManipulation.Scale;
                    Vector scaleViewportRatio = ManipulationDeltaScaleToDataReactRatio(totalScale);
                    DataRect originalViewport = _ScaleViewportStartDataRect;

                    // The zoom is rebuilt from the start rect around the start point each time.
                    // Example: a cumulative scale of (2, 2) gives a ratio of 0.5 for both ZoomX
                    // and ZoomY.
                    DataRect afterScaling = originalViewport;
                    afterScaling = afterScaling.ZoomX(originalViewportPoint, scaleViewportRatio.X);
                    afterScaling = afterScaling.ZoomY(originalViewportPoint, scaleViewportRatio.Y);

                    DataRect activeZoom = originalViewport;

                    ChangeType changeType = ChangeType.None;
                    // As with panning, HasFlag(Scale) needs both ScaleX and ScaleY. A single-axis
                    // mode copies only that axis's minimum and extent from the scaled rect and
                    // keeps the other axis as it was when scaling began.
                    if (ManipulationMode.HasFlag(NavigationManipulationModes.Scale))
                    {
                        changeType = ChangeType.Zoom;
                        activeZoom = afterScaling;
                    }
                    else if (ManipulationMode.HasFlag(NavigationManipulationModes.ScaleX))
                    {
                        changeType = ChangeType.ZoomX;
                        activeZoom.XMin = afterScaling.XMin;
                        activeZoom.Width = afterScaling.Width;
                    }
                    else if (ManipulationMode.HasFlag(NavigationManipulationModes.ScaleY))
                    {
                        changeType = ChangeType.ZoomY;
                        activeZoom.YMin = afterScaling.YMin;
                        activeZoom.Height = afterScaling.Height;
                    }

                    _ActivePlotter.Viewport.SetChangeType(changeType);
                    _ActivePlotter.Viewport.Visible = activeZoom;
                    _ActivePlotter.Viewport.SetChangeType(ChangeType.None);
                }
            }
#endregion

            // Marked handled only after a delta event that had touch points.
            e.Handled = true;
        }

        private void ParentUIElement_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            // _ActivePlotter is not cleared here and keeps pointing at the last plotter.
            if (_ActivePlotter != null)
            {
                _ActivePlotter.Viewport.PanningState = Viewport2DPanningState.NotPanning;
            }

            // Every gesture starts again with no active manipulation, so the next one passes the
            // translation threshold again.
            if (_IsScaleStarting)
            {
                _IsScaleStarting = false;
                _ScaleViewportStartPoint = new Point();
                _ScaleViewportStartDataRect = new DataRect();
            }
            _ActiveManipulation = NavigationManipulationModes.None;
        }

        #region Tracing

        private void Trace(string functionMark)
        {
            DateTime timestamp = DateTime.Now;
            Trace(timestamp, functionMark);
        }

        private void Trace(DateTime timestamp, string functionMark)
        {
            System.Diagnostics.Trace.WriteLine(String.Format("{0}.{1}->\t{2}", timestamp.ToLongTimeString(), timestamp.Millisecond, functionMark));
        }

        #endregion
    }
}
