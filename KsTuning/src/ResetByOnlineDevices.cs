/*
 * Empty class with no members; only its type carries meaning.
 */
namespace KsTuning
{
    public class ResetByOnlineDevices
    {
    }
}
