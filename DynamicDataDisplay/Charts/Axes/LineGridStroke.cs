/*
 * Bundles a flag, a brush and a thickness for grid line strokes, each kept as a plain field.
 */
using System.Windows.Media;

namespace Microsoft.Research.DynamicDataDisplay.Charts.Axes
{
    public class LineGridStroke
    {
        private bool setStroke;
        private Brush stroke;
        /// <summary>
        /// Starts at zero and is stored as given, negative values included.
        /// </summary>
        private double strokeThickness;

        public bool isSetStroke { get => setStroke; set => setStroke = value; }
        public System.Windows.Media.Brush aStroke { get => stroke; set => stroke = value; }
        public double aStrokeThickness { get => strokeThickness; set => strokeThickness = value; }
    }
}
