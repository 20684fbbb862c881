// Stand-in for Ookii.Dialogs.Wpf's folder dialog, with only the members the dashboard uses. It
// hands on to the Windows Forms folder browser.
namespace Ookii.Dialogs.Wpf
{
    public class VistaFolderBrowserDialog
    {
        public string Description { get; set; }
        public bool UseDescriptionForTitle { get; set; }
        public bool ShowNewFolderButton { get; set; }
        public string SelectedPath { get; set; }

        public bool? ShowDialog()
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                dialog.Description = Description;
                dialog.ShowNewFolderButton = ShowNewFolderButton;
                dialog.SelectedPath = SelectedPath;
                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return false;
                SelectedPath = dialog.SelectedPath;
                return true;
            }
        }
    }
}
