/*
 * Asks about downloading to one device, given its name and whether it is an axis, and returns a
 * bool.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public interface ISingleDeviceDownloadDialogueService
    {
        bool ShowDialogue(string axisName, bool isAxis);
    }
}
