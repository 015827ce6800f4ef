// Stands in for the Ookii.Dialogs.Wpf folder browser (a dialog library that is not served here): the members
// its callers use (SelectedPath, ShowDialog), shown with the framework's own folder browser.
using System.Windows.Forms;

namespace Ookii.Dialogs.Wpf
{
    public class VistaFolderBrowserDialog
    {
        /// <summary>The folder the dialog starts at, and after an accepted dialog the folder picked.</summary>
        public string SelectedPath { get; set; } = string.Empty;

        /// <summary>True when a folder was picked, false when the dialog was cancelled.</summary>
        public bool? ShowDialog()
        {
            using (var dialog = new FolderBrowserDialog { SelectedPath = SelectedPath ?? string.Empty })
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                    return false;
                SelectedPath = dialog.SelectedPath;
                return true;
            }
        }
    }
}
