/*
 * Tracks one sync manager during PDO assignment: how many bits are still free, which PDOs sit on
 * it, and which PDO indexes it must refuse. CanAssign combines these checks, and Copy starts a
 * fresh tracker with the same index and free bits.
 */
using System.Collections.Generic;
using ESIParser43;

namespace ESIBase43
{
    public class SmSizeLeft
    {
        public HashSet<uint> Excludes { get; } = new HashSet<uint>();

        /// <summary>
        /// To determine if the PDO to be Assigned will exclude the PDO that is already assigned.
        /// </summary>
        public HashSet<uint> PdoWillExcludeAlreadyAssingedPdos { get; } = new HashSet<uint>();

        /// <summary>
        /// Already assigned PDOs.
        /// </summary>
        public HashSet<uint> AssignedPdos { get; } = new HashSet<uint>();

        public SmSizeLeft(int index, uint bitLengthLeft)
        {
            Index = index;
            BitLengthLeft = bitLengthLeft;
        }

        public SmSizeLeft(DeviceTypeSm sm, int index)
        {
            Index = index;
            // A missing MaxBitLength turns -1 into uint.MaxValue in an unchecked context, so such
            // a sync manager is in effect never full.
            BitLengthLeft = (uint)((int?)sm.MaxBitLength ?? -1);
        }

        public int Index { get; private set; }
        public uint BitLengthLeft { get; set; }

        public bool CanAssign(PdoAssignInfo pdo)
        {
            // A PDO is accepted only if it fits, does not name this sync manager as excluded, is
            // not excluded by an assigned PDO, and does not itself exclude one; a null ExcludedSm
            // never equals the index.
            return pdo.BitLength <= BitLengthLeft
                   && pdo.ExcludedSm != Index
                   && !Excludes.Contains(pdo.Index)
                   && !PdoWillExcludeAlreadyAssingedPdos.Contains(pdo.Index);
        }

        public SmSizeLeft Copy()
        {
            // The sets are not copied, so the copy starts with no assigned or excluded PDOs.
            return new SmSizeLeft(Index, BitLengthLeft);
        }
    }
}
