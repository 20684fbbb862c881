/*
 * Settings document pane that edits the application's Properties.Settings. Apply writes the
 * current values to disk, and Reset reloads the last saved values over unsaved edits. The two
 * folder buttons only change the logging-path text box; the path is stored only when Apply calls
 * Save.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using AvalonDock;
using Ookii.Dialogs.Wpf;

namespace Dashboard {
	/// <summary>
	/// Interaction logic for SettingsPanel.xaml
	/// </summary>
	public partial class SettingsPanel : DocumentContent {
		#region Public Ctors/Dtors
		public SettingsPanel() {
			InitializeComponent();
		}
		#endregion

		#region UI Event Handlers
		private void ApplyButton_Click( object sender, RoutedEventArgs e ) {
			Properties.Settings.Default.Save();
		}

		private void ResetButton_Click( object sender, RoutedEventArgs e ) {
			//Reload - reverting settings to last valid state (i.e. last applied)
			Properties.Settings.Default.Reload();
		}

		private void FolderSelectButton_Click( object sender, RoutedEventArgs e ) {
			// The dialog opens at the saved logging path. That is the last applied value, not
			// whatever is currently typed in the text box.
			VistaFolderBrowserDialog dlg = new VistaFolderBrowserDialog();
			dlg.Description = "ESEO Dashboard - Select folder for logging output";
			dlg.UseDescriptionForTitle = true;
			dlg.ShowNewFolderButton = true;
			dlg.SelectedPath = Properties.Settings.Default.ESEOLoggingPath;

			// ShowDialog returns a nullable bool, so a cancelled or closed dialog leaves the text
			// box unchanged.
			if ( dlg.ShowDialog() == true ) {
				LoggingPathTextbox.Text = dlg.SelectedPath;
			}
		}

		private void FolderDefaultButton_Click( object sender, RoutedEventArgs e ) {
			// The default is a fixed subfolder of the user's local application-data folder.
			LoggingPathTextbox.Text = Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData ) + @"\ESEO";
		}
		#endregion
	}
}
