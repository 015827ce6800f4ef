/*
 * Gives a pair of vendor and product ids value semantics as a sortable, hashable key, and supplies
 * the table-driven CRC32 HashAlgorithm behind its hash code. CompareTo orders by vendor first,
 * then product, and Equals delegates to it. GetHashCode packs both ids into eight bytes, hashes
 * them with one shared CRC32 instance and reads the four big-endian result bytes back as an int.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ESIImport {
	public class DeviceLookUp : IComparable, IComparable<DeviceLookUp> {
		/// <summary>
		/// Shared by every instance and created on the first GetHashCode call.
		/// </summary>
		private static CRC32 _hash;
		private CRC32 Hash {
			get {
				if (_hash == null) {
					_hash = new CRC32(0x04C11DB7);
				}
				return _hash;
			}
		}
		public UInt32 VendorId { get; set; }
		public UInt32 ProductId { get; set; }
		public DeviceLookUp(UInt32 vendorId, UInt32 productId) {
			VendorId = vendorId;
			ProductId = productId;
		}

		#region IComparable Members

		/// <summary>
		/// Any object that is not a DeviceLookUp, null included, compares as -1, so Equals returns
		/// false for it.
		/// </summary>
		public int CompareTo(object obj) {
			if (obj is DeviceLookUp castObj) {
				return CompareTo(castObj);
			}
			return -1;
		}

		#endregion

		#region IComparable<DeviceLookupKey> Members
		public int CompareTo(DeviceLookUp other) {
			if (other == null) {
				return -1;
			}
			// Unsigned subtraction wraps and the cast reinterprets the bits: vendor 3 against 5
			// gives 0xFFFFFFFE, returned as -2; equal vendors fall through to the product ids.
			uint x = VendorId - other.VendorId;
			if (x == 0) {
				x = ProductId - other.ProductId;
			}
			return (int)x;
		}

		#endregion
		public override bool Equals(object obj) {
			return CompareTo(obj) == 0;
		}

		public override int GetHashCode() {
			// Vendor id fills the high 32 bits and product id the low 32 bits; BitConverter emits
			// the eight bytes in the machine's byte order.
			var bytes = BitConverter.GetBytes(((Int64)VendorId) << 32 | ProductId);
			return (int)CRC32.ToUInt32(Hash.ComputeHash(bytes));
		}
	}

	public class CRC32 : System.Security.Cryptography.HashAlgorithm {
		private const UInt32 Seed = 0;

		private readonly UInt32[] _table;
		private readonly UInt32 _polynomial;
		private UInt32 _hash;

		public CRC32(UInt32 polynomial = 0x04C11DB7) {
			_polynomial = polynomial;
			this.HashSizeValue = 32;
			_table = InitializeTable(polynomial);
			_hash = Seed;
		}

		#region HashAlgorithm Members

		public override void Initialize() { _hash = Seed; }
		protected override void HashCore(byte[] data, int start, int size) {
			State = 1;
			_hash = CalculateHash(_hash, _table, data, start, size);
		}

		protected static UInt32 CalculateHash(UInt32 seed, UInt32[] _table, IList<byte> buffer, int start, int size) {
			UInt32 crc = seed;
			for (int i = start; i < start + size; i++) {
				unchecked {
					// Operator precedence makes the index buffer[i] ^ (crc & 0xff), the input byte
					// mixed with the low byte of the running CRC.
					crc = (crc >> 8) ^ _table[(buffer[i]) ^ crc & 0xff];
				}
			}
			return crc;
		}

		protected override byte[] HashFinal() {
			// Written most significant byte first, and the running value is reset so the same
			// instance can hash again.
			HashValue = UInt32ToBigEndianBytes(_hash);
			State = 0;
			_hash = Seed;
			return HashValue;
		}

		private static byte[] UInt32ToBigEndianBytes(UInt32 value) {
			var result = BitConverter.GetBytes(value);
			if (BitConverter.IsLittleEndian) {
				Array.Reverse(result);
			}
			return result;
		}

		#endregion
		#region Helper Methods

		public static string ToHex(byte[] data) {
			var builder = new StringBuilder();
			foreach (byte b in data) {
				builder.Append(b.ToString("x2", System.Globalization.CultureInfo.InvariantCulture));
			}
			return builder.ToString();
		}

		/// <summary>
		/// For the four bytes HashFinal produces, such as 12 34 56 78, the hex text "12345678"
		/// parses back to 0x12345678.
		/// </summary>
		public static UInt32 ToUInt32(byte[] data) {
			return UInt32.Parse(ToHex(data), System.Globalization.NumberStyles.HexNumber);
		}

		private static UInt32[] InitializeTable(UInt32 polynomial) {
			var createTable = new UInt32[256];
			for (int i = 0; i < createTable.Length; i++) {
				var entry = (UInt32)i;
				for (int j = 0; j < 8; j++) {
					entry = ((entry & 1) == 1) ? (entry >> 1) ^ polynomial : entry >> 1;
				}
				createTable[i] = entry;
			}
			return createTable;
		}
		#endregion
	}
}
