using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts.Navigation;
using System.Windows.Input;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using Microsoft.Research.DynamicDataDisplay.Converters;
using Microsoft.Research.DynamicDataDisplay.Charts.Axes;
using System.Diagnostics.CodeAnalysis;


namespace Microsoft.Research.DynamicDataDisplay.Charts.Navigation
{
	/// <summary>
	/// Represents a pair of filter slider lines, that can be placed onto graph
	/// </summary>
	public partial class FilterSliderControl : ContentGraph
	{

		#region 滑块位置改变事件处理
		/// <summary>
		/// Handlers receive a fresh two-element array: slots 0 and 1 in vertical mode, or slots 2
		/// and 3 otherwise.
		/// </summary>
		public delegate void SliderPositionChange(Point[] data);
		/// <summary>
		/// Static, so it is shared by all instances; a subscriber stays referenced until it is
		/// removed through SliderPositionChangeEvent.
		/// </summary>
		private static event SliderPositionChange positionChanged;
		public static event SliderPositionChange SliderPositionChangeEvent
		{
			add
			{
				positionChanged += value;
			}
			remove
			{
				positionChanged -= value;
			}
		}
		#endregion

		#region 自动隐藏标志位
		/// <summary>
		/// The FollowMouse setter clears this whenever mouse following is switched off.
		/// </summary>
		private bool autoHide = true;
		/// <summary>
		/// 自动隐藏的属性设置
		/// </summary>
		public bool AutoHide
		{
			get { return autoHide; }
			set { autoHide = value; }
		}
		#endregion

		#region  是否跟随鼠标标志位
		/// <summary>
		/// Gates parent_MouseMove. Mouse handlers write the field directly, which skips the
		/// setter's AutoHide and refresh side effects.
		/// </summary>
		private bool followMouse = true;
		/// <summary>
		/// 是否跟随鼠标标志位的属性设置
		/// </summary>
		public bool FollowMouse
		{
			get { return followMouse; }
			set
			{
				followMouse = value;

				if (!followMouse)
				{
					AutoHide = false;
				}

				// UpdateUIRepresentation reads the live mouse position while following, and
				// Position otherwise.
				UpdateUIRepresentation();
			}
		}
		#endregion

		#region X轴和Y轴格式
		private string customXFormat = null;
		/// <summary>
		/// 自定义Xfromat
		/// </summary>
		public string CustomXFormat
		{
			get { return customXFormat; }
			set
			{
				// The equality check skips the refresh when the same string is assigned again.
				if (customXFormat != value)
				{
					customXFormat = value;
					UpdateUIRepresentation();
				}
			}
		}

		private string customYFormat = null;
		/// <summary>
		/// 自定义Yformat
		/// </summary>
		public string CustomYFormat
		{
			get { return customYFormat; }
			set
			{
				if (customYFormat != value)
				{
					customYFormat = value;
					UpdateUIRepresentation();
				}
			}
		}
		#endregion

		#region  X轴和Y轴控制
		/// <summary>
		/// Delegate inequality compares target and method, so assigning an equivalent delegate does
		/// not trigger a refresh.
		/// </summary>
		private Func<double, string> xTextMapping = null;
		/// <summary>
		/// X轴的控制
		/// </summary>
		public Func<double, string> XTextMapping
		{
			get { return xTextMapping; }
			set
			{
				if (xTextMapping != value)
				{
					xTextMapping = value;
					UpdateUIRepresentation();
				}
			}
		}

		private Func<double, string> yTextMapping = null;
		/// <summary>
		/// Y轴的控制 
		/// </summary>
		public Func<double, string> YTextMapping
		{
			get { return yTextMapping; }
			set
			{
				if (yTextMapping != value)
				{
					yTextMapping = value;
					UpdateUIRepresentation();
				}
			}
		}
		#endregion

		#region 水平底层控制

		/// <summary>
		/// Only a real change calls UpdateVisibility. The line elements' visibility is set by
		/// CursorVisibleSetHandler, not by this flag.
		/// </summary>
		private bool showHorizontalLine = true;

		/// <summary>
		/// 是否展示水平的线
		/// </summary>
		public bool ShowHorizontalLine
		{
			get { return showHorizontalLine; }
			set
			{
				if (showHorizontalLine != value)
				{
					showHorizontalLine = value;
					UpdateVisibility();
				}
			}
		}
		#endregion

