/*
 * Shows a modal rename window for a cam profile, wiring its view model to services taken from the
 * locators and attaching it to the main window before showing it.
 */
using System.Windows;
using RennoLix.KINGSTAR.TuningCore;
using KsTuning.RennoTo;

namespace KsTuning
{
    public class RenameCamDialogueService : IRenameCamDialogueService
    {
        public void ShowDialogue(ICamProfile camProfile)
        {
            var win = new RenameCam();
            var vm = new RenameCamVM(
                camProfile,
                Locator.VariableNameValidator,
                RennoToLocator.VarNameRefactorFactory,
                Locator.KMessageBoxService,
                Locator.Configuration
            );

            win.DataContext = vm;
            Locator.MainWindow.OwnWindow(win);
            // ShowDialog blocks until the rename window closes, so this method returns only
            // afterwards.
            win.ShowDialog();
        }
    }
}
