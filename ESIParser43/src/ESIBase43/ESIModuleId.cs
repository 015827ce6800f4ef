using System;

namespace ESIBase43
{
    /// <summary>
    /// Holds combination of vendor and ident numbers, which is sufficient to differentiate between two moudles.
    /// For the purpose of this tool this is probabably a sufficient way to differentiate between two modules, as some modules change the module name between ESI versions (or deleted/added older/newer ESIs)
    /// This might need to be extended though if vendors create multiple module types with the same combination of these properties.
    /// </summary>
    public class ESIModuleId : IEquatable<ESIModuleId>
    {
        public ESIModuleId(uint vendor, uint moduleIdent)
        {
            Vendor = vendor;
            Ident = moduleIdent;
        }

        public uint Vendor { get; }

        public uint Ident { get; }

        /// <summary>
        /// Throws on a null argument; only this typed overload compares by value.
        /// </summary>
        public bool Equals(ESIModuleId other)
        {
            return Vendor == other.Vendor && Ident == other.Ident;
        }

        public override int GetHashCode()
        {
            // The hash uses the same fields as Equals.
            return $"{Vendor}_{Ident}".GetHashCode();
        }
    }
}
