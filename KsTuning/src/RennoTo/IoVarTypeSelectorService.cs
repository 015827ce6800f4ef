using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning.RennoTo
{
    public class IoVarTypeSelectorService : IIoVarTypeSelectorService
    {
        /// <summary>
        /// Returns the chosen type name, or null when the selector was cancelled.
        /// </summary>
        public string ShowDialogue(int? acceptableTypeBitSizeLimit)
        {
            var vm = new IoVarTypeSelectorVM(acceptableTypeBitSizeLimit);
            var win = new IoVarTypeSelector { DataContext = vm };
            Locator.MainWindow.OwnWindow(win);
            win.ShowDialog();
            return vm.SelectedType;
        }
    }
}
