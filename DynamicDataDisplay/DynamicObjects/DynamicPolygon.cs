/*
 * Lets the user draw and edit a closed polygon on a ChartPlotter and shows its area and perimeter
 * in a draggable label. Vertices are DynamicPoint markers in DynPointCol, and their positions are
 * mirrored into _pointCol, the collection drawn by the translucent ViewportPolygon; _lineCol holds
 * the edge segments. While drawing, AddPoint appends vertices, OnCurrPointPositionChanged
 * stretches a rubber-band edge to the cursor, and FinalizePolygon turns that edge into the closing
 * one. Once finalized, clicking an edge inserts a vertex and dragging the fill moves the whole
 * shape, while each vertex move refits the edges, the mirror and the label through
 * DpPositionChanged.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.Charts.Shapes;
using Components;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace Microsoft.Research.DynamicDataDisplay.DynamicObjects {
    public class DynamicPolygon: DynamicObject, INotifyPropertyChanged {
        /// <summary>
        /// Mirror of the marker positions in the same order. It is the live Points collection of
        /// VPolygon, so editing it reshapes the fill directly.
        /// </summary>
        private PointCollection _pointCol;
        public ObservableCollection<DynamicPoint> DynPointCol {
            get;
            set;
        }

        /// <summary>
        /// Edge i runs from vertex i to vertex i+1, and once the ring is closed the last edge wraps
        /// back to vertex 0. While drawing, the last edge instead ends at the cursor.
        /// </summary>
        private List<Segment> _lineCol;
        #region DraggableLabel
        DraggableLabel _dlb;
        #endregion

        /// <summary>
        /// Position of the most recently appended vertex; the public AddPoint uses it to drop a
        /// click that repeats it.
        /// </summary>
        private Point _currPoint;
        
        public string Units {
            get {
                return _units;
            }
            // Pushes the unit name to each existing marker, so DynPointCol must already exist.
            // SetUnits also redraws the label text.
            set {
                _units = value;
                foreach ( DynamicPoint dp in DynPointCol ) {
                    dp.Units = _units;
                }
                OnPropertyChanged("Units");
            }
        }
        /// <summary>
        /// True while the pointer is over an edge. An edge click inserts a vertex only while this
        /// is set and the polygon is finalized.
        /// </summary>
        private bool _pointAdding;
        private string _units;

        public int ID {
            get;
            set;
        }

        /// <summary>
        /// Counter for the ID given to each new marker; it starts at 1, only increases, and is
        /// separate from the public ID property.
        /// </summary>
        private int _id = 1;

        public Brush NormalColor {
            get {
                return _normalColor;
            }
            set {
                _normalColor = value;
                SetColor();
            }
        }

        /// <summary>
        /// Selection highlighting: either edges at thickness 2 with markers visible, or edges at
        /// thickness 1 with markers hidden.
        /// </summary>
        public override void HighLight(bool hl) {
            foreach (Segment seg in _lineCol) {
                seg.StrokeThickness = hl ? 2 : 1;
            }
            foreach ( DynamicPoint dp in DynPointCol) {
                dp.Visibility = hl ? Visibility.Visible : Visibility.Hidden;
            }
        }
        public string ObjName {
            get {
                return _objName;
            }
            set {
                _objName = value;
                OnPropertyChanged("ObjName");
            }
        }
        private string _objName;

        public double Area {
            get {
                return _area;
            }
            set {
                _area = value;
                OnPropertyChanged("Area");
            }
        }

        public double Perimeter {
            get {
                return _perimeter;
            }
            set {
                _perimeter = value;
                OnPropertyChanged("Perimeter");
            }
        }
        private double _area;
        private double _perimeter;

        private Brush _normalColor;

        public DynamicPolygon( ChartPlotter cp ) {
            ChPlotter = cp;
            Init();
            
        }

        /// <summary>
        /// Appends a vertex while drawing. Adding to DynPointCol raises PointsCollectionChanged,
        /// which rebuilds _pointCol and the label. No edge is made here; OnCurrPointPositionChanged
        /// adds one on the next cursor move.
        /// </summary>
        public void AddPoint( Point p ) {
            if ( p == _currPoint )
                return;
            
            DynamicPoint DynPoint = new DynamicPoint();
            DynPoint.SetColor( _normalColor );
            DynPoint.Units = _units;
            DynPoint.ID = _id;
            _id++;
            DynPoint.PositionChanged += DpPositionChanged;
            DynPoint.MouseEnter += DpMouseEnter;
            DynPoint.MouseLeave += DpMouseLeave;
            DynPoint.Position = p;

            DynPointCol.Add( DynPoint );
            ChPlotter.Children.Add( DynPoint );

            _currPoint = p;
        }

        /// <summary>
        /// Inserts a vertex into the edge at slot index of _lineCol, which runs from vertex index
        /// to vertex index+1. The new vertex goes to slot index+1, and a new edge from vertex index
        /// to it takes slot index. The old edge, now at index+1, is moved to run from the new
        /// vertex to the next one, or back to vertex 0. Example: with four vertices and index 3,
        /// the new vertex becomes vertex 4, the new edge joins vertex 3 to vertex 4, and the old
        /// edge joins vertex 4 to vertex 0.
        /// </summary>
        private void AddPoint( Point p, int index ) {
            DynamicPoint DynPoint = new DynamicPoint();
            DynPoint.SetColor( _normalColor );
            DynPoint.ID = _id;
            DynPoint.Units = _units;
            _id++;
            DynPoint.Position = p;
            DynPoint.PositionChanged += DpPositionChanged;
            DynPoint.MouseEnter += DpMouseEnter;
            DynPoint.MouseLeave += DpMouseLeave;
            if ( DynPointCol.Count > index )
                DynPointCol.Insert( index + 1, DynPoint );
            else
                DynPointCol.Add( DynPoint );

            Segment newSeg = new Segment();
            newSeg.Stroke = _normalColor;
            newSeg.ToolTip = "Add Point";
            newSeg.StrokeThickness = 1;
            newSeg.StartPoint = DynPointCol[index].Position;
           
            if ( index + 1 < DynPointCol.Count )
                newSeg.EndPoint = DynPointCol[index + 1].Position;
            else
                newSeg.EndPoint = DynPointCol[0].Position;

            newSeg.MouseEnter += LnMouseEnter;
            newSeg.MouseLeave += LnMouseLeave;
            newSeg.MouseLeftButtonDown += LnMouseLeftButtonDown;

            // Taken before the insert, because afterwards slot index holds the new edge.
            Segment oldSeg = _lineCol[index];
            _lineCol.Insert( index, newSeg );
            ChPlotter.Children.Add( newSeg );
            ChPlotter.Children.Add( DynPoint );

            if ( index + 2 < DynPointCol.Count ) {
                oldSeg.StartPoint = DynPointCol[index + 1].Position;
                oldSeg.EndPoint = DynPointCol[index + 2].Position;
            }
            else {
                oldSeg.StartPoint = DynPointCol[DynPointCol.Count - 1].Position;
                oldSeg.EndPoint = DynPointCol[0].Position;
            }
        }

        /// <summary>
        /// VPolygon gets the same brush as the edges; its opacity of 0.2 keeps the fill
        /// translucent.
        /// </summary>
        private void SetColor() {
            foreach ( DynamicPoint p in DynPointCol ) {
                p.SetColor(_normalColor);
            }
            foreach ( Segment seg in _lineCol ) {
                seg.Stroke = _normalColor;
            }
            VPolygon.Fill = NormalColor;
        }

        /// <summary>
        /// Scales every vertex about the origin; for example, ratio 2 moves (3, 4) to (6, 8). The
        /// label is scaled here only when it is not bound to the shape. A bound label follows the
        /// centroid through UpdateLabel instead.
        /// </summary>
        public void MatchPoints( double ratio ) {
           
            Point p;

           if ( !_dlb.BindToObject ) {
                p = _dlb.Position;
                p.X *= ratio;
                p.Y *= ratio;
                _dlb.Position = p;
            }

            foreach ( DynamicPoint dp in DynPointCol ) {
                p = dp.Position;
                p.X *= ratio;
                p.Y *= ratio;
                dp.Position = p;
            }

        }


        public void SetUnits( string units ) {
            Units = units;
            UpdateLabel();
        }

        /// <summary>
        /// Builds the fill polygon, the marker and mirror collections and the label, then adds the
        /// fill and the label to the plotter. The label stays hidden until FinalizePolygon.
        /// </summary>
        private void Init() {

            // Polygon
            VPolygon = new ViewportPolygon() {
                Stroke = null,
                Fill = _normalColor,
                Opacity = 0.2
            };
            VPolygon.MouseLeftButtonDown += VppMouseLeftButtonDown;
            VPolygon.MouseUp += VppMouseUp;
            VPolygon.MouseMove += VppMouseMove;
            VPolygon.MouseEnter += VppMouseEnter;
            VPolygon.MouseLeave += VppMouseLeave;
            ChPlotter.Children.Add( VPolygon );

            // DynamicPoints collection
            DynPointCol = new ObservableCollection<DynamicPoint>();
            // Keeps _pointCol and the label in step with every add, insert or removal of a marker.
            DynPointCol.CollectionChanged += PointsCollectionChanged;

            // PointCollection
            _pointCol = new PointCollection();

            // Lines collection
            _lineCol = new List<Segment>();

            // Link PointCollection
            VPolygon.Points = _pointCol;

            // DraggableLabel
            _dlb = new DraggableLabel() {
                OwnerObject = this,
                #region Test
            Visibility = System.Windows.Visibility.Visible
                #endregion
            };
            #region Test
            // Overrides the visible value set in the initializer, so the label starts hidden.
            _dlb.Visibility = System.Windows.Visibility.Hidden;
            #endregion
            _dlb.MouseEnter += DlbMouseEnter;
            _dlb.MouseLeave += DlbMouseLeave;
            ChPlotter.Children.Add( _dlb );
        }

        private void HighlightLines( bool hl ) {
            foreach ( Segment seg in _lineCol ) {
                seg.StrokeThickness = hl ? 2 : 1;
            }
        }

        #region Event handlers
        
        /// <summary>
        /// Leaving the fill ends any drag and releases the mouse capture. Markers and thicker edges
        /// are hidden again unless the shape is highlighted by selection.
        /// </summary>
        private void VppMouseLeave( object sender, MouseEventArgs e) {
            Dragging = false;
            _dlb.SetMask(false);
            if ( VPolygon.IsMouseCaptured )
                VPolygon.ReleaseMouseCapture();
            if ( Finalized && !HighLightedBySel ) {
                ShowPoints( false );
                HighlightLines( false );
            }
        }

        private void VppMouseEnter( object sender, MouseEventArgs e ) {
            _dlb.SetMask( true );
            ShowPoints( true );
            if ( Finalized && !HighLightedBySel) {
                HighlightLines( true );
            }
        }

        /// <summary>
        /// During a drag only the mirror moves: the fill follows the cursor while the markers and
        /// edges stay hidden in place. The delta is measured from the last mouse position, which is
        /// then updated, so each move applies only the new step. From (5, 5) to (7, 4) the delta is
        /// (-2, 1), and a vertex at (10, 10) goes to (12, 9).
        /// </summary>
        private void VppMouseMove( object sender, MouseEventArgs e ) {
            if ( Dragging ) {
                Point newPoint = GetTransformedPoint( e.GetPosition( ChPlotter ) );
               
                double deltaX = MouseDown.X - newPoint.X;
                double deltaY = MouseDown.Y - newPoint.Y;
        
                for ( int j = 0; j < _pointCol.Count; j++ ) {
                    Point pt = _pointCol[j];
                    _pointCol[j] = new Point(pt.X - deltaX, pt.Y - deltaY);
                }

                MouseDown = newPoint;
                // Capture keeps move events arriving when the cursor outruns the shape.
                if ( !VPolygon.IsMouseCaptured )
                    VPolygon.CaptureMouse();
                OnPropertyChanged("DynPointCol");
            }
        }
        
        /// <summary>
        /// Copies the dragged mirror back into the markers. Dragging stays true during the loop, so
        /// each resulting DpPositionChanged refits the edges without refilling the mirror from
        /// markers not yet updated. Dragging is cleared only after the loop.
        /// </summary>
        private void VppMouseUp( object sender, MouseButtonEventArgs e ) {
            if ( Dragging ) {
                // Update DynamicPoints
                for ( int i = 0; i < _pointCol.Count; i++ ) {
                    DynPointCol[i].Position = _pointCol[i];
                }
                
            }
            Dragging = false;
            if ( VPolygon.IsMouseCaptured )
                VPolygon.ReleaseMouseCapture();
            ShowPoints(true);
            ShowLines(true);
        }
        
        /// <summary>
        /// Starts a drag from the transformed click point. Markers and edges are hidden because
        /// they are not moved until the mouse is released.
        /// </summary>
        private void VppMouseLeftButtonDown( object sender, MouseButtonEventArgs e ) {
            
            Dragging = true;
            MouseDown = GetTransformedPoint( e.GetPosition( ChPlotter ) );
            ShowPoints(false);
            ShowLines(false);
        }

        #region LnMouse...
        /// <summary>
        /// The clicked edge's slot in _lineCol tells AddPoint where to insert. The flag is then
        /// cleared so one click adds one vertex.
        /// </summary>
        private void LnMouseLeftButtonDown( object sender, MouseButtonEventArgs e ) {
            if ( _pointAdding && Finalized ) {
                Segment seg = ( Segment ) sender;
                AddPoint( GetTransformedPoint( e.GetPosition( ChPlotter ) ), _lineCol.IndexOf( seg ) );
                _pointAdding = false;
            }
        }

        private void LnMouseLeave( object sender, MouseEventArgs e ) {
            _pointAdding = false;
            ChPlotter.Cursor = Cursors.Arrow;
            if ( HighLightedBySel )
                return;
            ShowPoints(false);
            HighlightLines( false );
        }

        /// <summary>
        /// The cross cursor shows that a click here would add a vertex.
        /// </summary>
        private void LnMouseEnter( object sender, MouseEventArgs e ) {
            _pointAdding = true;
            ChPlotter.Cursor = Cursors.Cross;
            if ( HighLightedBySel )
                return;
            ShowPoints( true );
            if ( Finalized )
                HighlightLines( true );
        }
        #endregion

        #region DpMouse...
        private void DpMouseLeave( object sender, MouseEventArgs e ) {
            if( Finalized)
                ShowPoints( false );
        }

        private void DpMouseEnter( object sender, MouseEventArgs e ) {
            if ( Finalized) {
                ShowPoints( true );
            }
        }
        #endregion

        #region DlbMouse...
        private void DlbMouseLeave( object sender, MouseEventArgs e ) {
        }

        private void DlbMouseEnter( object sender, MouseEventArgs e ) {
        }
        #endregion

        /// <summary>
        /// Nothing happens before the first edge exists. Edges are matched to the moved vertex by
        /// comparing their ends with its previous position, so every edge end at that coordinate
        /// moves. Outside a drag the whole mirror is refreshed from the markers, which assumes both
        /// have the same count, as PointsCollectionChanged keeps them. The label is always
        /// recalculated.
        /// </summary>
        private void DpPositionChanged( object sender, PositionChangedEventArgs e ) {
            if ( _lineCol.Count < 1 )
                return;
            Point prevPos = e.PreviousPosition;
            Point pos = e.Position;
            OnPropertyChanged("Position");
            foreach ( Segment seg in _lineCol ) {
                if ( seg.StartPoint == prevPos )
                    seg.StartPoint = pos;
                if ( seg.EndPoint == prevPos )
                    seg.EndPoint = pos;
            }
            if( !Dragging) { 
                for (int i = 0; i < DynPointCol.Count; i++) {
                _pointCol[i] = DynPointCol[i].Position;
                }
            }
                UpdateLabel();
        }
        #endregion

        /// <summary>
        /// Rubber-band edge while drawing. If a vertex has no edge yet, a new edge starting at it
        /// is added, so the edge count catches up with the vertex count. The last edge is then
        /// stretched from the last vertex to the cursor point p. At least one vertex must exist.
        /// </summary>
        public void OnCurrPointPositionChanged( Point p ) {

            if ( !Finalized && DynPointCol.Count > _lineCol.Count ) {
                Segment newSeg = new Segment() {
                    StartPoint = DynPointCol[DynPointCol.Count - 1].Position,
                    EndPoint = p,
                    StrokeThickness = 1
                };
                newSeg.ToolTip = "Add Point";
                newSeg.Stroke = _normalColor;
                newSeg.MouseEnter += LnMouseEnter;
                newSeg.MouseLeave += LnMouseLeave;
                newSeg.MouseLeftButtonDown += LnMouseLeftButtonDown;
                ChPlotter.Children.Add( newSeg );
                _lineCol.Add( newSeg );
            }

            _lineCol[_lineCol.Count - 1].StartPoint = DynPointCol[DynPointCol.Count - 1].Position;
            _lineCol[_lineCol.Count - 1].EndPoint = p;
        }

        /// <summary>
        /// Builds the full closed ring of edges at once for three or more vertices. Edge i-1 joins
        /// vertex i-1 to vertex i, and the last edge wraps to vertex 0. Finalized is not set here.
        /// </summary>
        public void CreateLines() {
            if ( Finalized || DynPointCol.Count < 3 )
                return;
            for ( int i = 1; i <= DynPointCol.Count; i++ ) {
                Segment seg = new Segment();
                seg.Stroke = _normalColor;
                seg.StrokeThickness = 1;
                seg.StartPoint = DynPointCol[i - 1].Position;
                if ( i < DynPointCol.Count )
                    seg.EndPoint = DynPointCol[i].Position;
                else
                    seg.EndPoint = DynPointCol[0].Position;
                seg.ToolTip = "Add Point";
                seg.MouseEnter += LnMouseEnter;
                seg.MouseLeave += LnMouseLeave;
                seg.MouseLeftButtonDown += LnMouseLeftButtonDown;

                ChPlotter.Children.Add( seg );
                _lineCol.Add( seg );
            }
        }

        /// <summary>
        /// Needs at least three vertices and at least one edge. The last edge, the rubber band, is
        /// snapped from the last vertex back to the first. The label is then shown and Finalized is
        /// set, which enables edge insertion and hover hiding.
        /// </summary>
        public void FinalizePolygon() {
            if ( ( DynPointCol.Count <= 2 ) || Finalized )
                return;
            
            Segment seg = _lineCol[_lineCol.Count - 1];
            seg.MouseEnter += LnMouseEnter;
            seg.MouseLeave += LnMouseLeave;
            seg.MouseLeftButtonDown += LnMouseLeftButtonDown;
            int ind = _pointCol.Count-1;
            seg.StartPoint = _pointCol[ind];
            seg.EndPoint = _pointCol[0];
            _dlb.Visibility = System.Windows.Visibility.Visible;
            Finalized = true;
        }

        /// <summary>
        /// Rebuilds the mirror from scratch in collection order.
        /// </summary>
        private void PointsCollectionChanged( object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e ) {
            _pointCol.Clear();
            foreach ( DynamicPoint dp in DynPointCol ) {
                _pointCol.Add( dp.Position );
            }
            UpdateLabel();
            OnPropertyChanged("DynPointCol");
        }

        /// <summary>
        /// Area and perimeter are computed from the mirror and rounded to four decimals. A bound
        /// label is moved to the centroid; otherwise only its owner point follows the centroid.
        /// Units must not be null here because Trim is called on it.
        /// </summary>
        private void UpdateLabel() {
            if ( DynPointCol.Count < 3 )
                return;
            Area = Math.Round( MathHelperX.GetPolygonArea( _pointCol ), 4 );
            Perimeter = Math.Round( MathHelperX.GetPolygonPerimeter( _pointCol ), 4 );
            if ( _dlb.BindToObject ) {
                _dlb.Position = _dlb.OwnerPoint = MathHelperX.GetPolygonCentroid( _pointCol );
            }
            else
                _dlb.OwnerPoint = MathHelperX.GetPolygonCentroid( _pointCol );
            // A unit name equal to pixels after trimming gets no square prefix on the area. For
            // example, Area 12.5 with Units m reads "Area: 12.5 square m", and a carriage return
            // starts the perimeter line.
            if(Units.Trim()=="pixels")
                _dlb.SetLabel( "Area: " + Area + " " + Units + "\rPerimeter: " + Perimeter + " " + Units );
            else
                _dlb.SetLabel("Area: " + Area + " square " + Units + "\rPerimeter: " + Perimeter + " " + Units);
        }

        /// <summary>
        /// Uses Collapsed, while ShowLines uses Hidden.
        /// </summary>
        public void ShowPoints( bool show ) {
            foreach ( DynamicPoint p in DynPointCol ) {
                p.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void ShowLines(bool show) {
            foreach (Segment seg in _lineCol) {
                seg.Visibility = show ? Visibility.Visible : Visibility.Hidden;
            }
        }

        /// <summary>
        /// Re-adds the label, markers, edges and fill to the plotter. It pairs with Unload, because
        /// these elements are already added once when they are created.
        /// </summary>
        public void Load() {
            ChPlotter.Children.Add( _dlb );
            foreach ( DynamicPoint dp in DynPointCol ) {
                ChPlotter.Children.Add( dp );
            }
            foreach ( Segment s in _lineCol ) {
                ChPlotter.Children.Add( s );
            }
            ChPlotter.Children.Add( VPolygon );
        }

        public void Unload() {
            ChPlotter.Children.Remove( _dlb );
            foreach ( DynamicPoint dp in DynPointCol ) {
                ChPlotter.Children.Remove( dp );
            }
            foreach ( Segment s in _lineCol ) {
                ChPlotter.Children.Remove( s );
            }
            ChPlotter.Children.Remove( VPolygon );
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged( string propertyName ) {
            if ( PropertyChanged != null ) {
                PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
            }
        }

        #endregion
    }
}
