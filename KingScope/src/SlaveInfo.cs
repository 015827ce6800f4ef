using KsLanguage;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.Scope
{
    /// <summary>
    /// An axis or IO device of the bus as a channel source: its index (or alias) and the identity
    /// read from the device when the link started.
    /// </summary>
    public struct SlaveInfo
    {
        public SlaveInfo(int index, bool isAxis, SlaveStatus status)
        {
            Index = index;
            IsAxis = isAxis;
            Name = status?.Name;
            VendorId = status?.VendorId ?? 0;
            ProductCode = status?.ProductCode ?? 0;
        }

        public int Index { get; }
        public bool IsAxis { get; }
        public string Name { get; }
        public uint VendorId { get; }
        public uint ProductCode { get; }

        /// <summary>
        /// Axis 2 named Drive gives "Axis 2 Drive".
        /// </summary>
        public string DisplayText => $"{(IsAxis ? LAN.AXIS : LAN.IO)} {Index} {Name}";

        /// <summary>
        /// The same kind, index and device identity; no device at all never matches.
        /// </summary>
        public bool IsTheSameSlaveWith(SlaveInfo? other)
        {
            return other.HasValue
                && other.Value.IsAxis == IsAxis
                && other.Value.Index == Index
                && other.Value.Name == Name
                && other.Value.VendorId == VendorId
                && other.Value.ProductCode == ProductCode;
        }
    }
}
