/*
 * Pairs an existing module type with a newly imported module type from an ESI file as one
 * replacement row. It shows the imported name, the file's vendor id, and the module ident, with
 * hex text for the numbers. The Replace choice and ImportItem come from Replacement.
 */
using ESIParser;
using RennoLix.KINGSTAR.AppCore;

namespace ESIImport
{
    public class ModuleReplacement : Replacement
    {
        public ModuleReplacement(
            EtherCATInfo ecatInfo,
            ModuleType existing,
            ModuleType newlyImported,
            ImportItem item)
        {
            EcatInfo = ecatInfo;
            Existing = existing;
            NewlyImported = newlyImported;
            // Assigned through the base class's protected setter.
            Item = item;
        }

        public EtherCATInfo EcatInfo { get; }

        public ModuleType Existing { get; }

        public ModuleType NewlyImported { get; }

        public string Name
        {
            get { return NewlyImported.Name; }
        }

        public uint VendorId
        {
            get { return EcatInfo.Vendor.Id; }
        }

        public uint ModuleId
        {
            // Read from the existing module, while Name comes from the imported one.
            get { return Existing.Type.ModuleIdent; }
        }

        public string VendorIdUiText
        {
            get { return VendorId.ToUiHexText(); }
        }

        /// <summary>
        /// Hex text is derived on each read from ModuleId.
        /// </summary>
        public string ModuleIdUiText
        {
            get { return ModuleId.ToUiHexText(); }
        }
    }
}
