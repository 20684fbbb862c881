/*
 * Defines a two-value orientation, horizontal or vertical, visible only inside its assembly.
 */
namespace Microsoft.Research.DynamicDataDisplay.Charts.Navigation
{
	enum LineGraphOrientation
	{
		/// <summary>
		/// As the first member, this is the default value, zero.
		/// </summary>
		Horizontal,
		Vertical,
	}
}
