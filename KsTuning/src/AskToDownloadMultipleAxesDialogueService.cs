/*
 * Shows the multiple-device download dialogue built with the caller's isAxis flag and returns true
 * only when ShowDialog returns true.
 */
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    public class AskToDownloadMultipleAxesDialogueService : IAskToDownloadMultipleAxesDialogueService
    {
        public bool ShowDialogue(bool isAxis)
        {
            AskToDownloadMultipleDevicesDialogue dlg = new AskToDownloadMultipleDevicesDialogue(isAxis);
            Locator.MainWindow.OwnWindow(dlg);
            return dlg.ShowDialog() == true;
        }
    }
}
