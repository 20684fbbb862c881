/*
 * Bit flags for the axes on which panning and zooming are allowed. Translate and Scale each
 * combine two axis bits, and All sets every bit.
 */
using System;
using System.Windows.Controls;
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay.Charts.Navigation
{
    [Flags]
    public enum NavigationManipulationModes
    {
        None = 0,
        TranslateX = 0x01,
        TranslateY = 0x02,
        Translate = TranslateX | TranslateY,
        ScaleX = 0x04,
        ScaleY = 0x08,
        Scale = ScaleX | ScaleY,
        Rotate = 0x10,
        All = -1,
    }
}
