/*
 * Aux record for one device, keyed by vendor, product code and revision, carrying that device's
 * profiles.
 */
using System.Collections.ObjectModel;
using ESIParser43;

namespace ESIBase43
{
	public class DeviceAux : System.IEquatable<DeviceAux>
    {
        public ObservableCollection<DeviceTypeProfileType> DeviceProfiles { get; set; } = new ObservableCollection<DeviceTypeProfileType>();

        public DeviceAux()
        {
        }

        public DeviceAux(uint vendor, uint productCode, uint revisionNo)
        {
            Vendor = vendor;
            ProductCode = productCode;
            RevisionNo = revisionNo;
        }

        public uint Vendor { get; set; }

        public uint ProductCode { get; set; }

        public uint RevisionNo { get; set; }

        /// <summary>
        /// Matches an index entry by the same three numbers, ignoring which file the entry points
        /// to.
        /// </summary>
        public bool Compare(DeviceLocation location)
        {
            return Vendor == location.Vendor && ProductCode == location.Product &&
                RevisionNo == location.Revision;
        }

		/// <summary>
		/// Equality ignores DeviceProfiles, so collection Remove finds a stored record by its three
		/// ids even when the profiles differ.
		/// </summary>
		public bool Equals(DeviceAux other)
		{
            return Vendor == other.Vendor && ProductCode == other.ProductCode && RevisionNo == other.RevisionNo;
		}

        /// <summary>
        /// Hash built from the same three numbers as Equals, e.g. vendor 2, product 0x10, revision
        /// 1 hashes the string "2_16_1".
        /// </summary>
        public override int GetHashCode()
        {
            return $"{Vendor}_{ProductCode}_{RevisionNo}".GetHashCode();
        }
    }
}
