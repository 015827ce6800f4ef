/*
 * Shows a save dialogue starting from a given directory and returns a string result.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public interface ISaveProjectDialogueService
    {
        string ShowDialogue(string currentProjectDirectory);
    }
}
