using System;

namespace RennoLix.KINGSTAR.Base.Api
{
    /// <summary>
    /// Subsystem's overall status details
    /// </summary>
    public class SubsystemStatus
    {
        /// <summary>
        /// Subsystem current EtherCAT state
        /// </summary>
        public EthercatState State;
        /// <summary>
        /// Requested EtherCAT state
        /// </summary>
        public EthercatState RequestedState;
        /// <summary>
        /// Subsystem slave count
        /// </summary>
        public int SlaveCount;
        /// <summary>
        /// Subsystem IO count
        /// </summary>
        public int IOCount;
        /// <summary>
        /// Subsystem axis count
        /// </summary>
        public int AxesCount;
        /// <summary>
        /// Slave IDs and states
        /// </summary>
        public EthercatState[] SlaveStates;
        /// <summary>
        /// IO IDs and states
        /// </summary>
        public EthercatState[] IOStates;
        /// <summary>
        /// Axes IDs and states
        /// </summary>
        public AxisState[] AxesStates;

        /// <summary>
        /// Constructor implementation
        /// </summary>
        public SubsystemStatus()
        {
        }
    }

    /// <summary>
    /// Subsystem extended status details
    /// </summary>
    public class SubsystemStatusEx
    {
        /// <summary>
        /// Subsystem current EtherCAT state
        /// </summary>
        public EthercatState State;
        /// <summary>
        /// Requested EtherCAT state
        /// </summary>
        public EthercatState RequestedState;
        /// <summary>
        /// Subsystem slave count
        /// </summary>
        public int SlaveCount;
        /// <summary>
        /// Subsystem IO count
        /// </summary>
        public int IOCount;
        /// <summary>
        /// Subsystem axis count
        /// </summary>
        public int AxesCount;
        /// <summary>
        /// Subsystem group count
        /// </summary>
        public int GroupCount;
        /// <summary>
        /// Subsystem cam count
        /// </summary>
        public int CamCount;
        /// <summary>
        /// General subsystem configuration stamp
        /// </summary>
        public UInt64 SubsystemConfigurationStamp;
        /// <summary>
        /// Slave IDs and states
        /// </summary>
        public EthercatState[] SlaveStates;
        /// <summary>
        /// IO IDs and states
        /// </summary>
        public EthercatState[] IOStates;
        /// <summary>
        /// Axes IDs and states
        /// </summary>
        public AxisState[] AxesStates;
        /// <summary>
        /// State of axes groups
        /// </summary>
        public GroupState[] GroupStates;
        /// <summary>
        /// State of cam tables
        /// </summary>
        public bool[] CamStates;
        /// <summary>
        /// Slave configuration stamps
        /// </summary>
        public UInt64[] SlaveConfigurationStamps;
        /// <summary>
        /// IO configuration stamps
        /// </summary>
        public UInt64[] IOConfigurationStamps;
        /// <summary>
        /// Axes configuration stamps
        /// </summary>
        public UInt64[] AxesConfigurationStamps;
        /// <summary>
        /// Axes group configuration stamps
        /// </summary>
        public UInt64[] GroupConfigurationStamps;
        /// <summary>
        /// Cam table configuration stamps
        /// </summary>
        public UInt64[] CamConfigurationStamps;

        /// <summary>
        /// Constructor implementation
        /// </summary>
        public SubsystemStatusEx()
        {
        }
    }
}
