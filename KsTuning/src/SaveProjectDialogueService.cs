/*
 * Runs the modal save-project dialogue with a view model seeded from the current directory, and
 * returns that view model's ProjectFilePath.
 */
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    public class SaveProjectDialogueService : ISaveProjectDialogueService
    {
        public string ShowDialogue(string currentProjectDirectory)
        {
            SaveProjectDialogue dialog = new SaveProjectDialogue();
            SaveProjectDialogueVM vm = new SaveProjectDialogueVM(currentProjectDirectory);
            dialog.DataContext = vm;

            Locator.MainWindow.OwnWindow(dialog);

            // The ShowDialog result is ignored, so ProjectFilePath is returned whatever it holds,
            // including after a cancel.
            dialog.ShowDialog();

            return vm.ProjectFilePath;
        }
    }
}
