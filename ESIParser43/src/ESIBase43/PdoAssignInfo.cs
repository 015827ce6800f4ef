/*
 * Holds the data that the access mode assignment needs for one PDO: its index, the PDOs it
 * excludes, a sync manager it must not use, its bit length, its supported entries, and an optional
 * mandatory sync manager. One constructor reads these from a KSPdo and the other takes them
 * directly.
 */
using System.Collections.Generic;
using System.Linq;
using ESIParser43;

namespace ESIBase43
{
    public class PdoAssignInfo
    {
        /// <summary>
        /// Represents a PDO with processed data.
        /// </summary>
        public PdoAssignInfo(KSPdo pdo)
        {
            // AccessModeSm is taken from the KSPdo, and the assignment records its per-mode sync
            // manager through it; BitLength comes from the applied bit length, not from the ESI
            // default.
            Index = pdo.Index;
            Exclude = Utils.Get<PdoTypeExclude>(pdo.EsiPdo.Exclude).Select(b => b.Exclude).ToList();
            ExcludedSm = pdo.EsiPdo.ExcludedSm;
            AccessModeSm = pdo.AccessModeSm;
            BitLength = pdo.AppliedBitLen;

            SupportedEntries = new HashSet<KSSupportedEntry>();
            foreach (var appliedEntry in pdo.AppliedEntries)
            {
                SupportedEntries.Add(appliedEntry.Entry);
            }

            // MandatorySm is set only when the ESI marks the PDO mandatory and it has a default
            // sync manager, that is, a DefaultSm other than -1.
            MandatorySm = pdo.EsiPdo.Mandatory && pdo.DefaultSm != -1
                        ? pdo.DefaultSm
                        : (int?)null;
        }

        public PdoAssignInfo(uint index, int? mandatorySm, int bitLength, List<uint> exclude = null, int? excludedSm = null, params KSSupportedEntry[] entries)
        {
            Index = index;
            MandatorySm = mandatorySm;
            // A null exclude list becomes an empty list, and duplicate entries passed in collapse
            // into one in the set.
            Exclude = exclude ?? new List<uint>();
            ExcludedSm = excludedSm;
            AccessModeSm = new KSAccessModeSm();
            BitLength = bitLength;
            SupportedEntries = new HashSet<KSSupportedEntry>(entries);
        }

        public uint Index { get; }
        public string IndexHex => Index.ToString("X");
        public int? MandatorySm { get; }
        public List<uint> Exclude { get; }
        public int? ExcludedSm { get; }
        public KSAccessModeSm AccessModeSm { get; }
        public int BitLength { get; }
        public HashSet<KSSupportedEntry> SupportedEntries { get; }
    }
}
