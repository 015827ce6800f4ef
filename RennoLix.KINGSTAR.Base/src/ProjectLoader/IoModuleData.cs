using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.TuningCore;

namespace RennoLix.KINGSTAR.ProjectLoader
{
    /// <summary>
    /// Represents an IO module
    /// </summary>
    public class IoModuleData : ModuleData, IIoModuleComparisonInfo
    {
        /// <summary>
        /// Length of the input on EtherCAT driver shared memory interface
        /// </summary>
        public uint InputLength { get; set; }

        /// <summary>
        /// Length of the output on EtherCAT driver shared memory interface
        /// </summary>
        public uint OutputLength { get; set; }
    }
}
