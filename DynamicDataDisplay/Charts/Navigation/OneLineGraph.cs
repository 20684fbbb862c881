/*
 * Holds the state of one line on a graph: whether it is shown or being dragged, its previous
 * position in data coordinates, a fixed offset, a callback that moves it, its orientation and a
 * binding name. No member acts on another; callers read and set the values and invoke SetLinePos
 * themselves.
 */
using System;
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay.Charts.Navigation
{
    /// <summary>
    /// set currentBlock model
    /// </summary>
    class OneLineGraph
    {
        bool showLine;
        public bool ShowLine
        {
            get { return showLine; }
            set { showLine = value; }
        }

        bool isDragLine;
        public bool IsDragLine
        {
            get { return isDragLine; }
            set { isDragLine = value; }
        }

        /// <summary>
        /// The field name differs from its property, PrePosInData; both refer to the same stored
        /// point.
        /// </summary>
        private Point preInPosInData;
        public Point PrePosInData
        {
            get { return preInPosInData; }
            set { preInPosInData = value; }
        }

        /// <summary>
        /// shift between my window and the parent's window
        /// </summary>
        private Vector blockShift = new Vector(3, 3);
        /// <summary>
        /// Read-only, and the field is assigned nowhere else in the class, so this is always (3,
        /// 3).
        /// </summary>
        public Vector BlockShift
        {
            get { return blockShift; }
        }

        /// <summary>
        /// a function to move the current line
        /// </summary>
        private Func<double, bool> setLinePos = null;
        /// <summary>
        /// Null until a caller assigns it, so invoking it before then throws.
        /// </summary>
        public Func<double, bool> SetLinePos
        {
            get { return setLinePos; }
            set { setLinePos = value; }
        }

        LineGraphOrientation orientation;
        public LineGraphOrientation Orientation
        {
            get { return orientation; }
            set { orientation = value; }
        }

        string bindingName;
        public string BindingName
        {
            get { return bindingName; }
            set { bindingName = value; }
        }
    }
}
