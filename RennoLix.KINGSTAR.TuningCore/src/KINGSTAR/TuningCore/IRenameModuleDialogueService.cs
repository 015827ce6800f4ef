/*
 * Shows a rename dialogue for a module, given its config.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IRenameModuleDialogueService
    {
        void ShowDialogue(IModuleConfig module);
    }
}