		#region 垂直底层控制

		private bool showVerticalLine = true;
		/// <summary>
		/// 垂直底层控制
		/// </summary>
		public bool ShowVerticalLine
		{
			get { return showVerticalLine; }
			set
			{
				if (showVerticalLine != value)
				{
					showVerticalLine = value;
					UpdateVisibility();
				}
			}
		}
		#endregion

		#region Position

		/// <summary>
		/// Position
		/// </summary>
		public Point Position
		{
			get { return (Point)GetValue(PositionProperty); }
			set { SetValue(PositionProperty, value); }
		}

		/// <summary>
		///  Identifies Position dependency property.
		/// </summary>
		public static readonly DependencyProperty PositionProperty = DependencyProperty.Register(
		  "Position",
		  typeof(Point),
		  typeof(FilterSliderControl),
		  new UIPropertyMetadata(new Point(), OnPositionChanged));

		/// <summary>
		/// Passes the new value straight through, bypassing the follow-mouse choice made by the
		/// parameterless overload.
		/// </summary>
		private static void OnPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			FilterSliderControl ctrl = (FilterSliderControl)d;
			ctrl.UpdateUIRepresentation((Point)e.NewValue);
		}
		#endregion 

		#region 横竖滑块标志位
		/// <summary>
		/// 是横向滑块；还是竖向滑块
		/// </summary>
		private bool isVerticalShow;
		/// <summary>
		/// 横向滑块；竖向滑块的属性
		/// </summary>
		public bool IsVerticalShow
		{
			get { return isVerticalShow; }
			set
			{
				// No change check here, so every assignment reapplies visibility and raises
				// positionChanged.
				isVerticalShow = value;
				CursorVisibleSetHandler();
			}
		}
		#endregion

		#region 滑块(surger的点)的属性
		/// <summary>
		/// 滑块的属性
		/// </summary>
		private int lineBindingIndex = -1;
		/// <summary>
		/// Screen points relative to this control. Slot 0 is the min vertical line, 1 the max
		/// vertical, 2 the min horizontal and 3 the max horizontal. lineBindingIndex indexes into
		/// this array during a drag.
		/// </summary>
		private Point[] linePosition = new Point[4];
		public Point[] MinMaxPoint
		{
			get
			{
				// A new array is built on each read, so callers cannot alter linePosition through
				// it.
				if (isVerticalShow)
				{
					return new Point[2] { linePosition[0], linePosition[1] };
				}
				else
				{
					return new Point[2] { linePosition[2], linePosition[3] };
				}

			}
		}

		#endregion

		public FilterSliderControl()
		{
			InitializeComponent();
			// Set through the property after InitializeComponent, so the named lines and boxes
			// exist when visibility is applied.
			IsVerticalShow = true;
		}

