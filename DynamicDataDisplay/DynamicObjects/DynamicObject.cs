using System.Windows;
using Microsoft.Research.DynamicDataDisplay;
using System.Windows.Controls;
using Microsoft.Research.DynamicDataDisplay.Charts.Shapes;
using System.Windows.Media;

namespace Microsoft.Research.DynamicDataDisplay.DynamicObjects
{
    /// <summary>
    /// This is a base class for all plotter dynamic objects.
    /// </summary>
    public class DynamicObject
    {
        /// <summary>
        /// The main chartplotter.
        /// </summary>
        public ChartPlotter ChPlotter;

        /// <summary>
        /// Enables moving.
        /// </summary>
        protected bool Dragging = false;

        /// <summary>
        /// Point stored while object is moved.
        /// </summary>
        protected Point MouseDown;

        /// <summary>
        /// Represent "hot" zone of the object
        /// </summary>
        protected ViewportPolygon VPolygon;

        /// <summary>
        /// Default object menu
        /// </summary>
        protected ContextMenu CMenu;

        /// <summary>
        /// Indicated whether object is already finalized and no longer required anchor points.
        /// </summary>
        protected bool Finalized = false;

        /// <summary>
        /// When set, ActiveView leaves the highlight as it is.
        /// </summary>
        public bool HighLightedBySel = false;

        /// <summary>
        /// Highlights object when active.
        /// </summary>
        public virtual void HighLight(bool hl)
        { }

        /// <summary>
        /// Notifies the object to render "active" state
        /// </summary>
        /// <param name="active"></param>
        public void ActiveView(bool active)
        {
            // Highlight only when object is editable yet
            if (!this.Finalized || this.HighLightedBySel)
                return;

            // Determine the type of the object and highlight it
            if (this is DynamicPolygon)
            {
                // Only polygons and lines react to hover; any other derived type is left unchanged
                // here.
                this.HighLight(active);
            }
            else if (this is DynamicLine)
            {
                this.HighLight(active);
            }

        }

        protected Point GetTransformedPoint(Point p)
        {
            // The screen point is shifted left by the vertical axis width before conversion, since
            // it is taken relative to the whole plotter, not the data area.
            p.X = p.X - ChPlotter.MainVerticalAxis.ActualWidth;
            return ChPlotter.Transform.ScreenToData(p);
        }
    }
}
