/*
 * Limits zooming by clamping the visible rectangle's width and height to optional bounds. Setters
 * raise a change notification only when a bound actually changes, and the constructor assigns
 * fields without raising one. Apply treats width and height separately and skips any bound that is
 * null.
 */
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay.ViewportRestrictions {
	/// <summary>
	/// Restriction restricts a zoom by provided horizontal and vertical bounds.
	/// </summary>
	public class HWZoomRestriction : ViewportRestrictionBase {
		private double? _minW;
		public double? MinWidth {
			get { return _minW; }
			set {
				if (_minW != value) {
					_minW = value;
					RaiseChanged();
				}
			}
		}

		private double? _minH;
		public double? MinHeight {
			get { return _minH; }
			set {
				if (_minH != value) {
					_minH = value;
					RaiseChanged();
				}
			}
		}

		private double? _maxW;
		public double? MaxWidth {
			get { return _maxW; }
			set {
				if (_maxW != value) {
					_maxW = value;
					RaiseChanged();
				}
			}
		}

		private double? _maxH;
		public double? MaxHeight {
			get { return _maxH; }
			set {
				if (_maxH != value) {
					_maxH = value;
					RaiseChanged();
				}
			}
		}

		public HWZoomRestriction(double? minWidth, double? minHeight, double? maxWidth, double? maxHeight) {
			_minW = minWidth;
			_minH = minHeight;
			_maxW = maxWidth;
			_maxH = maxHeight;
		}

		public override Rect Apply(Rect previousDataRect, Rect proposedDataRect, Viewport2D viewport) {
			Rect result = new Rect();
			// apply width constraints
			if (MinWidth != null && proposedDataRect.Width < MinWidth.Value) {
				// A clamped width keeps the previous rectangle's X instead of the proposed one, so
				// the resize is anchored there: previous X 3, proposed X 5, width 1 and MinWidth 2
				// give X 3 and width 2.
				result.X = previousDataRect.X;
				result.Width = MinWidth.Value;
			}
			else if (MaxWidth != null && proposedDataRect.Width > MaxWidth.Value) {
				result.X = previousDataRect.X;
				result.Width = MaxWidth.Value;
			}
			else {
				result.X = proposedDataRect.X;
				result.Width = proposedDataRect.Width;
			}

			// apply height constraints
			if (MinHeight != null && proposedDataRect.Height < MinHeight.Value) {
				// Same as width: a clamped height reuses the previous rectangle's Y as its anchor.
				result.Y = previousDataRect.Y;
				result.Height = MinHeight.Value;
			}
			else if (MaxHeight != null && proposedDataRect.Height > MaxHeight.Value) {
				result.Y = previousDataRect.Y;
				result.Height = MaxHeight.Value;
			}
			else {
				// Inside the bounds, the proposed rectangle is used unchanged on this axis.
				result.Y = proposedDataRect.Y;
				result.Height = proposedDataRect.Height;
			}
			return result;
		}
	}
}
