/*
 * Opens the modal RenameModule window for the given module and returns nothing once it closes.
 */
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    public class RenameModuleDialogueService : IRenameModuleDialogueService
    {
        public void ShowDialogue(IModuleConfig module)
        {
            RenameModule vm = new RenameModule(module);
            Locator.MainWindow.OwnWindow(vm);
            vm.ShowDialog();
        }
    }
}
