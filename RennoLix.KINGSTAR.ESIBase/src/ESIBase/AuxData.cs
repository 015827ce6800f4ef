/*
 * Holds the auxiliary-data models. AuxIndex keeps a set of DeviceLocation entries, and each entry
 * names an AUX_nnn file by its index. AuxData keeps DeviceAux records, each carrying device
 * profiles. Both device types identify a device by the vendor, product and revision triple and
 * compare and hash only on those three values, so hash sets of them drop duplicates. A
 * DeviceLocation can be built from a DeviceAux, and DeviceAux.Compare checks a record against a
 * location.
 */
using RennoLix.KINGSTAR.AppCore;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ESIParser;

namespace ESIBase
{
    public class DeviceLocation : IEquatable<DeviceLocation>
    {
        public DeviceLocation()
        {
        }

        /// <summary>
        /// Copies only the identity triple, so AuxFileIndex stays at its default of 0 until set.
        /// </summary>
        public DeviceLocation(DeviceAux devAux) : this(devAux.Vendor, devAux.ProductCode, devAux.RevisionNo)
        {
        }
        public DeviceLocation(uint vendor, uint product, uint revision)
        {
            Vendor = vendor;
            Product = product;
            Revision = revision;
        }

        public int AuxFileIndex { get; set; }
        [JsonIgnore]
        public string AuxFileName { get { return string.Format("AUX_{0:000}", AuxFileIndex); } }

        [JsonConverter(typeof(HexStringJsonConverter))]
        public uint Vendor { get; set; }

        [JsonConverter(typeof(HexStringJsonConverter))]
        public uint Product { get; set; }

        [JsonConverter(typeof(HexStringJsonConverter))]
        public uint Revision { get; set; }

        [JsonIgnore]
        public string ProductText { get { return Product.ToString("X"); } }
        [JsonIgnore]
        public string RevisionText { get { return Revision.ToString("X"); } }

        /// <summary>
        /// AuxFileIndex is ignored, so two locations for the same device with different file
        /// indexes are equal.
        /// </summary>
        public bool Equals(DeviceLocation other)
        {
            return Vendor == other.Vendor && Product == other.Product && Revision == other.Revision;
        }

        public override int GetHashCode()
        {
            // Built from the same three fields as Equals, in decimal, to stay consistent with it:
            // vendor 2, product 0x1234 and revision 1 hash the string "2_4660_1".
            return string.Format("{0}_{1}_{2}", Vendor, Product, Revision).GetHashCode();
        }
    }

    public class AuxIndex
    {
        public decimal Version { get; set; } = 1M;
        /// <summary>
        /// HashSet uses the IEquatable Equals and GetHashCode above, so adding a second location
        /// with the same triple is ignored.
        /// </summary>
        public HashSet<DeviceLocation> Devices { get; set; } = new HashSet<DeviceLocation>();
    }

    public class AuxData
    {
        public uint Version { get; set; } = 1;
        public ObservableCollection<DeviceAux> DeviceAuxes { get; set; } = new ObservableCollection<DeviceAux>();
    }

    public class DeviceAux : IEquatable<DeviceAux>
    {
        public DeviceAux()
        {
        }

        public DeviceAux(uint vendor, uint productCode, uint revisionNo)
        {
            Vendor = vendor;
            ProductCode = productCode;
            RevisionNo = revisionNo;
        }

        public uint Vendor
        {
            get;
            set;
        }

        public uint ProductCode
        {
            get;
            set;
        }

        public uint RevisionNo
        {
            get;
            set;
        }

        public ObservableCollection<DeviceTypeProfileType> DeviceProfiles { get; set; } = new ObservableCollection<DeviceTypeProfileType>();

        /// <summary>
        /// Maps ProductCode to Product and RevisionNo to Revision. The location's AuxFileIndex
        /// plays no part.
        /// </summary>
        public bool Compare(DeviceLocation location)
        {
            return Vendor == location.Vendor && ProductCode == location.Product && RevisionNo == location.Revision;
        }

        public bool Equals(DeviceAux other)
        {
            return Vendor == other.Vendor && ProductCode == other.ProductCode && RevisionNo == other.RevisionNo;
        }

        public override int GetHashCode()
        {
            return string.Format("{0}_{1}_{2}", Vendor, ProductCode, RevisionNo).GetHashCode();
        }
    }
}
