/*
 * Opens the modal download prompt with its auto-download box preset, then reports confirmation
 * plus the dialogue's IsAutoDownloadEnabled value.
 */
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    public class AskForDownloadForActionService : IAskForDownloadForActionService
    {
        public (bool isDownloadRequired, bool setAutoForEther) ShowDialogue(bool isAutoDownloadChecked)
        {
            AskForDownloadForAction dialogue = new AskForDownloadForAction();
            dialogue.cbxAutoDownload.IsChecked = isAutoDownloadChecked;

            Locator.MainWindow.OwnWindow(dialogue);

            // Null and false from ShowDialog both count as not confirmed.
            return (dialogue.ShowDialog() == true, dialogue.IsAutoDownloadEnabled);
        }
    }
}
