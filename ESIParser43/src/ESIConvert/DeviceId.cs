/*
 * A value key that identifies a device by vendor id, product code, revision and serial number. It
 * matches devices between the ESI42 and ESIParser models when used as a dictionary key. Both
 * public constructors take the vendor separately because the device type carries only the other
 * three numbers.
 */
using ESI42;

namespace ESIConvert
{
    public class DeviceId : System.IEquatable<DeviceId>
    {
        public DeviceId(uint vendor, DeviceTypeType type) : this(vendor, type.ProductCode, type.RevisionNo, type.SerialNo) { }
        public DeviceId(uint vendor, ESIParser.DeviceTypeType type) : this(vendor, type.ProductCode, type.RevisionNo, type.SerialNo) { }

        private DeviceId(uint vendor, uint product, uint revision, uint serial)
        {
            Vendor = vendor;
            Product = product;
            Revision = revision;
            Serial = serial;

        }
        public uint Vendor { get; }
        public uint Product { get; }
        public uint Revision { get; }
        public uint Serial { get; }

        /// <summary>
        /// Uppercase hex with no prefix or padding: 0x1A2B gives "1A2B".
        /// </summary>
        public string ProductText => Product.ToString("X");
        public string RevisionText => Revision.ToString("X");
        public string SerialText => Serial.ToString("X");

        /// <summary>
        /// Dictionary lookups use this through IEquatable, so two ids match only when all four
        /// numbers are equal.
        /// </summary>
        public bool Equals(DeviceId other)
        {
            return Vendor == other.Vendor && Product == other.Product && Revision == other.Revision && Serial == other.Serial;
        }

        public override int GetHashCode()
        {
            // Hashes the decimal string "vendor_product_revision_serial", for example
            // "2_4096_1_0", so equal ids give equal hashes.
            return string.Format("{0}_{1}_{2}_{3}", Vendor,Product,Revision, Serial).GetHashCode();
        }
    }
}
