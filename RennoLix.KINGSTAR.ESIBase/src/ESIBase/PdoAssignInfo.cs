/*
 * Holds the view of one PDO that assignment needs: its index, the PDO indices it excludes, an
 * excluded SM, its bit length, its set of supported entries and the access-mode SM record that
 * assignment writes into. It is built either from a KSPdo or from explicit values.
 */
using System.Collections.Generic;
using System.Linq;
using ESIParser;

namespace ESIBase
{
	public class PdoAssignInfo
	{
		public uint Index { get; }

		public string IndexHex => Index.ToString("X");

		public int? MandatorySm { get; }

		public List<uint> Exclude { get; }

		public int? ExcludedSm { get; }

		public KSAccessModeSm AccessModeSm { get; }

		public int BitLength { get; }

		public HashSet<KSSupportedEntry> SupportedEntries { get; }

		public PdoAssignInfo(KSPdo pdo)
		{
			Index = pdo.Index;
			Exclude = pdo.ExcludePdos.Items.ToList();
			ExcludedSm = pdo.ExcludedSmSingleValue;
			AccessModeSm = pdo.AccessModeSm;
			BitLength = pdo.AppliedBitLen;
			// Entries form a set, so several applied entries mapped to the same supported entry,
			// such as not-supported ones, count once.
			SupportedEntries = new HashSet<KSSupportedEntry>();
			foreach (var supportedEntry in pdo.AppliedEntries)
			{
				SupportedEntries.Add(supportedEntry.Entry);
			}

			// Only a mandatory PDO whose DefaultSm is not -1 gets a mandatory SM: Mandatory with
			// DefaultSm 2 gives 2, with DefaultSm -1 gives null.
			MandatorySm = pdo.Mandatory && pdo.DefaultSm != -1 ? (int?)pdo.DefaultSm : null;
		}

		public PdoAssignInfo(uint index, int? mandatorySm, int bitLength, List<uint> exclude = null, int? excludedSm = null, params KSSupportedEntry[] entries)
		{
			Index = index;
			MandatorySm = mandatorySm;
			Exclude = exclude ?? new List<uint>();
			ExcludedSm = excludedSm;
			// Built from explicit values, the PDO starts with a new access-mode SM record of its
			// own.
			AccessModeSm = new KSAccessModeSm();
			BitLength = bitLength;
			SupportedEntries = new HashSet<KSSupportedEntry>(entries);
		}

		public override string ToString()
		{
			return string.Format("{0:X}: {1}", Index, AccessModeSm);
		}
	}
}
