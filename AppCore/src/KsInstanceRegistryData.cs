/*
 * Read-only snapshot of one instance's registry entry: its id, the RTX friendly names of its
 * primary and secondary NICs, and an optional core affinity. A NIC counts as set only when its
 * name is neither null nor empty.
 */
namespace RennoLix.KINGSTAR.AppCore
{
    public class KsInstanceRegistryData
    {
        public KsInstanceRegistryData(int instanceId, string primaryNicRtxFriendlyName, string secondaryNicRtxFriendlyName, int? coreAffinity)
        {
            InstanceId = instanceId;
            PrimaryNicRtxFriendlyName = primaryNicRtxFriendlyName;
            SecondaryNicRtxFriendlyName = secondaryNicRtxFriendlyName;
            CoreAffinity = coreAffinity;
        }

        public int InstanceId { get; }
        public string PrimaryNicRtxFriendlyName { get; }
        public string SecondaryNicRtxFriendlyName { get; }
        public int? CoreAffinity { get; }
        public bool IsPrimaryNicSet => !string.IsNullOrEmpty(PrimaryNicRtxFriendlyName);
        public bool IsSecondaryNicSet => !string.IsNullOrEmpty(SecondaryNicRtxFriendlyName);
        public bool IsBothPrimaryAndSecondaryNicSet => !string.IsNullOrEmpty(PrimaryNicRtxFriendlyName) && !string.IsNullOrEmpty(SecondaryNicRtxFriendlyName);

        /// <summary>
        /// Any role other than Primary returns the secondary name, which may be null or empty, so
        /// check IsPrimaryNicSet or IsSecondaryNicSet first.
        /// </summary>
        public string GetNicRtxFriendlyName(NicRole role)
        {
            if (role == NicRole.Primary)
            {
                return PrimaryNicRtxFriendlyName;
            }

            return SecondaryNicRtxFriendlyName;
        }
    }
}
