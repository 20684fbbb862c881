/*
 * Keeps the points of a list that pass a per-coordinate NaN test and returns them in a new list,
 * in input order. The constructor sets two things: whether the selected coordinates must be NaN or
 * must not be NaN, and which coordinates are tested, given as a mask of X_Bit and Y_Bit.
 */
using System.Collections.Generic;

namespace Microsoft.Research.DynamicDataDisplay.Charts.Filters
{
    /// <summary>
    /// Filter that keeps either points whose selected coordinates are NaN, or points whose selected coordinates are not NaN.
    /// </summary>
    public sealed class NaNFilter : PointsFilterBase
    {
        public const byte X_Bit = 0x01;
        public const byte Y_Bit = 0x02;

        bool _IsMustBeOrMustNotBeNaN = false;
        /// <summary>
        /// Mask of X_Bit and Y_Bit. The only constructor always replaces this default. If neither
        /// bit is set, every point passes.
        /// </summary>
        byte _XYBits = 0x03;


        public NaNFilter(bool isMustBeOrMustNotBeNaN, byte xyBits)
        {
            _IsMustBeOrMustNotBeNaN = isMustBeOrMustNotBeNaN;
            _XYBits = xyBits;
        }
        
        #region IPointsFilter Members

        /// <summary>
        /// Filters enumeration of points.
        /// </summary>
        /// <param name="points">The points.</param>
        /// <returns>New list of points that passed the filter.</returns>
        public override List<System.Windows.Point> Filter(List<System.Windows.Point> points)
        {
            // A null list is returned as null. Otherwise a new list is built and the input list is
            // left unchanged.
            List<System.Windows.Point> locker = points;

            if (points != null)
            {
                locker = new List<System.Windows.Point>();

                bool should = false;
                
                foreach (var point in points)
                {
                    // Every selected coordinate must pass for the point to be kept. Example: with
                    // mask 0x03 in not-NaN mode, (1, 2) is kept and (1, NaN) is dropped. With only
                    // X_Bit in NaN mode, (NaN, 5) is kept and (3, 5) is dropped.
                    should = true;

                    if (_IsMustBeOrMustNotBeNaN)
                    {
                        if ((_XYBits & X_Bit) > 0)
                            should = should && MathHelper.IsNaN(point.X);
                        if ((_XYBits & Y_Bit) > 0)
                            should = should && MathHelper.IsNaN(point.Y);
                    }
                    else
                    {
                        if ((_XYBits & X_Bit) > 0)
                            should = should && !MathHelper.IsNaN(point.X);
                        if ((_XYBits & Y_Bit) > 0)
                            should = should && !MathHelper.IsNaN(point.Y);
                    }

                    if (should)
                        locker.Add(point);
                }
            }

            return locker;
        }

        #endregion
    }
}
