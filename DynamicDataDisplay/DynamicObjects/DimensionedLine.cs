/*
 * Draws a measured line on a ChartPlotter from two DynamicPoint endpoints, a Segment between them
 * and a DraggableLabel that shows the length with its units. All four are added to the plotter's
 * children. A PositionChanged event on either point updates the segment end, recomputes Length as
 * the distance between the points and rewrites the label. The end point stays hidden and hover
 * effects stay off until FinalizeLine is called. After that, hovering turns the line red and
 * thicker, and a left click on the segment toggles Active, which keeps it red after the mouse
 * leaves. Load, Unload and Dispose add or remove the same four elements.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Components;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.Charts.Shapes;
using Microsoft.Research.DynamicDataDisplay.Common;
using Microsoft.Research.DynamicDataDisplay.Markers;
using System.Windows.Shapes;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts.Navigation;

namespace Microsoft.Research.DynamicDataDisplay.DynamicObjects
{
    /// <summary>
    /// Object as a line with start and end point, and the length displayed.
    /// </summary>
    public class DimensionedLine : DynamicObject, IDisposable
    {
        /// <summary>
        /// Created in Init and set to null by Dispose, so no member that touches them may be called
        /// after Dispose.
        /// </summary>
        private DynamicPoint _startPoint;
        private DynamicPoint _endPoint;
        private Segment _line;
        private DraggableLabel _dlb;

        /// <summary>
        /// Set only by FinalizeLine; until then the segment's hover handlers do nothing.
        /// </summary>
        private bool _finalized;

        /// <summary>
        /// Appended after Length in the label text; SetUnits also refreshes the label, while
        /// assigning this field directly does not.
        /// </summary>
        public string Units;

        /// <summary>
        /// Starting point
        /// </summary>
        public Point StartPoint
        {
            get
            {
                // Reads and writes go straight to the start point's Position; the end point works
                // the same way through EndPoint.
                return _startPoint.Position;
            }
            set 
            {
                _startPoint.Position = value;
            }
        }

        /// <summary>
        /// Ending point
        /// </summary>
        public Point EndPoint
        {
            get
            {
                return _endPoint.Position;
            }
            set 
            {
                _endPoint.Position = value;
            }
        }

        /// <summary>
        /// Refreshed on every point move and on hover; assigning it directly neither moves a point
        /// nor updates the label.
        /// </summary>
        private double _length;
        /// <summary>
        /// Length of the line
        /// </summary>
        public double Length
        {
            get
            {
                return _length;
            }
            set
            {
                _length = value;
            }
        }

        private bool _active;
        /// <summary>
        /// State of the line, highlight it when active
        /// default is false
        /// </summary>
        public bool Active
        {
            get
            {
                return _active;
            }
            set
            {
                _active = value;
            }
        }

        /// <summary>
        /// Instantiate with a pointer to ChartPlotter
        /// </summary>
        /// <param name="cp"></param>
        public DimensionedLine(ChartPlotter cp)
        {
            // ChPlotter must be assigned first because Init adds the new elements to its children.
            this.ChPlotter = cp; 
            Init(); 
        }

        /// <summary>
        /// Initializing the dimlines
        /// </summary>
        private void Init()
        {
            _startPoint = new DynamicPoint();
            _startPoint.PositionChanged +=
                new EventHandler<PositionChangedEventArgs>(StartPointPositionChanged);

            _endPoint = new DynamicPoint();
            _endPoint.PositionChanged +=
                new EventHandler<PositionChangedEventArgs>(EndPointPositionChanged);
            // Hidden until FinalizeLine, so only the start point, segment and label show while the
            // line is still being drawn.
            _endPoint.Visibility = System.Windows.Visibility.Collapsed;

            _line = new Segment() { StrokeThickness = 1d };
            _line.MouseEnter += new MouseEventHandler(LineMouseEnter);
            _line.MouseLeave += new MouseEventHandler(LineMouseLeave);
            _line.MouseLeftButtonDown += new MouseButtonEventHandler(LineMouseLeftButtonDown);

            // OwnerObject links the label back to this line.
            _dlb = new DraggableLabel() { OwnerObject = this };
            
            ChPlotter.Children.AddMany(new IPlotterElement[] { _startPoint, _endPoint, _line, _dlb });
        }

        /// <summary>
        /// When mouse leaves, the line becomes normal
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LineMouseLeave(object sender, MouseEventArgs e)
        {
            // An active line keeps its red highlight when the mouse leaves; an unfinished line is
            // left unchanged.
            if (!Active && _finalized)
            {
                _line.Stroke = Brushes.Blue;
                _line.StrokeThickness = 1d;
                _startPoint.SetColor(Brushes.Blue);
                _endPoint.SetColor(Brushes.Blue); 
                _dlb.SetMask(false);
            }
        }

        private void LineMouseEnter(object sender, MouseEventArgs e)
        {
            if (!_finalized) return;

            // Recomputed here so the tooltip shows the current distance.
            Length = MathHelperX.GetDistance(_startPoint.Position, _endPoint.Position); 

            _line.ToolTip = "Line length: " + Length;
            _line.Stroke = Brushes.Red;
            _line.StrokeThickness = 2d;
            _startPoint.SetColor(Brushes.Red);
            _endPoint.SetColor(Brushes.Red);
            _dlb.SetMask(true);

            // make the dlb on top
            LabelZIndex();
        }

        private void LineMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Each click flips the state; unlike hover, this does not check _finalized.
            Active = !Active;
            ActiveColor();
        }

        /// <summary>
        /// Explicit set a line's state
        /// </summary>
        /// <param name="active"></param>
        public void SetState(bool active)
        {
            Active = active;
            ActiveColor();
        }

        private void ActiveColor()
        {
             // Uses the same red/2 and blue/1 styles as hover and leave, without changing the
             // label mask.
             if (Active)
             {
                 _line.Stroke = Brushes.Red;
                 _line.StrokeThickness = 2d;
                 _startPoint.SetColor(Brushes.Red);
                 _endPoint.SetColor(Brushes.Red);
             }
             else
             {
                 _line.Stroke = Brushes.Blue;
                 _line.StrokeThickness = 1d;
                 _startPoint.SetColor(Brushes.Blue);
                 _endPoint.SetColor(Brushes.Blue);
             }
        }

        /// <summary>
        /// Show or hide it
        /// </summary>
        /// <param name="visibility"></param>
        public void Visible(bool visibility)
        {
            if (visibility)
            {
                // Applies one value to all four elements, so showing also reveals an end point
                // that is not yet finalized.
                _line.Visibility = _startPoint.Visibility = _endPoint.Visibility = _dlb.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                _line.Visibility = _startPoint.Visibility = _endPoint.Visibility = _dlb.Visibility = 
                    System.Windows.Visibility.Collapsed;
            }
        }

        private void EndPointPositionChanged(object sender, PositionChangedEventArgs e)
        {
            _line.EndPoint = _endPoint.Position;
            Length = MathHelperX.GetDistance(_startPoint.Position, _endPoint.Position);

            // The label follows the end point only when its BindToObject is set; OwnerPoint is
            // moved along with it.
            if (_dlb.BindToObject) _dlb.OwnerPoint = _dlb.Position = _endPoint.Position;

            // With Length 5 and Units "mm", the label reads "5 mm".
            _dlb.SetLabel(Length + " " + Units);
        }

        private void StartPointPositionChanged(object sender, PositionChangedEventArgs e)
        {
            // Moving the start point updates the text but leaves the label where it is.
            _line.StartPoint = _startPoint.Position;
            Length = MathHelperX.GetDistance(_startPoint.Position, _endPoint.Position);
            _dlb.SetLabel(Length + " " + Units);
        }

        /// <summary>
        /// Handle the end point move and event forwarded
        /// </summary>
        /// <param name="pt"></param>
        public void OnEndPointPositionChanged(Point pt)
        {
            // Sets the end point, segment end and label position directly from pt.
            _endPoint.Position = pt;
            _line.EndPoint = pt;
            _dlb.Position = pt;
        }

        public void FinalizeLine(Point pt)
        {
            // Reveals the end point and enables the hover highlight.
            _endPoint.Visibility = System.Windows.Visibility.Visible;
            _finalized = true;
        }

        /// <summary>
        /// Match the new dimension of a shape
        /// </summary>
        /// <param name="ratio"></param>
        public void MatchPoints(double ratio)
        {
            Point pt = this.StartPoint;
            Point pt2 = this.EndPoint;

            // Point is a struct, so the copies are scaled and then written back through the
            // setters. Example: ratio 2 turns (1,3) into (2,6).
            pt.X *= ratio; pt.Y *= ratio;
            pt2.X *= ratio; pt2.Y *= ratio;

            this.StartPoint = pt;
            this.EndPoint = pt2;

            // Puts the label at the scaled end point.
            _dlb.Position = pt2;
        }

        /// <summary>
        /// Set units of the dim
        /// </summary>
        /// <param name="units"></param>
        public void SetUnits(string units)
        {
            Units = units;
            // Length is not recomputed; the label uses the last stored value.
            _dlb.SetLabel(Length + " " + Units);
        }

        /// <summary>
        /// To ensure the visibility of a label, move its z-index
        /// </summary>
        private void LabelZIndex()
        {
            // Removing and re-adding puts the label last in Children, so it is drawn above the
            // other elements.
            ChPlotter.Children.Remove(_dlb);
            ChPlotter.Children.Add(_dlb);
        }

        public void Load()
        {
            // Adds the same four elements in the same order as Init.
            ChPlotter.Children.Add(_startPoint);
            ChPlotter.Children.Add(_endPoint);
            ChPlotter.Children.Add(_line);
            ChPlotter.Children.Add(_dlb);
        }

        public void Unload()
        {
            ChPlotter.Children.Remove(_startPoint);
            ChPlotter.Children.Remove(_endPoint);
            ChPlotter.Children.Remove(_line);
            ChPlotter.Children.Remove(_dlb);
        }

        public void Dispose()
        {
            // Removes the elements from the plotter, then drops the references.
            ChPlotter.Children.Remove(_startPoint);
            ChPlotter.Children.Remove(_endPoint);
            ChPlotter.Children.Remove(_line);
            ChPlotter.Children.Remove(_dlb);

            _startPoint = null;
            _endPoint = null;
            _line = null;
            _dlb = null;
        }

    }
}
