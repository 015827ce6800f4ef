/*
 * Opens the new device configuration dialog modally, owned by the main window, returning once it
 * closes.
 */
using System.Windows;

namespace ESIImport
{
    public class NewDeviceConfigDialogService : INewDeviceConfigDialogService
    {
        public void ShowDialog()
        {
            var dialog = new NewDeviceConfigDialog();
            dialog.Owner = Application.Current.MainWindow;
            dialog.ShowDialog();
        }
    }
}
