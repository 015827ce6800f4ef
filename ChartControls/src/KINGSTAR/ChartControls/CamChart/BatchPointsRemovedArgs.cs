/*
 * Carries a batch deletion's indexes and the positions, in the list left after deletion, whose
 * incoming segment changed; Poly5EquationUpdater recomputes the curve at those positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    public class BatchPointsRemovedArgs : EventArgs
    {
        public BatchPointsRemovedArgs(List<int> deletedIndexes, int lastIndex)
        {
            DeletedIndexes = deletedIndexes;
            AffectedIndexes = getAffectedIndexes(deletedIndexes, lastIndex);
        }

        public List<int> DeletedIndexes { get; }
        public HashSet<int> AffectedIndexes { get; }

        private static HashSet<int> getAffectedIndexes(List<int> deletedIndexes, int lastIndex)
        {
            var affectedIdx = new HashSet<int>();
            int countOfRemovedPoints = 0;
            // Sorted order lets each deleted index shift left by the count removed before it; e.g.
            // deleted {5,2,3} with lastIndex 4 gives 2, 2, 3, so {2,3}.
            foreach (var idx in deletedIndexes.OrderBy(e => e))
            {
                if (idx - countOfRemovedPoints > lastIndex)
                {
                    break;
                }

                affectedIdx.Add(idx - countOfRemovedPoints);
                countOfRemovedPoints++;
            }

            return affectedIdx;
        }
    }
}
