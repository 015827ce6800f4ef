using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.ProjectLoader
{
    /// <summary>
    /// Represents an IO module
    /// </summary>
    public class IoModuleData : ModuleData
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