		/// <summary>
		/// 初始化Slider的值
		/// </summary>
		public void SliderShowIint()
		{
			// Visible is the data rectangle, Output the screen rectangle, and Transform maps
			// between them for ViewportToScreen.
			DataRect xdr = base.Plotter2D.Viewport.Visible;
			Rect pt = base.Plotter2D.Viewport.Output;
			CoordinateTransform ctf = base.Plotter2D.Viewport.Transform;
			// Vertical lines sit at 10% and 90% of the visible X range. For XMin 0 and XMax 100
			// that gives data x 10 and 90 before conversion to screen.
			Point minPosition = new Point(xdr.XMin + (xdr.XMax - xdr.XMin) * 0.1, xdr.YMin).ViewportToScreen(ctf);
			Point minPositionBoundry = new Point(xdr.XMin + (xdr.XMax - xdr.XMin) * 0.1, xdr.YMax).ViewportToScreen(ctf);
			Point maxPosition = new Point(xdr.XMax - (xdr.XMax - xdr.XMin) * 0.1, xdr.YMin).ViewportToScreen(ctf);
			Point maxPositionBoundry = new Point(xdr.XMax - (xdr.XMax - xdr.XMin) * 0.1, xdr.YMax).ViewportToScreen(ctf);
			minVertLine.X1 = minPosition.X;
			minVertLine.X2 = minPositionBoundry.X;
			// Y ends come from the output rectangle, so the lines span its full height.
			minVertLine.Y1 = pt.Top;
			minVertLine.Y2 = pt.Bottom;
			maxVertLine.X1 = maxPosition.X;
			maxVertLine.X2 = maxPositionBoundry.X;
			maxVertLine.Y1 = pt.Top;
			maxVertLine.Y2 = pt.Bottom;
			// The -10 offset centres the label on the line; it matches the 20-wide hit box used in
			// parent_MouseDown.
			Canvas.SetLeft(minVertTBox, minPosition.X - 10);
			Canvas.SetTop(minVertTBox, pt.Top);
			Canvas.SetLeft(maxVertTBox, maxVertLine.X1 - 10);
			Canvas.SetTop(maxVertTBox, pt.Top);
			// Stores the line's X with the top edge as Y. Drags later overwrite this with the full
			// pointer position.
			linePosition[0] = new Point(minVertLine.X1, minVertLine.Y1);
			linePosition[1] = new Point(maxVertLine.X1, maxVertLine.Y1);
			// Horizontal lines sit at 10% and 90% of the visible Y range. For YMin 0 and YMax 50
			// that gives data y 5 and 45.
			Point minPositionHoriz = new Point(xdr.XMin, xdr.YMin + (xdr.YMax - xdr.YMin) * 0.1).ViewportToScreen(ctf);
			Point minPositionHorizBoundry = new Point(xdr.XMax, xdr.YMin + (xdr.YMax - xdr.YMin) * 0.1).ViewportToScreen(ctf);
			Point maxPositionHoriz = new Point(xdr.XMin, xdr.YMax - (xdr.YMax - xdr.YMin) * 0.1).ViewportToScreen(ctf);
			Point maxPositionHorizBoundry = new Point(xdr.XMax, xdr.YMax - (xdr.YMax - xdr.YMin) * 0.1).ViewportToScreen(ctf);
			minHorizLine.X1 = pt.Left;
			minHorizLine.X2 = pt.Right;
			minHorizLine.Y1 = minPositionHoriz.Y;
			minHorizLine.Y2 = minPositionHorizBoundry.Y;
			maxHorizLine.X1 = pt.Left;
			maxHorizLine.X2 = pt.Right;
			maxHorizLine.Y1 = maxPositionHoriz.Y;
			maxHorizLine.Y2 = maxPositionHorizBoundry.Y;
			// Horizontal labels sit at the control's left edge, raised by 10 to centre on the
			// line.
			Canvas.SetLeft(minHorizTBox, 0);
			Canvas.SetTop(minHorizTBox, minHorizLine.Y1 - 10);
			Canvas.SetLeft(maxHorizTBox, 0);
			Canvas.SetTop(maxHorizTBox, maxHorizLine.Y1 - 10);
			linePosition[2] = new Point(minHorizLine.X1, minHorizLine.Y1);
			linePosition[3] = new Point(maxHorizLine.X1, maxHorizLine.Y1);
		}
		/// <summary>
		/// 光标的可视属性设置操作
		/// </summary>
		private void CursorVisibleSetHandler()
		{
			// Hidden, unlike Collapsed, keeps layout space for the inactive pair.
			if (isVerticalShow)
			{
				minVertTBox.Visibility = Visibility.Visible;
				maxVertTBox.Visibility = Visibility.Visible;
				minVertLine.Visibility = Visibility.Visible;
				maxVertLine.Visibility = Visibility.Visible;
				minHorizLine.Visibility = Visibility.Hidden;
				maxHorizLine.Visibility = Visibility.Hidden;
				minHorizTBox.Visibility = Visibility.Hidden;
				maxHorizTBox.Visibility = Visibility.Hidden;
			}
			else
			{
				minVertTBox.Visibility = Visibility.Hidden;
				maxVertTBox.Visibility = Visibility.Hidden;
				minVertLine.Visibility = Visibility.Hidden;
				maxVertLine.Visibility = Visibility.Hidden;
				minHorizLine.Visibility = Visibility.Visible;
				maxHorizLine.Visibility = Visibility.Visible;
				minHorizTBox.Visibility = Visibility.Visible;
				maxHorizTBox.Visibility = Visibility.Visible;
			}
			// Switching mode changes which pair MinMaxPoint returns, so subscribers are told right
			// away.
			if (positionChanged != null)
				positionChanged(MinMaxPoint);

		}
		protected override void OnViewportPropertyChanged(ExtendedPropertyChangedEventArgs e)
		{
			// Any viewport change, such as a zoom or pan, resets both pairs to the 10% insets and
			// discards dragged positions.
			SliderShowIint();
			if (positionChanged != null)
				positionChanged(MinMaxPoint);
		}

