/*
 * Stores one integer step, zero until set, without any validation.
 */
namespace Microsoft.Research.DynamicDataDisplay.Charts.Axes
{
    public class CustomFixedStep
    {
        public int FixedStep { get { return fixedStep; } set { fixedStep = value; } }
        private int fixedStep = 0;
    }
}
