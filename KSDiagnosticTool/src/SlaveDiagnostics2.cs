/*
 * Holds one slave's diagnostic snapshot in a form that XmlSerializer can read and write. Create
 * copies an API SlaveDiagnostics into it along with the slave's position. Register-like values are
 * kept as numbers for code but serialized through string twin properties: identity values as
 * "#x"-prefixed hex, status and flag values as binary digit strings, and counter arrays as
 * space-separated decimals. The static converters do both directions, so a file written by this
 * class can be read back into the same numbers.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

using System;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;

namespace DiagnosticTool
{
    public class SlaveDiagnostics2
    {
        /// <summary>
        /// Marker put in front of hex text; ToUint strips it before parsing.
        /// </summary>
        public const string HEX_PREFIX = "#x";

        #region Diag Properties

        /// <summary>
        /// Zero-based position of the slave in the source list, set by Create.
        /// </summary>
        public int SlaveIndex { get; set; }
        public ushort FixedAddress { get; set; }

        public string Type { get; set; }

        public string Name { get; set; }

        public uint DeviceType { get; set; }

        /// <summary>
        /// Each [XmlIgnore] numeric property pairs with a string property serialized under the same
        /// element name, so the XML shows the readable text form while code keeps working with the
        /// number.
        /// </summary>
        [XmlIgnore]
        public uint VendorId { get; set; }
        [XmlElement("VendorId")]
        public string VendorIdAsString { get => ToHexText(VendorId); set => VendorId = ToUint(value); }

        [XmlIgnore]
        public uint ProductCode { get; set; }
        [XmlElement("ProductCode")]
        public string ProductCodeAsString { get => ToHexText(ProductCode); set => ProductCode = ToUint(value); }

        [XmlIgnore]
        public uint RevisionNo { get; set; }
        [XmlElement("RevisionNo")]
        public string RevisionNoAsString { get => ToHexText(RevisionNo); set => RevisionNo = ToUint(value); }

        public uint SerialNo { get; set; }

        public ushort MailboxIn { get; set; }

        public ushort MailboxOut { get; set; }

        [XmlIgnore]
        public byte LinkStatus { get; set; }
        [XmlElement("LinkStatus")]
        public string LinkStatusAsString { get => ToBinaryText(LinkStatus); set => LinkStatus = ToByte(value); }

        [XmlIgnore]
        public byte LinkPreset { get; set; }
        [XmlElement("LinkPreset")]
        public string LinkPresetAsString { get => ToBinaryText(LinkPreset); set => LinkPreset = ToByte(value); }

        [XmlIgnore]
        public byte Flags { get; set; }
        [XmlElement("Flags")]
        public string FlagsAsString { get => ToBinaryText(Flags); set => Flags = ToByte(value); }

        public ushort StationAddress { get; set; }

        [XmlIgnore]
        public ushort DlStatus { get; set; }
        [XmlElement("DlStatus")]
        public string DlStatusAsString { get => ToBinaryText(DlStatus); set => DlStatus = ToUInt16(value); }

        [XmlIgnore]
        public ushort AlStatus { get; set; }
        [XmlElement("AlStatus")]
        public string AlStatusAsString { get => ToBinaryText(AlStatus); set => AlStatus = ToUInt16(value); }

        public ushort AlControl { get; set; }

        public ushort AlStatusCode { get; set; }

        [XmlIgnore]
        public byte LinkConnStatus { get; set; }
        [XmlElement("LinkConnStatus")]
        public string LinkConnStatusAsString { get => ToBinaryText(LinkConnStatus); set => LinkConnStatus = ToByte(value); }

        [XmlIgnore]
        public byte LinkConnControl { get; set; }
        /// <summary>
        /// The property name differs from the others, but the element name still matches
        /// LinkConnControl.
        /// </summary>
        [XmlElement("LinkConnControl")]
        public string LinkConnControlsAsString { get => ToBinaryText(LinkConnControl); set => LinkConnControl = ToByte(value); }

        public ushort[] PortAddress { get; set; }

        [XmlIgnore]
        public byte[] FrameCrc { get; set; }
        [XmlElement("FrameCrc")]
        public string FrameCrcAsString { get => ToArrayText(FrameCrc); set => FrameCrc = ToByteArray(value); }

        [XmlIgnore]
        public byte[] PhyCrc { get; set; }
        [XmlElement("PhyCrc")]
        public string PhyCrcAsString { get => ToArrayText(PhyCrc); set => PhyCrc = ToByteArray(value); }

        [XmlIgnore]
        public byte[] LostLink { get; set; }
        [XmlElement("LostLink")]
        public string LostLinkAsString { get => ToArrayText(LostLink); set => LostLink = ToByteArray(value); }

        public uint CyclicWc { get; set; }

        public uint NotPresent { get; set; }

        public uint AbnormalState { get; set; }
        #endregion

        /// <summary>
        /// Copies every field one to one; only SlaveIndex comes from the caller instead of from
        /// slaveDiag.
        /// </summary>
        public static SlaveDiagnostics2 Create(SlaveDiagnostics slaveDiag, int index)
        {
            return new SlaveDiagnostics2
            {
                SlaveIndex = index,
                FixedAddress = slaveDiag.FixedAddress,
                Type = slaveDiag.Type,
                Name = slaveDiag.Name,
                DeviceType = slaveDiag.DeviceType,
                VendorId = slaveDiag.VendorId,
                ProductCode = slaveDiag.ProductCode,
                RevisionNo = slaveDiag.RevisionNo,
                SerialNo = slaveDiag.SerialNo,
                MailboxIn = slaveDiag.MailboxIn,
                MailboxOut = slaveDiag.MailboxOut,
                LinkStatus = slaveDiag.LinkStatus,
                LinkPreset = slaveDiag.LinkPreset,
                Flags = slaveDiag.Flags,
                StationAddress = slaveDiag.StationAddress,
                DlStatus = slaveDiag.DlStatus,
                AlStatus = slaveDiag.AlStatus,
                AlControl = slaveDiag.AlControl,
                AlStatusCode = slaveDiag.AlStatusCode,
                LinkConnStatus = slaveDiag.LinkConnStatus,
                LinkConnControl = slaveDiag.LinkConnControl,
                PortAddress = slaveDiag.PortAddress,
                FrameCrc = slaveDiag.FrameCrc,
                PhyCrc = slaveDiag.PhyCrc,
                LostLink = slaveDiag.LostLink,
                CyclicWc = slaveDiag.CyclicWc,
                NotPresent = slaveDiag.NotPresent,
                AbnormalState = slaveDiag.AbnormalState
            };
        }

        private static uint ToUint(string value)
        {
            // Every "#x" is removed and the rest is parsed as hex, for example "#x1A" becomes 26;
            // text that is not valid hex, or exceeds uint, throws.
            return uint.Parse(value.Replace(HEX_PREFIX, ""), NumberStyles.HexNumber);
        }

        private static string ToHexText(uint value)
        {
            // Uppercase hex with no padding, for example 26 becomes "#x1A" and 0 becomes "#x0".
            return HEX_PREFIX + value.ToString("X");
        }

        /// <summary>
        /// Converts binary string based on MSB to a byte
        /// </summary>
        /// <param name="binaryString"></param>
        /// <returns></returns>
        public static byte ToByte(string binaryString)
        {
            // The length check rejects nine or more digits before parsing; Convert.ToByte still
            // throws on characters other than 0 and 1.
            if (binaryString.Length > 8)
            {
                throw new ArgumentException("Binary string should not exceed 8 bits.", nameof(binaryString));
            }
            return Convert.ToByte(binaryString, 2);
        }

        /// <summary>
        /// Converts binary string based on MSB to an ushort
        /// </summary>
        /// <param name="binaryString"></param>
        /// <returns></returns>
        public static ushort ToUInt16(string binaryString)
        {
            // Same rule as ToByte, with a 16-digit limit to fit a ushort.
            if (binaryString.Length > 16)
            {
                throw new ArgumentException("Binary string should not exceed 16 bits.", nameof(binaryString));
            }
            return Convert.ToUInt16(binaryString, 2);
        }

        /// <summary>
        /// Converts a number to a 8 bits binary string
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string ToBinaryText(uint value)
        {
            // PadLeft only ensures at least eight digits: 5 gives "00000101", while a ushort such
            // as 256 gives the nine digits "100000000", which ToUInt16 still accepts when reading
            // back.
            return Convert.ToString(value, 2).PadLeft(8, '0');
        }

        /// <summary>
        /// Tokenizes a string into an array of bytes delimited by white space.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static byte[] ToByteArray(string value)
        {
            // Splits on single spaces only, so an empty string or a doubled space yields an empty
            // token and byte.Parse throws a FormatException.
            return value.Split(' ').Select(byte.Parse).ToArray();
        }

        /// <summary>
        /// Joins an array of bytes into a single string delimited by white space.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string ToArrayText(byte[] value)
        {
            return string.Join(" ", value);
        }

        public override string ToString()
        {
            // Shows just the fixed address, for example in lists or the debugger.
            return FixedAddress.ToString();
        }
    }
}
