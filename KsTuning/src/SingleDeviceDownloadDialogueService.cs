/*
 * Shows the single-device download prompt built with isAxis and labelled with the device name,
 * returning true only on confirmation.
 */
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    public class SingleDeviceDownloadDialogueService : ISingleDeviceDownloadDialogueService
    {
        public bool ShowDialogue(string deviceName, bool isAxis)
        {
            SingleDeviceDownloadDialogue dlg = new SingleDeviceDownloadDialogue(isAxis);
            dlg.DeviceName = deviceName;
            Locator.MainWindow.OwnWindow(dlg);
            return dlg.ShowDialog() == true;
        }
    }
}
