/*
 * Pairs an axis number with the log variables recorded for it; the index stays settable while the
 * variable sequence is fixed by the constructor.
 */
using System.Collections.Generic;
using RennoLix.KINGSTAR.Base;

namespace KScope
{
    internal class AxisLogInfo
    {
        public AxisLogInfo(int index, IEnumerable<KsLogVariable> variables)
        {
            AxisIndex = index;
            Variables = variables;
        }

        public int AxisIndex { get; set; }
        public IEnumerable<KsLogVariable> Variables { get; private set; }
    }
}
