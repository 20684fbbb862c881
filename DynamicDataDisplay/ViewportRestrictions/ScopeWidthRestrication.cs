namespace Microsoft.Research.DynamicDataDisplay.ViewportRestrictions
{
    /// <summary>
    /// Limits the amount of data we observe: when locked, the visible viewport region keeps a constant width,
    /// ending at the right edge of the suggested region.
    /// </summary>
    public class ScopeWidthRestrication : ViewportRestriction
    {
        private bool isLock;

        /// <summary>
        /// Gets or sets the maximum width.
        /// </summary>
        /// <value>The maximum width.</value>
        public double MaxWidth
        {
            get { return maxWidth; }
            // The value is stored without checks and only used while IsLock is true.
            set { maxWidth = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ScopeWidthRestrication"/> is locked.
        /// </summary>
        /// <value><c>true</c> if this instance is lock; otherwise, <c>false</c>.</value>
        public bool IsLock
        {
            get { return isLock; }
            set { isLock = value; }
        }

        private double maxWidth;

        /// <summary>
        /// Initializes a new instance of the <see cref="ScopeWidthRestrication"/> class.
        /// </summary>
        /// <param name="maxWidth">The max width.</param>
        public ScopeWidthRestrication(double maxWidth)
        {
            this.maxWidth = maxWidth;
        }

        /// <summary>
        /// Applies value of restriction.
        /// </summary>
        /// <param name="oldDataRect"></param>
        /// <param name="newDataRect">Suggested value by user.</param>
        /// <returns>Value, that user can see.</returns>
        public override DataRect Apply(DataRect oldDataRect, DataRect newDataRect, Viewport2D viewport)
        {
            // An empty rectangle is returned unchanged even when locked, so no width is forced
            // onto it.
            if (newDataRect.IsEmpty)
                return newDataRect;
            else if(isLock)
            {
                // XMax is read before XMin or Width change, so the suggested right edge is the
                // anchor. With XMax 100 and maxWidth 30, XMin becomes 70 and Width 30.
                newDataRect.XMin = newDataRect.XMax - maxWidth;
                newDataRect.Width = maxWidth;
                return newDataRect;
            }
            else
            {
                // When unlocked, the suggestion passes through untouched and maxWidth has no
                // effect.
                return newDataRect;
            }
        }
    }
}