		protected override void OnPlotterAttached()
		{
			try
			{
				// Handlers go on the parent so drags are seen anywhere over it. If Parent is null
				// or not a UIElement the cast throws, and the catch returns without placing the
				// lines.
				UIElement uiParent = (UIElement)this.Parent;
				uiParent.MouseDown += new MouseButtonEventHandler(parent_MouseDown);
				uiParent.MouseMove += new MouseEventHandler(parent_MouseMove);
				uiParent.MouseUp += new MouseButtonEventHandler(parent_MouseUp);
				uiParent.MouseLeave += new MouseEventHandler(parent_MouseLeave);
				SliderShowIint();
				CursorVisibleSetHandler();
			}
			catch (Exception)
			{
				return;
			}
		}

		protected override void OnPlotterDetaching()
		{
			UIElement uiParent = (UIElement)this.Parent;
			// Newly built delegates with the same target and method are equal to the attached
			// ones, so these removals succeed.
			uiParent.MouseDown -= new MouseButtonEventHandler(parent_MouseDown);
			uiParent.MouseMove -= new MouseEventHandler(parent_MouseMove);
			uiParent.MouseUp -= new MouseButtonEventHandler(parent_MouseUp);
			uiParent.MouseLeave -= new MouseEventHandler(parent_MouseLeave);
		}

		private void parent_MouseDown(object sender, MouseButtonEventArgs e)
		{
			#region 指针按下事件并改变属性
			Point position = Mouse.GetPosition(this);
			lineBindingIndex = -1;
			if (isVerticalShow)
			{
				Point minHoriV = Mouse.GetPosition(minVertTBox);
				Point maxHoriV = Mouse.GetPosition(maxVertTBox);
				// Hit test for a 20×25 area starting at the label's top-left, exclusive at every
				// edge. A pointer exactly on a freshly placed line is at local X 10, which counts
				// as a hit.
				if ((minHoriV.X > 0 && minHoriV.X < 20) && (minHoriV.Y > 0 && minHoriV.Y < 25))
				{
					Mouse.OverrideCursor = Cursors.SizeWE;
					lineBindingIndex = 0;
					// Assigned to the field, not the property, so AutoHide and
					// UpdateUIRepresentation are not touched.
					followMouse = true;
				}
				else if ((maxHoriV.X > 0 && maxHoriV.X < 20) && (maxHoriV.Y > 0 && maxHoriV.Y < 25))
				{
					Mouse.OverrideCursor = Cursors.SizeWE;
					lineBindingIndex = 1;
					followMouse = true;
				}
				else
				{
					// A press anywhere else ends following until a label is pressed again.
					lineBindingIndex = -1;
					followMouse = false;
				}
			}
			else
			{
				Point minVertP = Mouse.GetPosition(minHorizTBox);
				Point maxVertP = Mouse.GetPosition(maxHorizTBox);
				if ((minVertP.X > 0 && minVertP.X < 20) && (minVertP.Y > 0 && minVertP.Y < 25))
				{
					lineBindingIndex = 2;
					followMouse = true;
					Mouse.OverrideCursor = Cursors.SizeNS;
				}
				else if ((maxVertP.X > 0 && maxVertP.X < 20) && (maxVertP.Y > 0 && maxVertP.Y < 25))
				{
					lineBindingIndex = 3;
					followMouse = true;
					Mouse.OverrideCursor = Cursors.SizeNS;
				}
				else
				{
					lineBindingIndex = -1;
					followMouse = false;
				}
			}
			#endregion
		}

		private void parent_MouseUp(object sender, MouseButtonEventArgs e)
		{
			// Ending the binding makes the next move take the -1 branch, which then clears
			// followMouse.
			lineBindingIndex = -1;

			// Releases any mouse capture and restores the normal cursor set during the press.
			Mouse.Capture(null);
			Mouse.OverrideCursor = null;
		}

