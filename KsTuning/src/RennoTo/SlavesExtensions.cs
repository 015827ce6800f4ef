using RennoLix.KINGSTAR.TuningCore;
using System.Linq;

namespace KsTuning.RennoTo
{
    public static class SlavesExtensions
    {
        /// <summary>
        /// Parameter etherCatIndex is based on 0
        /// </summary>
        /// <param name="modules"></param>
        /// <param name="etherCatIndex"></param>
        /// <returns>1~ n for io branch index inside KsTree</returns>
        public static int GetIoTreeIndex(this IModules modules, int etherCatIndex)
        {
            // Fetching treeIndex for ioTree from KsTree
            var io = modules.IoModules.Single(a => a.Index == etherCatIndex);
            // The tree index is the position in the IoModules list plus one. For example, list position
            // 0 gives tree index 1.
            return modules.IoModules.IndexOf(io) + 1;
        }

        /// <summary>
        /// Parameter etherCatIndex is based on 0
        /// </summary>
        /// <param name="modules"></param>
        /// <param name="etherCatIndex"></param>
        /// <returns>1~ n for axis branch index inside KsTree</returns>
        public static int GetAxisTreeIndex(this IModules modules, int etherCatIndex)
        {
            // Fetching treeIndex for axisTree from KsTree
            var axis = modules.Axes.Single(a => a.Index == etherCatIndex);
            // Uses the same 1-based position rule as the IO tree, but over the Axes list.
            return modules.Axes.IndexOf(axis) + 1;
        }
    }
}
