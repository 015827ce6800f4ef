/*
 * Index entry telling which AUX file holds a device. It is keyed by vendor, product and revision,
 * and stored in JSON with those three ids written through HexStringJsonConverter. AuxFileName and
 * the hex text properties are derived and left out of the JSON.
 */
using System;
using Newtonsoft.Json;

namespace ESIBase43
{
	//Attributes for Json.NET

    public class DeviceLocation : IEquatable<DeviceLocation>
    {
        public DeviceLocation()
        {

        }

        public DeviceLocation(DeviceAux devAux) : this(devAux.Vendor, devAux.ProductCode, devAux.RevisionNo)
        {

        }

        public DeviceLocation(uint vendor, uint product, uint revision)
        {
            Vendor = vendor;
            Product = product;
            Revision = revision;
        }

        /// <summary>
        /// Position among AUX_000 to AUX_099. It is not part of equality, so a probe built from a
        /// DeviceAux with index 0 still finds the stored entry, and TryGetValue hands back the
        /// stored one with its real index.
        /// </summary>
        public int AuxFileIndex { get; set; }

        [JsonIgnore]
        /// <summary>
        /// This contains the AUX_XXX format name for the file. Does not include extensison.
        /// </summary>
        public string AuxFileName
        {
            get
            {
                // Pads to three digits, e.g. index 7 gives "AUX_007".
                return $"AUX_{AuxFileIndex:000}";
            }
        }

        [JsonConverter(typeof(HexStringJsonConverter))]
        public uint Vendor { get; set; }

        [JsonConverter(typeof(HexStringJsonConverter))]
        public uint Product { get; set; }

        [JsonConverter(typeof(HexStringJsonConverter))]
        public uint Revision { get; set; }

        /// <summary>
        /// The product number as hex string.
        /// </summary>
        [JsonIgnore]
        public string ProductText
        {
            // Uppercase hex with no prefix or padding, e.g. 4096 gives "1000".
            get { return Product.ToString("X"); }
        }

        /// <summary>
        /// The revision number as hex string.
        /// </summary>
        [JsonIgnore]
        public string RevisionText
        {
            get { return Revision.ToString("X"); }
        }

        public bool Equals(DeviceLocation other)
        {
            return Vendor == other.Vendor && Product == other.Product && Revision == other.Revision;
        }

        /// <summary>
        /// Uses the decimal text of the same three ids as Equals, so equal locations land in the
        /// same HashSet bucket.
        /// </summary>
        public override int GetHashCode()
        {
            return $"{Vendor}_{Product}_{Revision}".GetHashCode();
        }
    }
}
