/*
 * Thins a point list for drawing. It finds the index range of points inside the visible X span, or
 * takes every point when the viewport is fitted to view. It then splits that range into buckets of
 * about count / 800 points and keeps only each bucket's highest and lowest point, in X order. The
 * step it used is kept in SampleRate for callers to read afterwards; this and dataRect are static
 * fields, shared by all callers.
 */
using System;
using System.Windows;
using System.Collections.Generic;

namespace Microsoft.Research.DynamicDataDisplay
{
    public static class PerformanceFilter
    {
        /// <summary>
        /// Static, so each call overwrites it.
        /// </summary>
        private static DataRect dataRect;
        private static double sampleRate;
        public static double SampleRate
        {
            get { return PerformanceFilter.sampleRate; }
        }

        /// <summary>
        /// Cull data points, reserve some points to increase performance
        /// </summary>
        /// <param name="Points">the data which you want to cull</param>
        /// <returns>another list which contains the culled data</returns>
        public static List<Point> ProcTwoPoint(IList<Point> Points, Viewport2D viewport)
        {
            List<Point> ProcessedData = new List<Point>();

            // An empty input gives an empty list.
            if (!(Points.Count > 0)) return ProcessedData;

            int indexStart = 0;
            int indexEnd = 0;

            if (viewport.IsFittedToView)
            {
                indexStart = 0;
                indexEnd = Points.Count - 1;
            }
            else
            {
                dataRect = (DataRect)viewport.Visible.ToRect();
                double XMin = dataRect.XMin;
                double XMax = dataRect.XMin + dataRect.Width;

                // The first point with X at or past XMin starts the range; if no point qualifies,
                // indexStart stays 0.
                for (int i = 0; i < Points.Count; i++)
                {
                    if (Points[i].X >= XMin)
                    {
                        indexStart = i;
                        break;
                    }
                }

                for (int i = Points.Count - 1; i >= 0; i--)
                {
                    if (Points[i].X <= XMax)
                    {
                        indexEnd = i;
                        break;
                    }
                }
            }

            if (indexStart >= 0 && indexEnd >= 0)
            {
                int points = indexEnd - indexStart + 1;
                double rate = 0;
                // Integer division: 2000 points give 2000 / 800 = 2, and 1700 points also give 2;
                // with 800 or fewer points the rate is 1.
                if (points > 800)
                    rate = points / 800;
                else
                    rate = 1;
                sampleRate = rate;
                int k = Convert.ToInt32(rate);
                // j starts at k - 1, so the first point alone closes the first bucket; later
                // buckets take k points each. With k = 1, every point forms its own bucket and is
                // added twice.
                int j = k - 1;
                Point point1 = new Point(0, 0);
                Point point2 = new Point(0, 0);
                // True while no point has been taken into the current bucket yet.
                bool bucketEmpty = true;
                for (int i = indexStart; i <= indexEnd; i++)
                {
                    j++;
                    if (bucketEmpty)
                    {
                        point1 = Points[i];
                        point2 = Points[i];
                        bucketEmpty = false;
                    }
                    else
                    {
                        if (Points[i].Y > point1.Y)
                            point1 = Points[i];
                        if (Points[i].Y < point2.Y)
                            point2 = Points[i];
                    }
                    // The last point in range closes the bucket it is in, even if that bucket is
                    // not full.
                    if (j >= k || i == indexEnd)
                    {
                        // Emits the low and high points in X order so the output stays left to
                        // right; when both are the same point, it is added twice.
                        if (point2.X < point1.X)
                        {
                            ProcessedData.Add(point2);
                            ProcessedData.Add(point1);
                        }
                        else
                        {
                            ProcessedData.Add(point1);
                            ProcessedData.Add(point2);
                        }
                        bucketEmpty = true;
                        j = 0;
                    }
                }

            }
            return ProcessedData;
        }
    }
}
