/*
 * Carries the details of a marker change: a text description, the marker's point, a graph index,
 * an index into the visible points and whether the mouse is over a point. It is a plain mutable
 * holder; every setter stores the value as given, with no checks.
 */
using System;
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay.Charts
{
    /// <summary>
    /// 用于返回markerevent信息
    /// </summary>
    public class MarkerEventArgs
    {
        string description;
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        Point markerPosition;
        /// <summary>
        /// RawDataFollowChart sets this to NaN coordinates when its marker is hidden.
        /// </summary>
        public Point MarkerPosition
        {
            get { return markerPosition; }
            set { markerPosition = value; }
        }

        int index;
        /// <summary>
        /// RawDataFollowChart fills this from the LineGraph's Tag.
        /// </summary>
        public int Index
        {
            get { return index; }
            set { index = value; }
        }

        int searchIndex;
        public int SearchIndex
        {
            get { return searchIndex; }
            set { searchIndex = value; }
        }

        bool isMouseOver;
        public bool IsMouseOver
        {
            get { return isMouseOver; }
            set { isMouseOver = value; }
        }

    }
}
