/*
 * Answers exclusion queries from the current sync manager list, considering only sync managers
 * whose type matches the PDO direction.
 */
using System.Collections.Generic;
using System.Linq;
using ESIBase;

namespace ESIImport
{
    public class SmExcluded: ISmExcluded
    {
        private readonly ISmOwner _smOwner;

        public SmExcluded(ISmOwner smOwner)
        {
            _smOwner = smOwner;
        }

        /// <summary>
        /// Yields the indexes of matching sync managers whose exclusion list for this direction and
        /// type does not contain the PDO index.
        /// </summary>
        public IEnumerable<int> GetAssignableSMs(uint pdoIndex, PdoDir dir, PdoAssignmentType type) 
            =>  _smOwner.Sms.Where(sm => sm.Type == dir.GetSmType())
                            .Where(sm => !sm.GetAssignment(dir, type).ExcludedPdos
                            .Contains(pdoIndex))
                            .Select(sm => sm.Index);

        /// <summary>
        /// Yields the indexes of PDOs on matching sync managers that list this PDO in Excludes; a
        /// PDO assigned to several sync managers appears once per sync manager.
        /// </summary>
        public IEnumerable<uint> GetExcludedBy(uint pdoIndex, PdoDir dir, PdoAssignmentType type)
            =>  _smOwner.Sms.Where(sm => sm.Type == dir.GetSmType())
                            .SelectMany(sm => sm.GetAssignment(dir, type)
                            .AssignedPdos)
                            .Where(assignedPdo => assignedPdo.Excludes.Contains(pdoIndex))
                            .Select(pdo => pdo.Index);
    }
}
