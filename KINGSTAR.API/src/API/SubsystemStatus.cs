using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.API
{
    /// <summary>
    /// The counts and the state arrays are separate fields; nothing here makes them match.
    /// </summary>
    public class SubsystemStatus
    {
        /// <summary>
        /// EtherCAT subsystem current state.
        /// </summary>
        public EthercatState State;
        public EthercatState RequestedState;
        public int SlaveCount;  ///< EtherCAT Slave Count
        public int IOCount;     ///< EtherCAT IO Count
        public int AxesCount;   ///< EtherCAT Axes Count
        public EthercatState[] SlaveStates; ///< EtherCAT Slaves state
        public EthercatState[] IOStates; ///< EtherCAT IO Slaves state
        public AxisState[] AxesStates; ///< EtherCAT Axes state
    }
}
