/*
 * Shows the modal connection-status download view and returns true only when ShowDialog returns
 * true; both false and null give false.
 */
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    public class ConnectionStatusDownloadDialogueService : IConnectionStatusDownloadDialogueService
    {
        public bool ShowDialogue()
        {
            ConnectionStatusDownload downloadView = new ConnectionStatusDownload();
            Locator.MainWindow.OwnWindow(downloadView);
            bool? ret = downloadView.ShowDialog();

            return ret == true;
        }
    }
}
