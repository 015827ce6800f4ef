using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    /// <summary>
    /// Opens the file download window (computer to device, over FoE) for a device.
    /// </summary>
    public class FoeDonwloadDialogueService : IFoeDonwloadDialogueService
    {
        public void ShowDialogue(IModuleVM moduleVM, IModuleModel module)
        {
            var window = new FoeDonwload { DataContext = new FoeDownloadVM(moduleVM, module) };
            Locator.MainWindow.OwnWindow(window);
            window.ShowDialog();
        }
    }

    /// <summary>
    /// Opens the file upload window (device to computer, over FoE) for a device.
    /// </summary>
    public class FoeUploadDialogueService : IFoeUploadDialogueService
    {
        public void ShowDialogue(IModuleVM moduleVM, IModuleModel module)
        {
            var window = new FoeUpload { DataContext = new FoeUploadVM(moduleVM, module) };
            Locator.MainWindow.OwnWindow(window);
            window.ShowDialog();
        }
    }
}
