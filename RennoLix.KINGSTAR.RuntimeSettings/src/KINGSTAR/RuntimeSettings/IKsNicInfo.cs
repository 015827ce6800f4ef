/*
 * Read-only view of a NIC: an optional instance id and its friendly name.
 */
namespace RennoLix.KINGSTAR.RuntimeSettings
{
    public interface IKsNicInfo
    {
        int? KingstarInstanceId { get; }
        string RtxFriendlyName { get; }
    }
}
