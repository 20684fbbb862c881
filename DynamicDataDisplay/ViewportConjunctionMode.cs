/*
 * Flags selecting no axis, X, Y, or both as XY.
 */
namespace Microsoft.Research.DynamicDataDisplay
{
    public enum ViewportConjunctionMode
    {
        None,
        X = 0x01,
        Y = 0x02,
        XY = X | Y,
    }
}
