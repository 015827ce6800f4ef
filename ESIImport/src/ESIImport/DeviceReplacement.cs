/*
 * Pairs a device type already known with a newly imported device type from an ESI file, as one
 * selectable replacement row. The name, product code and revision shown come from the imported
 * type. The vendor id comes from the file's vendor entry. Each number is also offered as hex UI
 * text. The Replace choice and owning ImportItem are inherited from Replacement.
 */
using ESIParser;
using RennoLix.KINGSTAR.AppCore;
using DeviceType = ESIParser.DeviceType;

namespace ESIImport
{
    public class DeviceReplacement : Replacement
    {
        public DeviceReplacement(
            EtherCATInfo ecatInfo,
            DeviceType existing,
            DeviceType newlyImported,
            ImportItem item)
        {
            EcatInfo = ecatInfo;
            Existing = existing;
            NewlyImported = newlyImported;
            // Uses the base class's protected setter, which raises a change only if the item
            // differs.
            Item = item;
        }

        public EtherCATInfo EcatInfo { get; }

        public DeviceType Existing { get; }

        public DeviceType NewlyImported { get; }

        public string Name
        {
            get { return NewlyImported.Name; }
        }

        /// <summary>
        /// Taken from the whole file's vendor rather than the device type, so all devices of one
        /// EtherCATInfo show the same vendor.
        /// </summary>
        public uint VendorId
        {
            get { return EcatInfo.Vendor.Id; }
        }

        public uint ProductCode
        {
            get { return NewlyImported.Type.ProductCode; }
        }

        public uint RevisionNo
        {
            get { return NewlyImported.Type.RevisionNo; }
        }

        /// <summary>
        /// Hex text forms are computed on each read from the numeric properties above.
        /// </summary>
        public string VendorIdUiText
        {
            get { return VendorId.ToUiHexText(); }
        }

        public string ProductCodeUiText
        {
            get { return ProductCode.ToUiHexText(); }
        }

        public string RevisionNoUiText
        {
            get { return RevisionNo.ToUiHexText(); }
        }
    }
}
