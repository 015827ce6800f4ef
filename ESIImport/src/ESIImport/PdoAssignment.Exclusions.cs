using System.Linq;
using RennoLix.KINGSTAR.AppCore;

namespace ESIImport
{
    public partial class PdoAssignment
    {
        /// <summary>
        /// ExcludedPdos becomes every index that an assigned PDO excludes, each once.
        /// </summary>
        private void UpdateByPdos(SmartCollectionExtensions.ChangedItems<IPdoModel> changedItems)
        {
            ExcludedPdos.Reset(AssignedPdos.SelectMany(pdo => pdo.Excludes).Distinct().ToList());
        }
    }
}
