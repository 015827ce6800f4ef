/*
 * Declares a dialogue that takes an axis name and returns a boolean result.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public interface ISingleAxisDownloadDialogueService
    {
        bool ShowDialogue(string axisName);
    }
}
