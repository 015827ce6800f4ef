using RennoLix.KINGSTAR.Base;
using System;
using System.Linq;
using System.Text;
using System.Xml;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// SDO entry detailes parsed from SdoEntryDescription.Data
    /// </summary>
    public class SdoEntryDetails
    {
        /// <summary>
        /// Gets or sets the unit type of the CANopen entry. Can be null.
        /// </summary>
        public Nullable<uint> UnitType { get; set; }

        /// <summary>
        /// Gets or sets the default value of the CANopen entry. Can be null.
        /// </summary>
        public byte[] DefaultValue { get; set; }

        /// <summary>
        /// Gets or sets the minimum value of the CANopen entry. Can be null.
        /// </summary>
        public byte[] MinValue { get; set; }

        /// <summary>
        /// Gets or sets the maximum value of the CANopen entry. Can be null.
        /// </summary>
        public byte[] MaxValue { get; set; }

        /// <summary>
        /// Gets or sets the entry description of the CANopen entry. Can be empty.
        /// </summary>
        public string Description { get; set; } = string.Empty;

        /// <summary>
        /// description parsing failed
        /// </summary>
        public bool IsNameParsingFailed { get; set; } = false;
    }

    /// <summary>
    /// Decodes the optional fields of an SDO entry description's Data in fixed order: unit type,
    /// default, minimum, maximum, then description text.
    /// </summary>
    public class SdoInfoDataParser
    {


        /// <summary>
        /// Takes an SDO CoE Description and outputs an SDO CoE Entry Description
        /// </summary>
        /// <param name="entryDesc">Item to convert to CanOpen Entry description.</param>
        /// <returns></returns>
        public static SdoEntryDetails ParseData(SdoEntryDescription entryDesc)
        {
            var sdoEntryDetails =  new SdoEntryDetails();

            // With no data every field stays null and Description stays empty.
            if (entryDesc.Data == null || entryDesc.Data.Length == 0)
            {
                return sdoEntryDetails;
            }

            int offset = 0;

            // Rounds the bit length up to whole bytes, e.g. 12 bits gives 2 and 1 bit gives 1.
            int byteCount = (entryDesc.BitLength + 7) / 8;

            // Unit type
            if ((entryDesc.ValueInfo & 0x08) != 0)
            {
                // A field is read only when its bytes are all present; a short field is skipped
                // and offset does not move, so later fields are read from that position.
                if (offset + 4 <= entryDesc.Data.Length)
                {
                    // BitConverter uses the machine's byte order, which is little-endian on the
                    // platform this targets.
                    sdoEntryDetails.UnitType = BitConverter.ToUInt32(entryDesc.Data, offset);
                    offset += 4;
                }
            }

            // Default value
            if ((entryDesc.ValueInfo & 0x10) != 0)
            {
                // Default, minimum and maximum each take byteCount bytes, so their offsets depend
                // on which earlier flags are set.
                if (offset + byteCount <= entryDesc.Data.Length)
                {
                    sdoEntryDetails.DefaultValue = new byte[byteCount];
                    Array.Copy(entryDesc.Data, offset, sdoEntryDetails.DefaultValue, 0, byteCount);
                    offset += byteCount;
                }
            }

            // Min value
            if ((entryDesc.ValueInfo & 0x20) != 0)
            {
                if (offset + byteCount <= entryDesc.Data.Length)
                {
                    sdoEntryDetails.MinValue = new byte[byteCount];
                    Array.Copy(entryDesc.Data, offset, sdoEntryDetails.MinValue, 0, byteCount);
                    offset += byteCount;
                }
            }

            // Max value
            if ((entryDesc.ValueInfo & 0x40) != 0)
            {
                if (offset + byteCount <= entryDesc.Data.Length)
                {
                    sdoEntryDetails.MaxValue = new byte[byteCount];
                    Array.Copy(entryDesc.Data, offset, sdoEntryDetails.MaxValue, 0, byteCount);
                    offset += byteCount;
                }
            }

            // Parse the rest (if any) as description of the entry
            if (offset < entryDesc.Data.Length)
            {
                int descLength = entryDesc.Data.Length - offset;
                // Everything left after the value fields is taken as UTF-8 text.
                string rawDescription = Encoding.UTF8.GetString(entryDesc.Data, offset, descLength);

                // Trim at null terminator if present
                int nullIndex = rawDescription.IndexOf('\0');
                if (nullIndex >= 0)
                {
                    // Text after the first null is dropped, so padding bytes do not reach the
                    // name.
                    sdoEntryDetails.Description = rawDescription.Substring(0, nullIndex);
                }
                else
                {
                    sdoEntryDetails.Description = rawDescription;
                }

                // allow only valid xml characters
                if (sdoEntryDetails.Description.Any(c => !System.Xml.XmlConvert.IsXmlChar(c)))
                {
                    sdoEntryDetails.Description = string.Empty;
                    sdoEntryDetails.IsNameParsingFailed = true;
                }
            }

            return sdoEntryDetails;
        }

    }
}
