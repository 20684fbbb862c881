using Microsoft.Research.DynamicDataDisplay.Charts.Navigation;

namespace Microsoft.Research.DynamicDataDisplay.Navigation
{
    /// <summary>
    /// Navigation, that handles manipulation events
    /// </summary>
    public interface IManipulatableNavigation : IPlotterElement
    {
        /// <summary>
        /// Gets the manipulation navigation associated with manipulatable navigation
        /// </summary>
        ManipulationNavigation ManipulationNavigation { get; }
    }
}
