/*
 * Shows a rename dialogue for a given cam profile.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IRenameCamDialogueService
    {
        void ShowDialogue(ICamProfile camProfile);
    }
}
