/*
 * Shows a label on the plot at a data-coordinate position, lets the user drag it, and tracks
 * whether it stays bound to its owner object. A left press records the data-space start point and
 * the offset to the label's position. Mouse moves then capture the mouse and place the label at
 * cursor plus offset, and a release or leaving the label ends the drag. Any drag that actually
 * changes the position unbinds the label. A right press while unbound puts a "Bind to Object" item
 * at the top of the owner's plotter context menu, and clicking that item snaps the label back to
 * OwnerPoint, removes the item and rebinds.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Research.DynamicDataDisplay.DynamicObjects;


namespace Microsoft.Research.DynamicDataDisplay.Charts.Shapes
{
    public partial class DraggableLabel
    {
        /// <summary>
        /// True from a left press until release or mouse leave; OnMouseMove moves the label only
        /// while it is set.
        /// </summary>
        private bool _dragging;
        /// <summary>
        /// Data-space point of the left press, compared on each move so a press without motion
        /// neither moves nor unbinds the label.
        /// </summary>
        private Point _dragStart;
        /// <summary>
        /// Offset from the pressed point to the label's position, which keeps the label from
        /// jumping under the cursor; a label at (5,5) pressed at (4,3) gets shift (1,2), so
        /// dragging to (6,6) places it at (7,8).
        /// </summary>
        private Vector _shift;

        /// <summary>
        /// While true, DynamicLine moves the label along with its end point; the first real drag
        /// move sets it false.
        /// </summary>
        public bool BindToObject;
        /// <summary>
        /// Position restored by the bind menu item; DynamicLine keeps it equal to the end point
        /// while the label is bound.
        /// </summary>
        public Point OwnerPoint;
        public DynamicObject OwnerObject;
        /// <summary>
        /// One item reused for every insert and remove, so the Contains check in
        /// OnMouseRightButtonDown keeps the menu from holding it twice.
        /// </summary>
        private MenuItem _bindMi;

        public DraggableLabel()
        {
            this.InitializeComponent();
            this.Init();
        }

        /// <summary>
        /// The label starts bound, and the menu item is created once and wired here instead of on
        /// each right click.
        /// </summary>
        private void Init()
        {
            this.BindToObject = true;
            this._bindMi = new MenuItem();
            this._bindMi.Click += this.BindMiClick;
            this._bindMi.Header = "Bind to Object";
        }

        /// <summary>
        /// Moves the label back to OwnerPoint first, then drops the item from the menu, so the item
        /// is offered only while the label is detached.
        /// </summary>
        private void BindMiClick(object sender, RoutedEventArgs e)
        {
            this.Position = this.OwnerPoint;
            OwnerObject.ChPlotter.DefaultContextMenu.StaticMenuItems.Remove(_bindMi);
            this.BindToObject = true;
        }

        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            // Index 0 puts the item first in the menu; nothing is added while the label is bound.
            if (!this.BindToObject)
                if (!OwnerObject.ChPlotter.DefaultContextMenu.StaticMenuItems.Contains(_bindMi))
                    OwnerObject.ChPlotter.DefaultContextMenu.StaticMenuItems.Insert(0, _bindMi);
        }

        public void SetLabel(string text)
        {
            lbl.Content = text;
        }

        public void SetMask(bool active)
        {
            mask.Background = active ? Brushes.Red : Brushes.White;
            lbl.Foreground = active ? Brushes.White : Brushes.Black;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (!_dragging)
            {
                // ja net capture
                if (IsMouseCaptured)
                {
                    ReleaseMouseCapture();
                }
            }
            else
            {
                // imamy capture
                if (!IsMouseCaptured)
                {
                    CaptureMouse();
                }

                Point screenDrag = e.GetPosition(Plotter.ViewportPanel);
                Point pt = screenDrag.ScreenToData(Plotter.Viewport.Transform);

                // Only an actual change of data point moves the label, marks the event handled and
                // unbinds it.
                if (pt != _dragStart)
                {
                    Position = pt + _shift;
                    e.Handled = true;
                    this.BindToObject = false;
                }
            }
        }

        /// <summary>
        /// Leaving the label ends any drag and releases capture, so a drag does not resume on
        /// re-entry.
        /// </summary>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            ReleaseMouseCapture();
            _dragging = false;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (_dragging)
            {
                _dragging = false;
                if (IsMouseCaptured)
                {
                    ReleaseMouseCapture();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Without a plotter there is no viewport transform to convert the press point, so no drag
        /// begins.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (Plotter == null)
                return;

            _dragStart = e.GetPosition(Plotter.ViewportPanel).ScreenToData(Plotter.Viewport.Transform);
            _shift = (Vector)(this.Position - _dragStart);
            _dragging = true;
        }

        /// <summary>
        /// The tooltip is chosen on each enter to match the current binding.
        /// </summary>
        protected override void OnMouseEnter(MouseEventArgs e)
        {           
            if (this.BindToObject)
                this.ToolTip = "Right click or move to unbind from object";
            else
                this.ToolTip = "Right click to bind to object";
        }

        /// <summary>
        /// The owner's ActiveView is called only while the label is unbound; MaskMouseLeave mirrors
        /// this with false.
        /// </summary>
        private void MaskMouseEnter(object sender, MouseEventArgs e)
        {            
            this.SetMask(true);
            if (!BindToObject)
                this.OwnerObject.ActiveView(true);
        }

        private void MaskMouseLeave(object sender, MouseEventArgs e)
        {
            this.SetMask(false);
            if (!this.BindToObject)
                this.OwnerObject.ActiveView(false);
        }
    }              
}
