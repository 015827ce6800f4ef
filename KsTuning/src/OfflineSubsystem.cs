using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace KsTuning
{
    using RennoLix.KINGSTAR.Class;
    using RennoLix.KINGSTAR.AppCore;
    using RennoLix.KINGSTAR.API;
    using RennoLix.KINGSTAR.Base;
    using RennoLix.KINGSTAR.Base.Class;

    public partial class OfflineSubsystem : PropertyChangedBase, ISubsystemModel
    {
        #region Subsystem
        /// <summary>
        /// Gets a value indicating whether simulated devices can be created.
        /// </summary>
        public bool IsAllowedToCreateSimulatedDevices
        {
            // Every setter in this class returns early when the value is unchanged, so
            // PropertyChanged is raised only on a real change. This keeps bound views from
            // refreshing or looping on assignments that change nothing.
            get { return __isAllowedToCreateSimulatedDevices; }
            set
            {
                if (__isAllowedToCreateSimulatedDevices == value) return;
                __isAllowedToCreateSimulatedDevices = value;
                // The lambda names the property through a checked expression rather than a string
                // literal, so renaming the property also renames the notification.
                RaisePropertyChanged(() => IsAllowedToCreateSimulatedDevices);
            }
        }
        private bool __isAllowedToCreateSimulatedDevices;

        /// <summary>
        /// Gets the axis comparison infos.
        /// </summary>
        public ReadOnlyCollection<IAxis> Axes
        {
            get { return __axes; }
            // The setter is private, so only this class can replace the collection; callers get a
            // read-only view.
            private set
            {
                // ReadOnlyCollection does not override Equals, so this compares references. A new
                // wrapper over the same items still counts as a change and raises the
                // notification.
                if (Equals(__axes, value)) return;
                __axes = value;
                RaisePropertyChanged(() => Axes);
            }
        }
        /// <summary>
        /// Starts as an empty collection rather than null, so bindings and enumeration work before
        /// anything is assigned.
        /// </summary>
        private ReadOnlyCollection<IAxis> __axes = new ReadOnlyCollection<IAxis>(new List<IAxis>());

        /// <summary>
        /// Gets the I/O comparison infos.
        /// </summary>
        public ReadOnlyCollection<IIoModule> IoModules
        {
            get { return __ioModules; }
            private set
            {
                if (Equals(__ioModules, value)) return;
                __ioModules = value;
                RaisePropertyChanged(() => IoModules);
            }
        }
        /// <summary>
        /// Starts empty rather than null, for the same reason as the axis collection.
        /// </summary>
        private ReadOnlyCollection<IIoModule> __ioModules = new ReadOnlyCollection<IIoModule>(new List<IIoModule>());

        /// <summary>
        /// Enables DC-Sync Lost Cycle Detection function.
        /// </summary>
        public bool DcCheck
        {
            get { return __checkDC; }
            set
            {
                if (__checkDC == value) return;
                __checkDC = value;
                RaisePropertyChanged(() => DcCheck);
            }
        }
        /// <summary>
        /// An explicit false matches the bool default; DC-sync lost-cycle detection stays off until
        /// set.
        /// </summary>
        private bool __checkDC = false;

        /// <summary>
        /// Gets or sets whether the master (controller) delays its cycle together with the slave devices.
        /// Default is <c>false</c>.
        /// </summary>
        public bool DcMasterShift
        {
            get { return __master_shift; }
            set
            {
                if (__master_shift == value) return;
                __master_shift = value;
                RaisePropertyChanged(() => DcMasterShift);
            }
        }
        /// <summary>
        /// Off by default: the master does not shift its cycle unless this is set.
        /// </summary>
        private bool __master_shift = false;

        /// <summary>
        /// Defines whether observers can change subsystem properties that affect the subsystem responsiveness.
        /// </summary>
        public KsAccessMode Access
        {
            get { return __access; }
            set
            {
                if (__access == value) return;
                __access = value;
                RaisePropertyChanged(() => Access);
            }
        }
        /// <summary>
        /// With no initializer, access starts at the enum's zero value.
        /// </summary>
        private KsAccessMode __access;

        /// <summary>
        /// Defines whether the subsystem is allowed to read or write the device alias.
        /// Default value is <c>false</c>.
        /// </summary>
        public bool Alias
        {
            get { return __alias; }
            set
            {
                if (__alias == value) return;
                __alias = value;
                RaisePropertyChanged(() => Alias);
            }
        }
        /// <summary>
        /// Off by default, so the subsystem neither reads nor writes device aliases until enabled.
        /// </summary>
        private bool __alias = false;

        /// <summary>
        /// Gets or sets automatic configuration mode.
        /// If setting is set to false, a new device configuration has to be saved in order to launch the subsystem.
        /// </summary>
        public bool AutoConfig
        {
            get { return __autoConfig; }
            set
            {
                if (__autoConfig == value) return;
                __autoConfig = value;
                RaisePropertyChanged(() => AutoConfig);
            }
        }
        /// <summary>
        /// Off by default, so a saved device configuration is required before launch, per the
        /// summary above.
        /// </summary>
        private bool __autoConfig = false;

        /// <summary>
        /// Gets or sets whether automatic repair mode is enabled.
        /// Should only be used by the DIAG.
        /// </summary>
        public bool AutoRepair
        {
            get { return __autoRepair; }
            set
            {
                if (__autoRepair == value) return;
                __autoRepair = value;
                RaisePropertyChanged(() => AutoRepair);
            }
        }
        private bool __autoRepair = false;

        /// <summary>
        /// Gets or sets whether automatic restart mode is enabled.
        /// </summary>
        public bool AutoRestart
        {
            get { return __autoRestart; }
            set
            {
                if (__autoRestart == value) return;
                __autoRestart = value;
                RaisePropertyChanged(() => AutoRestart);
            }
        }
        private bool __autoRestart = false;

        /// <summary>
        /// Gets the customer ID.
        /// </summary>
        public int CustomerId { get; }

        /// <summary>
        /// Gets the or sets the subsystem cycle time.
        /// </summary>
        public double Cycle
        {
            get { return __cycleTime; }
            set
            {
                // Unchanged values raise nothing.
                if (__cycleTime== value) return;
                __cycleTime = value;
                RaisePropertyChanged(() => Cycle);
            }
        }
        private double __cycleTime;

        /// <summary>
        /// Gets the DC system time.
        /// </summary>
        public ulong DcSystemTime { get; }

        /// <summary>
        /// Gets the subsystem groups.
        /// </summary>
        public ReadOnlyCollection<IGroup> Groups { get; }

        /// <summary>
        /// Defines whether heartbeat monitoring is enabled.
        /// </summary>
        public bool Heartbeat
        {
            get { return __heartbeat; }
            set
            {
                if (__heartbeat == value) return;
                __heartbeat = value;
                RaisePropertyChanged(() => Heartbeat);
            }
        }
        private bool __heartbeat;

        /// <summary>
        /// Defines the time-out period (in milliseconds) of the heartbeat monitoring.
        /// </summary>
        /// <remarks>If the subsystem does not receive any pulse with the specified time, the subsystem will restart itself.</remarks>
        public double HeartbeatTimeout
        {
            get { return __heartbeatTimeout; }
            set
            {
                // This is an exact double comparison. NaN never equals itself, so assigning NaN
                // raises the notification every time, and values that differ only by rounding
                // count as changes.
                if (__heartbeatTimeout == value) return;
                __heartbeatTimeout = value;
                RaisePropertyChanged(() => HeartbeatTimeout);
            }
        }
        /// <summary>
        /// Starts at 0 ms until assigned.
        /// </summary>
        private double __heartbeatTimeout;

        /// <summary>
        /// Gets a value indicating whether the subsystem is initialized.
        /// </summary>
        public bool Initialized { get; }

        /// <summary>
        /// Defines whether the subsystem synchronizes its commands with the realtime I/O scan (synchronized mode).
        /// </summary>
        public bool InternalPosition
        {
            get { return __internalPosition; }
            set
            {
                if (__internalPosition == value) return;
                __internalPosition = value;
                RaisePropertyChanged(() => InternalPosition);
            }
        }
        private bool __internalPosition;

        /// <summary>
        /// Gets a value indicating whether the process is ready (initialized).
        /// </summary>
        public bool ProcessInitialized { get; }

        /// <summary>
        /// Gets or sets the axis count.
        /// </summary>
        public int RequestedAxisCount
        {
            get { return __noAxes; }
            set
            {
                // Stored as given; this setter applies no range check, so zero or negative counts
                // are kept.
                if (__noAxes == value) return;
                __noAxes = value;
                RaisePropertyChanged(() => RequestedAxisCount);
            }
        }
        private int __noAxes;

        /// <summary>
        /// Gets or sets the I/O module count.
        /// </summary>
        public int RequestedIoCount
        {
            get { return __noEio; }
            set
            {
                // Stored as given, with no range check, like the axis count.
                if (__noEio == value) return;
                __noEio = value;
                RaisePropertyChanged(() => RequestedIoCount);
            }
        }
        private int __noEio;

        /// <summary>
        /// Enables drive reception.
        /// </summary>
        public bool ServoInput
        {
            get { return __servoInput; }
            set
            {
                if (__servoInput == value) return;
                __servoInput = value;
                RaisePropertyChanged(() => ServoInput);
            }
        }
        private bool __servoInput = false;

        /// <summary>
        /// Enables drive command.
        /// </summary>
        public bool ServoOutput
        {
            get { return __servoOutput; }
            set
            {
                if (__servoOutput == value) return;
                __servoOutput = value;
                RaisePropertyChanged(() => ServoOutput);
            }
        }
        private bool __servoOutput = false;

        /// <summary>
        /// Gets the number of slaves in the network.
        /// </summary>
        public int SlaveCount { get; }

        /// <summary>
        /// Gets a value indicating whether the subsystem is started.
        /// </summary>
        public bool Started { get; }

        /// <summary>
        /// Gets the state of the subsystem.
        /// </summary>
        public EthercatState State { get; }

        /// <summary>
        /// Enables/Disables Synchronized Control Mode
        /// </summary>
        public bool SynchronizedControlMode
        {
            get { return __SynchronizedControlMode; }
            set
            {
                if (__SynchronizedControlMode == value) return;
                __SynchronizedControlMode = value;
                RaisePropertyChanged(() => SynchronizedControlMode);
            }
        }
        private bool __SynchronizedControlMode;

        /// <summary>
        /// Defines whether all devices are in torque mode.
        /// </summary>
        public bool Torque
        {
            get { return __torque; }
            set
            {
                if (__torque == value) return;
                __torque = value;
                RaisePropertyChanged(() => Torque);
            }
        }
        private bool __torque = false;

        /// <summary>
        /// Defines whether the background thread logs all sent and received SDO commands.
        /// </summary>
        public bool Verbosity
        {
            get { return __msgmode; }
            set
            {
                if (__msgmode == value) return;
                __msgmode = value;
                RaisePropertyChanged(() => Verbosity);
            }
        }
        private bool __msgmode;

        /// <summary>
        /// Does nothing: this class only holds settings, so there is no live configuration to
        /// apply.
        /// </summary>
        public void UpdateConfiguration()
        {
        }

        #endregion Subsystem

        #region ISubsystemOperatorEx

        /// <summary>
        /// Set by the app around its own start, stop and dispose requests.
        /// </summary>
        public bool IsStoppingByCurrentApp { get; set; }

        public bool IsStartingByCurrentApp { get; set; }

        public bool IsRestartingByCurrentApp { get; }

        public bool IsDisposingByCurrentApp { get; set; }

        #endregion ISubsystemOperatorEx
    }
}
