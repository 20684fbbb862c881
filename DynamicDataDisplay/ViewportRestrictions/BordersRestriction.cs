/*
 * Moves a proposed visible rectangle inside optional coordinate borders without changing its size.
 * Setters raise a change notification only when a bound actually changes, and the constructor
 * assigns fields without raising one. Apply treats x and y separately and skips any bound that is
 * null.
 */
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay.ViewportRestrictions {
	/// <summary>
	/// Restriction restricts a coordinate visible range by provided a rectangle of xy-coordinates, which defines bounds for panning.
	/// </summary>
	public class BordersRestriction : ViewportRestrictionBase {
		private double? _minX;
		public double? MinX {
			get { return _minX; }
			set {
				if (_minX != value) {
					_minX = value;
					RaiseChanged();
				}
			}
		}
		private double? _minY;
		public double? MinY {
			get { return _minY; }
			set {
				if (_minY != value) {
					_minY = value;
					RaiseChanged();
				}
			}
		}
		private double? _maxX;
		public double? MaxX {
			get { return _maxX; }
			set {
				if (_maxX != value) {
					_maxX = value;
					RaiseChanged();
				}
			}
		}
		private double? _maxY;
		public double? MaxY {
			get { return _maxY; }
			set {
				if (_maxY != value) {
					_maxY = value;
					RaiseChanged();
				}
			}
		}

		public BordersRestriction(double? minX, double? minY, double? maxX, double? maxY) {
			this._minX = minX;
			this._minY = minY;
			this._maxX = maxX;
			this._maxY = maxY;
		}

		public override Rect Apply(Rect previousDataRect, Rect proposedDataRect, Viewport2D viewport) {
			Rect result = new Rect();
			result.Width = proposedDataRect.Width;
			result.Height = proposedDataRect.Height;
			

			// x axis
			if (MinX != null && proposedDataRect.X < MinX.Value) {
				// The lower bound is tested first, so if the left edge is below MinX it is pinned
				// there and MaxX is not checked for this axis.
				result.X = MinX.Value;
			}
			else if (MaxX != null && proposedDataRect.X + proposedDataRect.Width > MaxX.Value) {
				// Shift so the right edge sits on MaxX while keeping the width: MaxX 10, X 8 and
				// width 4 put the edge at 12, so X becomes 6.
				result.X = MaxX.Value - proposedDataRect.Width;
			}
			else {
				result.X = proposedDataRect.X;
			}

			// y axis
			if (MinY != null && proposedDataRect.Y < MinY.Value) {
				result.Y = MinY.Value;
			}
			else if (MaxY != null && proposedDataRect.Y + proposedDataRect.Height > MaxY.Value) {
				result.Y = MaxY.Value - proposedDataRect.Height;
			}
			else {
				result.Y = proposedDataRect.Y;
			}

			return result;
		}
	}
}
