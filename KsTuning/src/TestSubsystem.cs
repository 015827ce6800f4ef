using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    public sealed class TestSubsystem : ViewModelBase, ISubsystem
    {
        private readonly ILicenseStore _licenseStore;

        public TestSubsystem() : this(null) { }

        /// <summary>
        /// The licence store is only read in Start, to compare the discovered axis count with the
        /// axis package limit.
        /// </summary>
        public TestSubsystem(ILicenseStore licenseStore)
        {
            _licenseStore = licenseStore;
            // The read-only wrappers are views over the internal collections, so items added later
            // by the scanner show through Axes, IoModules and Groups without rewrapping.
            Axes = new ReadOnlyCollection<IAxis>(AxesInternal);
            IoModules = new ReadOnlyCollection<IIoModule>(IoModulesInteral);
            Groups = new ReadOnlyCollection<IGroup>(GroupsInternal);
            // The wrapper instance never changes when items are added or removed, so the Equals
            // guard in the Axes setter would never raise a notification; this handler raises it on
            // every add, remove or Clear instead.
            AxesInternal.CollectionChanged += (s, e) => RaisePropertyChanged(nameof(Axes));
            IoModulesInteral.CollectionChanged += (s, e) => RaisePropertyChanged(nameof(IoModules));
            GroupsInternal.CollectionChanged += (s, e) => RaisePropertyChanged(nameof(Groups));

        }

        private ObservableCollection<IIoModule> ioModules = new ObservableCollection<IIoModule>();

        public ObservableCollection<IIoModule> IoModulesInteral
        {
            get { return ioModules; }
            // Axes, IoModules and Groups wrap the collection that was present at construction, and the
            // CollectionChanged handlers are attached to that instance only.
            internal set
            {
                // The same instance is ignored, so a notification is raised only when a different
                // collection is assigned.
                if (Equals(ioModules, value)) return;
                ioModules = value;
                RaisePropertyChanged();
            }
        }

        private ObservableCollection<IAxis> axes = new ObservableCollection<IAxis>();
        public ObservableCollection<IAxis> AxesInternal
        {
            get { return axes; }
            internal set
            {
                // The same instance is ignored, so a notification is raised only when a different
                // collection is assigned.
                if (Equals(axes, value)) return;
                axes = value;
                RaisePropertyChanged();
            }
        }

        private ObservableCollection<IGroup> groups = new ObservableCollection<IGroup>();

        public ObservableCollection<IGroup> GroupsInternal
        {
            get { return groups; }
            internal set
            {
                // The same instance is ignored, so a notification is raised only when a different
                // collection is assigned.
                if (Equals(groups, value)) return;
                groups = value;
                RaisePropertyChanged();
            }
        }
        public ReadOnlyCollection<IAxis> Axes
        {
            get { return axesBack; }
            set
            {
                // The reference is compared, not the contents, so assigning a new wrapper over the
                // same items still notifies.
                if (Equals(axesBack, value)) return;
                axesBack = value;
                RaisePropertyChanged();
            }
        }

       


        public ReadOnlyCollection<IIoModule> IoModules
        {
            get { return ioModulesBack; }
            set
            {
                if (Equals(ioModulesBack, value)) return;
                ioModulesBack = value;
                RaisePropertyChanged();
            }
        }

        public ReadOnlyCollection<IGroup> Groups
        {
            get { return groupsBack; }
            set
            {
                if (Equals(groupsBack, value)) return;
                groupsBack = value;
                RaisePropertyChanged();
            }
        }

        public ReadOnlyCollection<ITrigger> Triggers
        {
            get { return triggersBack; }
            set
            {
                if (Equals(triggersBack, value)) return;
                triggersBack = value;
                RaisePropertyChanged();
            }
        }

         IList<IoConfiguration> configuredIoModules = new List<IoConfiguration>();

        public IList<IoConfiguration> ConfiguredIoModules
        {
            get { return configuredIoModules; }
            set
            {
                if (Equals(configuredIoModules, value)) return;
                configuredIoModules = value;
                RaisePropertyChanged();
            }
        }

        IList<AxisConfiguration> configuredAxes = new List<AxisConfiguration>();

        public IList<AxisConfiguration> ConfiguredAxes
        {
            get { return configuredAxes; }
            set
            {
                if (Equals(configuredAxes, value)) return;
                configuredAxes = value;
                RaisePropertyChanged();
            }
        }

        IList<ModuleConfiguration> configuredModules = new List<ModuleConfiguration>();

        public IList<ModuleConfiguration> ConfiguredModules
        {
            get { return configuredModules; }
            set
            {
                if (Equals(configuredModules, value)) return;
                configuredModules = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>Gets or sets the cycle time.</summary>
        /// <value>Control process cycle time [ms].</value>
        public double Cycle
        {
            get { return cycleBack; }
            set
            {
                // This is exact floating-point comparison, so any change in the value, however
                // small, raises a notification.
                if (cycleBack == value) return;
                cycleBack = value;
                RaisePropertyChanged();
            }
        }

        double cycleBack;
        ReadOnlyCollection<IAxis> axesBack;
        ReadOnlyCollection<IIoModule> ioModulesBack;
        ReadOnlyCollection<IGroup> groupsBack;
        ReadOnlyCollection<ITrigger> triggersBack;

        /// <summary>Gets or sets the access.</summary>
        /// <value>Access to subsystem </value>
        public KsAccessMode Access
        {
            get { return memoryAccessBack; }
            set
            {
                if (memoryAccessBack == value) return;
                memoryAccessBack = value;
                RaisePropertyChanged();
            }
        }

        KsAccessMode memoryAccessBack;
        bool shutdownHandlerBack;

        public bool ShutdownHandler
        {
            get { return shutdownHandlerBack; }
            set
            {
                if (shutdownHandlerBack == value) return;
                shutdownHandlerBack = value;
                RaisePropertyChanged();
            }
        }

       

        /// <summary>Gets or sets the auto update setting of the subsystem.</summary>
        bool autoUpdateBack;

        public bool AutoUpdate
        {
            get { return autoUpdateBack; }
            set
            {
                if (autoUpdateBack == value) return;
                autoUpdateBack = value;
                RaisePropertyChanged();
            }
        }

        public bool ServerLog
        {
            get { return serverLogBack; }
            set
            {
                if (serverLogBack == value) return;
                serverLogBack = value;
                RaisePropertyChanged();
            }
        }

        bool serverLogBack;

        /// <summary>Gets or sets a value indicating whether [axis input].</summary>
        /// <value><c>true</c> if [axis input]; otherwise, <c>false</c>.</value>
        public bool AxisInput
        {
            get { return axisInputBack; }
            set
            {
                if (axisInputBack == value) return;
                axisInputBack = value;
                RaisePropertyChanged();
            }
        }

        bool axisInputBack;

        /// <summary>Gets or sets a value indicating whether [axis output].</summary>
        /// <value><c>true</c> if [axis output]; otherwise, <c>false</c>.</value>
        public bool AxisOutput
        {
            get { return axisOutputBack; }
            set
            {
                if (axisOutputBack == value) return;
                axisOutputBack = value;
                RaisePropertyChanged();
            }
        }

        bool axisOutputBack;

        public bool ActualVelocity
        {
            get { return actualVelocityBack; }
            set
            {
                if (actualVelocityBack == value) return;
                actualVelocityBack = value;
                RaisePropertyChanged();
            }
        }

        bool actualVelocityBack;

        public bool ActualTorque
        {
            get { return actualTorqueBack; }
            set
            {
                if (actualTorqueBack == value) return;
                actualTorqueBack = value;
                RaisePropertyChanged();
            }
        }

        bool actualTorqueBack;

        public bool ActualCurrent
        {
            get { return actualCurrentBack; }
            set
            {
                if (actualCurrentBack == value) return;
                actualCurrentBack = value;
                RaisePropertyChanged();
            }
        }

        bool actualCurrentBack;

        public bool SecondEncoder
        {
            get { return secondEncoderBack; }
            set
            {
                if (secondEncoderBack == value) return;
                secondEncoderBack = value;
                RaisePropertyChanged();
            }
        }

        bool secondEncoderBack;

        public bool SynchronizedControlMode
        {
            get { return synchronizedControlModeBack; }
            set
            {
                if (synchronizedControlModeBack == value) return;
                synchronizedControlModeBack = value;
                RaisePropertyChanged();
            }
        }

        bool synchronizedControlModeBack;

        public bool FollowingError
        {
            get { return followingErrorBack; }
            set
            {
                if (followingErrorBack == value) return;
                followingErrorBack = value;
                RaisePropertyChanged();
            }
        }

        bool followingErrorBack;

        public bool ProfilePosition
        {
            get { return profilePositionBack; }
            set
            {
                if (profilePositionBack == value) return;
                profilePositionBack = value;
                RaisePropertyChanged();
            }
        }

        bool profilePositionBack;

        public bool MaxTorque
        {
            get { return maxTorqueBack; }
            set
            {
                if (maxTorqueBack == value) return;
                maxTorqueBack = value;
                RaisePropertyChanged();
            }
        }

        bool maxTorqueBack;

        public bool MaxCurrent
        {
            get { return maxCurrentBack; }
            set
            {
                if (maxCurrentBack == value) return;
                maxCurrentBack = value;
                RaisePropertyChanged();
            }
        }

        bool maxCurrentBack;

        public bool AutoRestart
        {
            get { return autoRestart; }
            set
            {
                if (autoRestart == value) return;
                autoRestart = value;
                RaisePropertyChanged();
            }
        }

        bool autoRestart;

        public bool AutoRepair
        {
            get { return autoRepairBack; }
            set
            {
                if (autoRepairBack == value) return;
                autoRepairBack = value;
                RaisePropertyChanged();
            }
        }

        bool autoRepairBack;

        public bool AutoConfig
        {
            get { return autoConfigBack; }
            set
            {
                if (autoConfigBack == value) return;
                autoConfigBack = value;
                RaisePropertyChanged();
            }
        }

        bool autoConfigBack;

        public bool Redundancy
        {
            get { return redundancyBack; }
            set
            {
                if (redundancyBack == value) return;
                redundancyBack = value;
                RaisePropertyChanged();
            }
        }

        bool redundancyBack;

        public bool HotConnect
        {
            get { return hotConnectBack; }
            set
            {
                if (hotConnectBack == value) return;
                hotConnectBack = value;
                RaisePropertyChanged();
            }
        }

        bool hotConnectBack;

        public bool TorqueOffset
        {
            get { return offsetBack; }
            set
            {
                if (offsetBack == value) return;
                offsetBack = value;
                RaisePropertyChanged();
            }
        }

        bool offsetBack;

        public bool Dc
        {
            get { return dcBack; }
            set
            {
                if (dcBack == value) return;
                dcBack = value;
                RaisePropertyChanged();
            }
        }

        bool dcBack;

        public bool DcMasterShift
        {
            get { return dcMasterShiftBack; }
            set
            {
                if (dcMasterShiftBack == value) return;
                dcMasterShiftBack = value;
                RaisePropertyChanged();
            }
        }

        bool dcMasterShiftBack;

        public bool DcCheck
        {
            get { return dcCheckBack; }
            set
            {
                if (dcCheckBack == value) return;
                dcCheckBack = value;
                RaisePropertyChanged();
            }
        }

        bool dcCheckBack;

        public int DcReference
        {
            get { return dcReferenceBack; }
            set
            {
                if (dcReferenceBack == value) return;
                dcReferenceBack = value;
                RaisePropertyChanged();
            }
        }

        int dcReferenceBack;

        public bool Initialized
        {
            get { return initializedBack; }
            set
            {
                if (initializedBack == value) return;
                initializedBack = value;
                RaisePropertyChanged();
            }
        }

        bool initializedBack;

        public bool Started
        {
            get { return startedBack; }
            set
            {
                if (startedBack == value) return;
                startedBack = value;
                RaisePropertyChanged();
            }
        }

        bool startedBack;

        public EthercatState State
        {
            get { return stateBack; }
            set
            {
                if (stateBack == value) return;
                stateBack = value;
                RaisePropertyChanged();
            }
        }

        EthercatState stateBack;

        public bool Logging
        {
            get { return loggingBack; }
            set
            {
                if (loggingBack == value) return;
                loggingBack = value;
                RaisePropertyChanged();
            }
        }

        bool loggingBack;
        bool aliasBack;

        public bool Alias
        {
            get { return aliasBack; }
            set
            {
                if (aliasBack == value) return;
                aliasBack = value;
                RaisePropertyChanged();
            }
        }

        double heartbeatTimeoutback;

        public double HeartbeatTimeout
        {
            get { return heartbeatTimeoutback; }
            set
            {
                if (heartbeatTimeoutback == value) return;
                heartbeatTimeoutback = value;
                RaisePropertyChanged();
            }
        }

        bool heartbeatBack;

        public bool Heartbeat
        {
            get { return heartbeatBack; }
            set
            {
                if (heartbeatBack == value) return;
                heartbeatBack = value;
                RaisePropertyChanged();
            }
        }

        ulong dcSystemTimeBack;

        public ulong DcSystemTime
        {
            get { return dcSystemTimeBack; }
            set
            {
                if (dcSystemTimeBack == value) return;
                dcSystemTimeBack = value;
                RaisePropertyChanged();
            }
        }

        
        int customerIdBack;

        public int CustomerId
        {
            get { return customerIdBack; }
            set
            {
                if (customerIdBack == value) return;
                customerIdBack = value;
                RaisePropertyChanged();
            }
        }

        private ReadOnlyCollection<ISlave> slavesBack;

        public ReadOnlyCollection<ISlave> Slaves
        {
            get { return slavesBack; }
            set
            {
                if (Equals(slavesBack, value)) return;
                slavesBack = value;
                RaisePropertyChanged();
            }
        }

        public ReadOnlyCollection<ICamTable> Tables
        {
            // A new empty collection is built on every read, so two reads never return the same
            // instance and no cam tables are ever reported.
            get { return new ReadOnlyCollection<ICamTable>(new List<ICamTable> {}); }
        }

        private bool _touchProbe;

        public bool TouchProbe
        {
            get { return _touchProbe; }
            set
            {
                if (_touchProbe == value) return;
                _touchProbe = value;
                RaisePropertyChanged();
            }
        }

        public IVariableRepository UserVariableRepository
        {
            // Reading this property always throws, so bindings or reflection that enumerate all
            // properties must skip it.
            get { throw new NotImplementedException(); }
        }

        /// <summary>Triggers a heartbeat pulse</summary>
        /// <exception cref="System.NotSupportedException"></exception>
        public void PulseHeartbeat()
        {
            // The heartbeat cannot be pulsed here, although Heartbeat and HeartbeatTimeout can
            // still be set and observed.
            throw new NotSupportedException();
        }

        /// <summary>
        /// returns a boolean (1bit) value on a specific byteOffset + bitOffset
        /// </summary>
        /// <exception cref="System.NotSupportedException"></exception>
        /// <param name="byteOffset"></param>
        /// <param name="bitOffset"></param>
        /// <returns></returns>
        public bool ReadMemoryBool(int byteOffset, int bitOffset)
        {
            // Raw memory access is unsupported, so every ReadMemory and WriteMemory overload
            // throws NotSupportedException whatever the offsets are.
            throw new NotSupportedException();
        }

        /// <summary>
        /// returns a byte (8bit) value on a specific byteOffset
        /// </summary>
        /// <exception cref="System.NotSupportedException"></exception>
        /// <param name="byteOffset"></param>
        /// <returns></returns>
        public byte ReadMemoryByte(int byteOffset)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// returns a double (64bit) value on a specific byteOffset
        /// </summary>
        /// <exception cref="System.NotSupportedException"></exception>
        /// <param name="byteOffset"></param>
        /// <returns></returns>
        public double ReadMemoryDouble(int byteOffset)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// returns a short (16bit) value on a specific byteOffset
        /// </summary>
        /// <exception cref="System.NotSupportedException"></exception>
        /// <param name="byteOffset"></param>
        /// <returns></returns>
        public short ReadMemoryInt16(int byteOffset)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// returns a int (32bit) value on a specific byteOffset
        /// </summary>
        /// <exception cref="System.NotSupportedException"></exception>
        /// <param name="byteOffset"></param>
        /// <returns></returns>
        public int ReadMemoryInt32(int byteOffset)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// returns a absolute int (64bit) value on a specific byteOffset
        /// </summary>
        /// <exception cref="System.NotSupportedException"></exception>
        /// <param name="byteOffset"></param>
        /// <returns></returns>
        public long ReadMemoryInt64(int byteOffset)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// returns a signed byte (8bit) value on a specific byteOffset
        /// </summary>
        /// <exception cref="System.NotSupportedException"></exception>
        /// <param name="byteOffset"></param>
        /// <returns></returns>
        public char ReadMemorySByte(int byteOffset)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// returns a float (32bit) value on a specific byteOffset
        /// </summary>
        /// <exception cref="System.NotSupportedException"></exception>
        /// <param name="byteOffset"></param>
        /// <returns></returns>
        public float ReadMemorySingle(int byteOffset)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// returns a unsigned short (16bit) value on a specific byteOffset
        /// </summary>
        /// <exception cref="System.NotSupportedException"></exception>
        /// <param name="byteOffset"></param>
        /// <returns></returns>
        public ushort ReadMemoryUInt16(int byteOffset)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// returns a unsigned int (32bit) value on a specific byteOffset
        /// </summary>
        /// <exception cref="System.NotSupportedException"></exception>
        /// <param name="byteOffset"></param>
        /// <returns></returns>
        public uint ReadMemoryUInt32(int byteOffset)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// returns a unsigned long (64bit) value on a specific byteOffset
        /// </summary>
        /// <exception cref="System.NotSupportedException"></exception>
        /// <param name="byteOffset"></param>
        /// <returns></returns>
        public ulong ReadMemoryUInt64(int byteOffset)
        {
            throw new NotSupportedException();
        }

        /// <summary>Sets the subsystems configuration values with the values stored in subsystem object.
        /// Modules in the subsystem needs to be connected with subsystem object to be able to modify the subsystem</summary>
        public void UpdateConfiguration() { }

        /// <summary>
        /// writes a boolean (1bit) value on a specific byteOffset + bitOffset
        /// </summary>
        /// <exception cref="System.NotSupportedException"></exception>
        /// <param name="byteOffset"></param>
        /// <param name="bitOffset"></param>
        /// <param name="value"></param>
        public void WriteMemory(int byteOffset, int bitOffset, bool value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// writes a byte (8bit) value on a specific byteOffset
        /// </summary>
        /// <exception cref="System.NotSupportedException"></exception>
        /// <param name="byteOffset"></param>
        /// <param name="value"></param>
        public void WriteMemory(int byteOffset, byte value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// writes a signed bute (8bit) value on a specific byteOffset
        /// </summary>
        /// <exception cref="System.NotSupportedException"></exception>
        /// <param name="byteOffset"></param>
        /// <param name="value"></param>
        public void WriteMemory(int byteOffset, char value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// writes a unsigned short (16bit) value on a specific byteOffset
        /// </summary>
        /// <exception cref="System.NotSupportedException"></exception>
        /// <param name="byteOffset"></param>
        /// <param name="value"></param>
        public void WriteMemory(int byteOffset, ushort value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// writes a short (16bt) value on a specific byteOffset
        /// </summary>
        /// <exception cref="System.NotSupportedException"></exception>
        /// <param name="byteOffset"></param>
        /// <param name="value"></param>
        public void WriteMemory(int byteOffset, short value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// writes a unsigned int (32bt) value on a specific byteOffset
        /// </summary>
        /// <exception cref="System.NotSupportedException"></exception>
        /// <param name="byteOffset"></param>
        /// <param name="value"></param>
        public void WriteMemory(int byteOffset, uint value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// writes a int (32bt) value on a specific byteOffset
        /// </summary>
        /// <exception cref="System.NotSupportedException"></exception>
        /// <param name="byteOffset"></param>
        /// <param name="value"></param>
        public void WriteMemory(int byteOffset, int value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// writes a float (32bt) value on a specific byteOffset
        /// </summary>
        /// <exception cref="System.NotSupportedException"></exception>
        /// <param name="byteOffset"></param>
        /// <param name="value"></param>
        public void WriteMemory(int byteOffset, float value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// writes a unsigned long (64bt) value on a specific byteOffset
        /// </summary>
        /// <exception cref="System.NotSupportedException"></exception>
        /// <param name="byteOffset"></param>
        /// <param name="value"></param>
        public void WriteMemory(int byteOffset, ulong value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// writes a long (64bit) value on a specific byteOffset
        /// </summary>
        /// <exception cref="System.NotSupportedException"></exception>
        /// <param name="byteOffset"></param>
        /// <param name="value"></param>
        public void WriteMemory(int byteOffset, long value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// writes a double (64bit) value on a specific byteOffset
        /// </summary>
        /// <exception cref="System.NotSupportedException"></exception>
        /// <param name="byteOffset"></param>
        /// <param name="value"></param>
        public void WriteMemory(int byteOffset, double value)
        {
           throw new NotSupportedException();
        }

        /// <summary>Discovers slaves and sets subsystem's axes and ioModules collections</summary>
        public IKsCommand Start()
        {
            // The command is completed from the background task, so callers can await the scan
            // instead of blocking on Start.
            TaskCompletionSource<object> taskCompletionSource = new TaskCompletionSource<object>();

            // Start returns at once. Axes, IoModules, Started and State change later on a thread-pool
            // thread, so UI observers receive their notifications off the dispatcher thread.
            System.Threading.Tasks.Task.Run(async () =>
            {
                // The scan fills the internal collections through this instance, so the licence
                // check below sees the discovered axes.
                await FakeScanner.TuningScan(this);

                // The comparison is strict. With a limit of 4, four axes keep their control modes,
                // and five axes put all five into manual mode, not only the extra one.
                if (Axes.Count > _licenseStore.CurrentLicenses.AxisCountInAxisPackage)
                {
                    // Every axis is switched off, so no subset of the axes stays controllable when
                    // the licence is exceeded.
                    foreach (TestAxis axis in Axes)
                    {
                        axis.ControlMode = McControlMode.modeManual;
                    }
                }

                // Started and State are set only after the scan and the licence check, so anyone
                // who sees Operational also sees the final axis set and control modes.
                Started = true;
                State = EthercatState.ecatOP;

                // The result value carries no meaning; completion alone signals that the start has
                // finished.
                taskCompletionSource.SetResult(true);
            });

            return new TestKsCommand {TaskCompletionSource = taskCompletionSource};
        }

        /// <summary>Dispose the subsystem and all individual slaves. Call in application exit sequence</summary>
        /// <exception cref="System.NotSupportedException"></exception>
        public Task Destroy() { throw new NotSupportedException(); }

        /// <summary>Stops all realtime components of the subsystem.</summary>
        public IKsCommand Stop()
        {
            // Slave states are reset before the collections are cleared, because after Clear the
            // axis and I/O objects can no longer be reached from here.
            foreach (TestAxis axis in AxesInternal.Cast<TestAxis>())
            {
                // default(EthercatState) is the enum's zero value, the same value State is given
                // below.
                axis.InternalSlave.State = default(EthercatState);
            }

            foreach (TestIo io in IoModulesInteral.Cast<TestIo>())
            {
                io.InternalSlave.State = default(EthercatState);
            }

            // Each Clear raises CollectionChanged, which in turn raises PropertyChanged for Axes
            // and IoModules through the handlers attached in the constructor.
            AxesInternal.Clear();
            IoModulesInteral.Clear();

            // Started and State are reset synchronously, before the command completes, so
            // observers see the stopped state straight away, while awaiting the command still
            // takes about 100 ms.
            Started = false;
            State = default(EthercatState);

            TaskCompletionSource<object> taskCompletionSource = new TaskCompletionSource<object>();

            // Only completion is delayed. All state changes have already happened by the time this
            // task runs.
            System.Threading.Tasks.Task.Run(async () =>
            {
                //Emulate Long Stop
                await System.Threading.Tasks.Task.Delay(100);
                taskCompletionSource.SetResult(true);
            });

            return new TestKsCommand() { TaskCompletionSource = taskCompletionSource };
        }

        /// <summary>requests the state.</summary>
        /// <param name="state">The ethercat state.</param>
        /// <returns>KsTask object can be monitored asynchronously</returns>
        /// <exception cref="System.NotSupportedException"></exception>
        public IKsCommand RequestState(EthercatState state) { throw new NotSupportedException(); }

        /// <summary>Restarts all realtime components of the subsystem.</summary>
        /// <exception cref="System.NotSupportedException"></exception>
        public IKsCommand Restart() { throw new NotSupportedException(); }

        /// <summary>Adds an empty group collection</summary>
        /// <returns></returns>
        /// <exception cref="System.NotSupportedException"></exception>
        public IGroup AddGroup() { throw new NotSupportedException(); }

        /// <summary>Adds a log entry for specific category.</summary>
        /// <param name="category">Category</param>
        /// <param name="severity">Indicates how critical the logged event is.</param>
        /// <param name="message">The message.</param>
        public void DebugMessage(int Category, KsLogSeverity Severity, string Message) { throw new NotSupportedException(); }

        /// <summary>Sets the specified string as the category name for the given numeric identifier.</summary>
        /// <param name="category">The category</param>
        /// <param name="Name">The category name</param>
        public void SetCategoryName(int Category, string Name) { throw new NotSupportedException(); }

        /// <summary>
        /// Gets the name of the category for the given numeric identifier.
        /// </summary>
        /// <param name="category">The category.</param>
        public string GetCategoryName(int Category) { throw new NotSupportedException(); }

        /// <summary>
        /// Log message for all entries in the realtime layer, such as Axes, AxisExtensions, Io-Modules,
        /// Tasks, UserVariables, CamTables and MotionControl profiles as well as library calls.
        /// </summary>
        public ILogCommand Log(KsLogChannel[] Channels, int TriggerChannel, double TriggerValue, KsLogTriggerType TriggerType, double Duration) { throw new NotImplementedException(); }

        /// <summary>Abort all running logs.</summary>
        public void StopAllLogs() { throw new NotImplementedException(); }
    }
}
