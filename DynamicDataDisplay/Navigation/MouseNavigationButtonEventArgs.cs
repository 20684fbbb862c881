/*
 * Mutable fields for a mouse button event; RawDataFollowChart fills ViewportPosition and Index
 * before raising it again.
 */
using System;
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay.Navigation
{
    public class MouseNavigationButtonEventArgs
    {
        public Point ViewportPosition;
        public Point ScreenPostion;
        public int Index;
    }
}
