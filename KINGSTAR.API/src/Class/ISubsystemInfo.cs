using RennoLix.KINGSTAR.API;
using System.ComponentModel;

namespace RennoLix.KINGSTAR.Class
{
    /// <summary>
    /// Subsystem configuration and status: most members are settable options, while CustomerId,
    /// DCSystemTime, Initialized, ProcessInitialized, SlaveCount, Started and State are read-only.
    /// Implementers report changes through INotifyPropertyChanged.
    /// </summary>
    public interface ISubsystemInfo:INotifyPropertyChanged
    {
        bool DcCheck { get; set; }

        bool DcMasterShift { get; set; }

        AccessMode Access { get; set; }

        bool Alias { get; set; }

        bool AutoConfig { get; set; }

        bool AutoRepair { get; set; }

        bool AutoRestart { get; set; }

        int CustomerId { get; }

        CycleTime Cycle { get; set; }

        ulong DCSystemTime { get; }

        bool Heartbeat { get; set; }

        double HeartbeatTimeout { get; set; }

        bool Initialized { get; }

        bool InternalPosition { get; set; }

        bool ProcessInitialized { get; }

        /// <summary>
        /// The requested counts are settable, unlike SlaveCount below, which only has a getter.
        /// </summary>
        int RequestedAxisCount { get; set; }

        int RequestedIoCount { get; set; }

        bool ServoInput { get; set; }

        bool ServoOutput { get; set; }
        
        /// <summary>
        /// Read-only here, so it can only be observed, never assigned through this interface.
        /// </summary>
        int SlaveCount { get; }
        
        bool Started { get; }
        
        KSM_State State { get; }
        
        bool SynchronizedControlMode { get; set; }
        
        bool Torque { get; set; }
        
        bool Verbosity { get; set; }
    }
}
