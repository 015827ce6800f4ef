/*
 * Keys modules of both schemas by vendor id and module ident, so that each old module's custom
 * data can be found on its new counterpart in a dictionary.
 */
namespace ESIConvert
{
    /// <summary>
    /// Dictionary key for modules; Equals and the hash use only Vendor and Ident.
    /// </summary>
    public class ModuleId : System.IEquatable<ModuleId>
    {
        public ModuleId(uint vendor, ESIParser.ModuleTypeType type)
        {
            Vendor = vendor;
            Ident = type.ModuleIdent;
        }

        public ModuleId(uint vendor, ESI42.ModuleTypeType type)
        {
            Vendor = vendor;
            Ident = type.ModuleIdent;
        }

        public uint Vendor { get; }
        public uint Ident { get; }



        public bool Equals(ModuleId other)
        {
            return Vendor == other.Vendor && Ident == other.Ident;
        }

        public override int GetHashCode()
        {
            // Hashes the same two fields that Equals compares: vendor 2 with ident 16 hashes the
            // string "2_16".
            return string.Format("{0}_{1}", Vendor, Ident).GetHashCode();
        }
    }
}
