/*
 * Kinds of viewport change: none, or a pan or zoom on both axes or on one axis.
 */
namespace Microsoft.Research.DynamicDataDisplay
{
    public enum ChangeType
    {
        None = 0,
        Pan,
        PanX,
        PanY,
        Zoom,
        ZoomX,
        ZoomY,
    }
}
