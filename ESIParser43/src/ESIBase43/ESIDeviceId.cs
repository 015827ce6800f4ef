using System;

namespace ESIBase43
{
    /// <summary>
    /// Holds combination of vendor, product and revision numbers, which is sufficient to differentiate between two devices.
    /// For the purpose of this tool this is probabably a sufficient way to differentiate between two devices, as some devices change the device name between ESI versions (or deleted/added older/newer ESIs)
    /// This might need to be extended though if vendors create multiple device types with the same combination of these properties.
    /// </summary>
    public class ESIDeviceId : IEquatable<ESIDeviceId>
    {
        public ESIDeviceId(uint vendor, uint product, uint revision)
        {
            Vendor = vendor;
            Product = product;
            Revision = revision;
        }

        public uint Vendor { get; }

        public uint Product { get; }

        public uint Revision { get; }

        /// <summary>
        /// Throws on a null argument; Equals(object) is not overridden, so only the typed overload
        /// uses this comparison.
        /// </summary>
        public bool Equals(ESIDeviceId other)
        {
            return Vendor == other.Vendor && Product == other.Product && Revision == other.Revision;
        }

        public override int GetHashCode()
        {
            // The hash is built from the same three fields as Equals, so equal ids hash alike.
            return $"{Vendor}_{Product}_{Revision}".GetHashCode();
        }
    }
}
