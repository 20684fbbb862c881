/*
 * Holds two data rectangles, Visiable and NewVisiable, as public fields with no logic.
 */
namespace Microsoft.Research.DynamicDataDisplay.Navigation
{
    public class AfterSelectAreaToZoomInEventArgs
    {
        public DataRect NewVisiable;
        public DataRect Visiable;
    }
}
