/*
 * Empty marker class with no members, usable as a message type.
 */
namespace RennoLix.KINGSTAR.ControlPanel
{
    public class LicenseUpdatedOnLaunch
    {
    }
}
