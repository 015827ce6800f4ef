/*
 * Tracks one sync manager's remaining bit capacity and the PDO indices assigned to it or barred
 * from it while PDOs are being assigned. CanAssign checks a PDO against these.
 */
using System.Collections.Generic;

namespace ESIBase
{
	public class SmSizeLeft
	{
		public HashSet<uint> Excludes { get; } = new HashSet<uint>();

		public HashSet<uint> PdoWillExcludeAlreadyAssingedPdos { get; } = new HashSet<uint>();

		public HashSet<uint> AssignedPdos { get; } = new HashSet<uint>();

		public SmSizeLeft(int index, uint bitLengthLeft)
		{
			Index = index;
			BitLengthLeft = bitLengthLeft;
		}

		public SmSizeLeft(ESIParser.DeviceTypeSm sm, int index)
		{
			Index = index;
			var maxBitLength = sm.MaxBitLength;
			// No maximum bit length means unlimited capacity, uint.MaxValue.
			BitLengthLeft = maxBitLength.HasValue ? (uint)maxBitLength.GetValueOrDefault() : uint.MaxValue;
		}

		public int Index { get; private set; }

		public uint BitLengthLeft { get; set; }

		/// <summary>
		/// Sm 에 해당 Pdo 를 포함할 수 있는지 확인합니다.
		/// </summary>
		/// <param name="pdo"></param>
		public bool CanAssign(PdoAssignInfo pdo)
		{
			// A PDO fits only if its bits fit what is left, this SM is not its excluded SM, and
			// its index is in neither exclusion set.
			return pdo.BitLength <= BitLengthLeft &&
				   !(pdo.ExcludedSm == Index) &&
				   !Excludes.Contains(pdo.Index) &&
				   !PdoWillExcludeAlreadyAssingedPdos.Contains(pdo.Index);
		}

		public SmSizeLeft Copy()
		{
			// Only index and remaining bits carry over; all three sets start empty.
			return new SmSizeLeft(Index, BitLengthLeft);
		}

		public override string ToString()
		{
			return string.Format("{0}: left {1}", Index, BitLengthLeft);
		}
	}
}