		private void parent_MouseMove(object sender, MouseEventArgs e)
		{
			// Mouse events can still arrive while the control has no plotter.
			if (this.Plotter2D == null) return;
			if (followMouse)
			{
				var transform = this.Plotter2D.Viewport.Transform;
				var xdr = this.Plotter2D.Viewport.Visible;
				Rect pt = base.Plotter2D.Viewport.Output;
				Point p2 = Mouse.GetPosition(this);
				switch (lineBindingIndex)
				{
					// No line is bound, so following stops. The event below still fires once for
					// this move.
					case -1:
						{
							#region 没有选中滑块时停止跟随鼠标
							followMouse = false;
							#endregion
							break;
						}
					case 0:
						{
							#region 最小值的移动事件
							// X1 and X2 both take the pointer X, keeping the line vertical.
							// Nothing clamps it to the output rectangle.
							minVertLine.X1 = p2.X;
							minVertLine.X2 = p2.X;
							minVertLine.Y1 = pt.Top;
							minVertLine.Y2 = pt.Bottom;
							Canvas.SetLeft(minVertTBox, p2.X - 10);
							Canvas.SetTop(minVertTBox, pt.Top);
							//线的位置动态改变
							linePosition[0] = p2;
							break;
							#endregion
						}
					case 1:
						{
							#region 最大值的移动事件
							maxVertLine.X1 = p2.X;
							maxVertLine.X2 = p2.X;
							maxVertLine.Y1 = pt.Top;
							maxVertLine.Y2 = pt.Bottom;
							Canvas.SetLeft(maxVertTBox, p2.X - 10);
							Canvas.SetTop(maxVertTBox, pt.Top);
							//线的位置动态改变
							linePosition[1] = p2;
							break;
							#endregion
						}
					case 2:
						{
							#region 最小值的移动事件
							minHorizLine.X1 = pt.Left;
							minHorizLine.X2 = pt.Right;
							// Y1 and Y2 both take the pointer Y, keeping the line horizontal
							// across the output width.
							minHorizLine.Y1 = p2.Y;
							minHorizLine.Y2 = p2.Y;
							Canvas.SetLeft(minHorizTBox, 0);
							Canvas.SetTop(minHorizTBox, p2.Y - 10);
							//线的位置动态改变
							linePosition[2] = p2;
							break;
							#endregion
						}
					case 3:
						{
							#region 最大值的移动事件
							maxHorizLine.X1 = pt.Left;
							maxHorizLine.X2 = pt.Right;
							maxHorizLine.Y1 = p2.Y;
							maxHorizLine.Y2 = p2.Y;
							Canvas.SetLeft(maxHorizTBox, 0);
							Canvas.SetTop(maxHorizTBox, p2.Y - 10);
							//线的位置动态改变
							linePosition[3] = p2;
							break;
							#endregion
						}
				}

				// Fires on every move while following, so subscribers should handle frequent
				// calls.
				if (positionChanged != null)
					positionChanged(MinMaxPoint);
			}

		}


		/// <summary>
		/// 鼠标移出窗体的操作
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void parent_MouseLeave(object sender, MouseEventArgs e)
		{
			// Leaving the parent counts as a release, so a drag cannot continue outside it. The
			// null arguments are never read by parent_MouseUp.
			parent_MouseUp(null, null);
		}

		/// <summary>
		/// UI表示属性的更新
		/// </summary>
		private void UpdateUIRepresentation()
		{
			// Chooses the point to pass on: the live mouse position while following, otherwise the
			// Position dependency property.
			Point mousePos = followMouse ? Mouse.GetPosition(this) : Position;
			UpdateUIRepresentation(mousePos);
		}
		private void UpdateUIRepresentation(Point mousePos)
		{
		}

		/// <summary>
		/// 更新可视化的操作
		/// </summary>
		private void UpdateVisibility()
		{
		}
		/// <summary>
		/// 水平光标的可视性的判断操作
		/// </summary>
		/// <returns></returns>
		private Visibility GetHorizontalVisibility()
		{
			// Maps the showHorizontalLine flag to Visible or Hidden.
			if (showHorizontalLine)
				return Visibility.Visible;
			return Visibility.Hidden;
		}
		/// <summary>
		/// 垂直光标的可视性判断操作
		/// </summary>
		/// <returns></returns>
		private Visibility GetVerticalVisibility()
		{
			// Maps the showVerticalLine flag to Visible or Hidden.
			if (showVerticalLine)
				return Visibility.Visible;
			return Visibility.Hidden;
		}

	}
}
