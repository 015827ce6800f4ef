namespace RennoLix.KINGSTAR.RuntimeSettings
{
    /// <summary>
    /// Sent when the cable-redundancy licence flag changes.
    /// </summary>
    public class LicenseChangedMessage
    {
    }

    /// <summary>
    /// Sent by an adapter's convert command; the NIC settings page runs the conversion.
    /// </summary>
    public class OnConvertingToKingstarMessage
    {
        public OnConvertingToKingstarMessage(Nic nic, ToKsNicCase toKsNicCase)
        {
            Nic = nic;
            ToKsNicCase = toKsNicCase;
        }

        public Nic Nic { get; }
        public ToKsNicCase ToKsNicCase { get; }
    }

    public class OnConvertingToWindowsMessage
    {
        public OnConvertingToWindowsMessage(Nic nic)
        {
            Nic = nic;
        }

        public Nic Nic { get; }
    }

    public class OnReleasingFromKsMessage
    {
        public OnReleasingFromKsMessage(Nic nic)
        {
            Nic = nic;
        }

        public Nic Nic { get; }
    }

    public enum KsRegistryChangeType
    {
        InstanceChanged,
        NicAddedOrRemovedOrChanged,
        PrimaryNicRemoved,
        SecondaryNicAdded,
        SecondaryNicRemoved
    }

    /// <summary>
    /// Sent after this program changed the KINGSTAR instances or their adapters in the registry.
    /// </summary>
    public class OnKsRegistryChanged
    {
        public OnKsRegistryChanged(KsRegistryChangeType type)
        {
            Type = type;
        }

        public KsRegistryChangeType Type { get; }
    }
}
