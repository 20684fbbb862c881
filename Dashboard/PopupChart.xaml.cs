/*
 * AvalonDock document pane for a chart; the constructor only builds its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using AvalonDock;

namespace Dashboard {
	public partial class PopupChart : DocumentContent {
		public PopupChart() {
			InitializeComponent();
		}
	}
}
