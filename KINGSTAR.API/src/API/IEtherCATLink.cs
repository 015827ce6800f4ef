using System;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.API {
    /// <summary>
    /// The different features provided by the runtime subsytem
    /// </summary>
    public enum Feature
    {
        /// <summary>
        /// Enable the inputs.<para>Call must be done before Initialize</para>
        /// </summary>
        ServoInput,

        /// <summary>
        /// Enable the outputs.<para> Call must be done before Initialize</para>
        /// </summary>
        ServoOutput,

        /// <summary>
        /// Enable the read access to internal positions.<para> Call must be done before Initialize</para>
        /// </summary>
        InternalPosition,

        /// <summary>
        /// Enable the torque control mode.<para> Call must be done before Initialize</para>
        /// </summary>
        TorqueControl, 

        /// <summary>
        /// Enable the synchronized control mode.<para> Call must be done before Initialize</para>
        /// </summary>
        SynchronizedControlMode, 

        /// <summary>
        /// Enable AutoRestart.<para> Call must be done before Initialize</para>
        /// </summary>
        AutoRestart, 

        /// <summary>
        /// Enable AutoRepair.<para> Call must be done before Initialize</para>
        /// </summary>
        AutoRepair, 

        /// <summary>
        /// Enable os auto config.<para> Call must be done before Initialize</para>
        /// </summary>
        AutoConfig,

        /// <summary>
        /// Enable Dc Master Shift.<para> Call must be done before Initialize</para>
        /// </summary>
        DcMasterShift,

        /// <summary>
        /// Enable the code that allows st ix2 to check if they are on Dc.
        /// </summary>
        DcCheck,
    }

    /// <summary>
    /// The Master state of the EtherCAT
    /// </summary>
    public enum EcatState
    {
        /// <summary>Is in Offline</summary>
        Offline = 0,
        /// <summary>Is in Init</summary>
        Init = 1, 
        /// <summary>Is in PreOP</summary>
        PreOP = 2, 
        /// <summary>Is in SafeOP</summary>
        SafeOP = 4,
        /// <summary>Is in OP</summary>
        OP = 8, 
    }

    /// <summary>
    /// Kingstar cycle time using the decimal multiplier
    /// <para>Refer to the settings applied on the original operating system of this subsystem</para>
    /// </summary>
    public enum CycleTime
    {
        /// <summary>At 100 us</summary>
        T100 = 100,

        /// <summary>At 125 us</summary>
        T125 = 125,
        
        /// <summary>At 250 us</summary>
        T250 = 250,
        
        /// <summary>At 500 us</summary>
        T500 = 500,
        
        /// <summary>At 1 ms</summary>
        T1000 = 1000,
        
        /// <summary>At 2 ms</summary>
        T2000 = 2000
    }

    /// <summary>
    /// Access mode of the IX2-Type0 axis servo
    /// </summary>
    public enum AccessMode
    {
        /// <summary>
        /// Positions mode, excludes internal velocity mode. This mode exposes user positions counters.
        /// </summary>
        Position = 0,

        /// <summary>
        /// Velocity mode, excludes positions user counters. This mode exposes internal velocity counters.
        /// </summary>
        Velocity = 1,

        /// <summary>
        /// Positions mode, include internal velocity mode. This mode exposes both user position and internal velocity counters.
        /// </summary>
        PositionOptVelocity = 3,

        /// <summary>
        /// Velocity mode, include internal position mode. This mode exposes both user position and internal velocity counters.
        /// </summary>
        VelocityOptPosition = 4,
    }

    /// <summary>
    /// EtherCAT Links class provides all methods and properties to determine the EtherCAT Master state.
    /// <para><see cref="http://www.etherlab.org/en/ethercat/"/> Kingstar Real time solution use the EtherLab master version, click on the link below for more details</para>
    /// </summary>
    public interface IEtherCATLink
    {

        /// <summary>
        /// Creates an instance of EtherCAT Master with default paramters
        /// </summary>
        ReturnCode Create();

        /// <summary>
        /// Gets if the EtherCAT object has been created
        /// </summary>
        /// <returns><c>true</c> if created</returns>
        bool Created();

        /// <summary>
        /// Delete the instance of the EtherCAT Master and free the memory references
        /// </summary>
        /// <returns>Result code</returns>
        ReturnCode Dispose();

        /// <summary>
        /// Eanbles the Automatic Configuration feature.
        /// <para>Engages automatic reconfiguration of EtherCAT network changes. For example a cable break.
        /// </para>
        /// <para>      
        /// The configuration will start from null after restart therefore configured/missing links will override any
        /// previously stored configurations. Thereafter the configuration will remains consistent as updates occur on 
        /// the network. When a lost link is recovered the original state will be reestablished. 
        /// <para> To track network changes use <see cref="MasterStatus.ConfigChanges"/> on GetStatus() to detect changes. </para>
        /// <para> To determine if the network is healthy use <see cref="SubsystemStatus.IsHealthy"/> on GetFullStatus() </para>
        /// <para> This feature has no effect if AutoConfig is not <c>true</c> before <see cref="Initialize(int)"/>. </para>
        /// </para>
        /// </summary>
        /// <param name="Active"><c>true</c> To active this on the next Initialize call.Default is <c>false</c></param>
        /// <returns>Result code </returns>
        ReturnCode EnableAutoConfig(bool Active);

        /// <summary>
        /// Eanbles the AutoRepair feature
        /// <para>Engages slave connection retries after a network fault. On initial failure (after Initialize) the network retries is 10s.
        /// and decreases to 1/s.
        /// Use this feature when the USB EtherCAT Master connections rate fails to initialise or when the connection drops
        /// during runtime. This will prevent the bus from opening for traffic during the distruption period should it return for usage.
        /// </para>
        /// <para> IMPORTANT: After a master restart (AutoRestart) the existing state of the network is preserved. </para>
        /// <para> IMPORTANT: If <c>AutoConfig</c> is not <c>true</c> this feature remains <c>false</c></para>
        /// Configuration attribute is stored as the existing running condition. And termination of all slaves will happen on a link disconnection or reset.
        /// <para>The slaves will flag an error condition and have to be reset on this condition</para>
        /// </summary>
        /// <param name="Active"><c>true</c> To active this on the next Initialize call. Default is <c>false</c></param>
        /// <returns>Result code</returns>
        ReturnCode EnableAutoRepair(bool Active);

        /// <summary>
        /// Eanbles the Automatic Restart feature
        /// <para>Engages the automatic shutdown on network fix failure and restart. This allows the system to restart if the retries for the fault has failed just like a windows service.
        /// If a USB network fails the resulting fliud settings applied to the IX2-Type0 axis attributes will cause a system shutdown. This feature will reconfigure and restart
        /// the system.</para>
        /// </summary>
        /// <param name="Active"><c>true</c> To active this on the next Initialize call.Default is <c>false</c></param>
        /// <returns>Result code</returns>
        ReturnCode EnableAutoRestart(bool Active);

        /// <summary>
        /// Enables the DC master shift.
        /// <para>Call must be done before Initialize</para>
        /// </summary>
        /// <param name="Active"><c>true</c> To active this on the next Initialize call.Default is <c>false</c></param>
        /// <returns>Result code</returns>
        ReturnCode EnableDcMasterShift(bool Active);

        /// <summary>
        /// Enables the read access to internal positions.
        /// <para>Call must be done before Initialize</para>
        /// </summary>
        /// <param name="Active"><c>true</c> To active this on the next Initialize call.Default is <c>false</c></param>
        /// <returns>Result code</returns>
        ReturnCode EnableInternalPositionAccess(bool Active);

        /// <summary>
        /// Enables the servo inputs.
        /// <para>Call must be done before Initialize</para>
        /// </summary>
        /// <param name="Active"><c>true</c> To active this on the next Initialize call.Default is <c>false</c></param>
        /// <returns>Result code</returns>
        ReturnCode EnableServoInputAccess(bool Active);

        /// <summary>
        /// Enables the servo outputs.
        /// <para>Call must be done before Initialize</para>
        /// </summary>
        /// <param name="Active"><c>true</c> To active this on the next Initialize call.Default is <c>false</c></param>
        /// <returns>Result code</returns>
        ReturnCode EnableServoOutputAccess(bool Active);

        /// <summary>
        /// Eanbles the synchronous control modes to IX2-Type0 drivers.
        /// This controls single axes and group axes.
        /// <para>Call must be done before Initialize</para>
        /// </summary>
        /// <param name="Active"> <c>true</c> To active this on the next Initialize call.Default is <c>false</c></param>
        /// <returns>Result code</returns>
        ReturnCode EnableSynchronizedControlMode(bool Active);

        /// <summary>
        /// Eanbles the torque control mode on IX2-Type0 drivers.  This controls single axes.
        /// <para>Call must be done before Initialize</para>
        /// </summary>
        /// <param name="Active"><c>true</c> To active this on the next Initialize call.Default is <c>false</c></param>
        /// <returns>Result code</returns>
        ReturnCode EnableTorqueControl(bool Active);

        /// <summary>
        /// Enables the verbosity of the Kingstar RTSS
        /// <para>This engages the watch window and outputs useful messages from the runtime/fieldbus connectivity and engagement.</para>
        /// </summary>
        /// <param name="Active"><c>true</c> To active this.
        /// Default is <c>false</c></param>
        /// <returns>Result code</returns>
        ReturnCode EnableVerbosity(bool Active);

        /// <summary>
        /// Configures the access mode of the IX2-Type0 axis servo. Use before Initialize.
        /// </summary>
        /// <param name="Mode">The specified access mode            
        /// <para>Update the <c>Link.AccessMode</c>, <c>IO.ByteCount</c></para>
        /// <para>Use <c>Position</c> for position based motion control</para>
        /// <para>Use <c>Velocity</c> for velocity based motion control</para>
        /// <para>Use <c>PositionOptVelocity</c> for position based motion control including optional velocity conntrol</para>
        /// <para>Use <c>VelocityOptPosition</c> for velociy based motion control including optional position control</para>
        /// </param>
        /// <returns>Result code </returns>
        ReturnCode SetAccessMode(AccessMode Mode);

        /// <summary>
        /// Configures the cycle time of the RTSS when it is created.
        /// </summary>
        /// <param name="Cycle">The cycle time of the RTSS.
        /// <para>Update <c>Link.CycleTime</c> </para>
        /// Default IX2-Type0 control cycle time</param>
        /// <returns>Result code </returns> 
        ReturnCode SetInterpolation(CycleTime Cycle);

        /// <summary>
        /// Configures the automatic aliases for I/O on EtherCAT I/O slaves.
        /// <para>Use this command to use the aliases system as opposed to IO index.</para>
        /// </summary>
        /// <param name="Active"><c>true</c> To active this, Default is <c>false</c></param>
        /// <returns>Result code </returns>
        ReturnCode UseAliases(bool Active);

        /// <summary>
        /// Restart the EtherCAT Master.
        /// </summary>
        /// <returns>Result code </returns> 
        ReturnCode Restart();

        /// <summary>
        /// Restarts an individual EtherCAT Slave without affecting the rest of the EtherCAT Network.
        /// </summary>
        /// <returns>Result code </returns>
        /// <param name="SlaveId">Ethercat Slave ID</param>
        ReturnCode RestartSlave(int SlaveId);

        /// <summary>
        /// Starts the RTSS driver in real time.
        /// </summary>
        /// <param name="Affinity">Bitmap of the affinities applyed for this thread, Default is Auto assign</param>
        /// <param name="dispatcher">UI element for invoking UI calls</param>
        /// <returns>Result code </returns> 
        ReturnCode Initialize(int Affinity = 0, System.Windows.UIElement dispatcher = null);

        /// <summary>
        /// Gets if the RTSS driver was initialized
        /// </summary>
        /// <returns><c>true</c> if initialized</returns>
        bool Initialized();

        /// <summary>
        /// Starts the master for data exchange.
        /// <para>If AutoConfig is <c>true</c> then the configuration remains before the last closed state</para>
        /// </summary>
        /// <returns>Result code </returns>
        ReturnCode Start();

        /// <summary>
        /// Gets if the Kingstar API is started
        /// </summary>
        /// <returns><c>true</c> if started</returns>
        bool Started();

        /// <summary>
        /// Stops the data exchange with the master.
        /// </summary>
        /// <returns>Result code </returns> 
        ReturnCode Stop();

        /// <summary>
        /// Stops the RTSS communication driver and releases its resources.
        /// </summary>
        /// <returns>Result code </returns>
        ReturnCode RtxStop();

        /// <summary>
        /// Gets the bus status
        /// </summary>
        /// <returns>Result code</returns>
        /// <param name="Status">The state current network interface.</param>
        ReturnCode GetStatus(ref MasterStatus Status);

        /// <summary>
        /// Gets the full bus status
        /// </summary>
        /// <returns>Result code</returns>
        /// <param name="Status">The current bus state</param>
        ReturnCode GetFullStatus(ref Subsystem.SubsystemStatus Status);

        /// <summary>
        /// Scans the EtherCAT network for any non configured slaves
        /// </summary>
        /// <param name="Network">The scanned network results</param>
        /// <returns>Result code</returns>
        ReturnCode ScanBus(ref ScannedNetwork Network);

        /// <summary>
        /// Gets the startup error of the EtherCAT Master
        /// </summary>
        /// <returns>Result code </returns>
        /// <param name="ErrorCode">The error code</param>
        /// <param name="ErrorMessage">The error message</param>
        ReturnCode GetStartupError(ref StartLinkError ErrorCode, ref String ErrorMessage);

        /// <summary>
        /// Gets the RealTime loop state
        /// </summary>
        /// <returns>State of the Realtime loop</returns>
        KSM_State GetState();

        /// <summary>
        /// Gets the DC system time.
        /// </summary>
        /// <returns>Result code</returns>
        /// <param name="Next"><c>true</c> To get the DC++ time of the next DC cycle. Default is <c>false</c> to get the current DC++ time</param>
        /// <param name="Time">DC++ time in <see cref="UInt64"/> units(ns).</param>
        ReturnCode GetDCSystemTime(bool Next, ref ulong Time);

        /// <summary>
        /// Configures the master heartbeat functionality. This function allows to configure a SDO access to the master at a specified heartbeat rate. Note that the function PulseHeartbeat() shall be called un a deterministic fashion.
        /// </summary>
        /// <param name="Enable">Enable or disable the heartbeat verification</param>
        /// <param name="Timeout">Maximum lag. </param>
        /// <returns>Result code</returns> 
        ReturnCode ConfigHeartbeat(bool Enable, double Timeout);

        /// <summary>
        /// Pulses the master heartbeat. Should be called from deterministic task at rate consistent with ConfigHeartbeat. This function feeds the "heartbeat" function that monitors the bus state relative to real time execution.
        /// </summary>
        void PulseHeartbeat();

        /// <summary>
        /// This API allows to configure the master I/O interface to for accessing linked device on carrier devices. For instance, it is possible to configure a <a href="http://www.beckhoff.com/English.asp?extern/products/es2xxx/es2xxx_e.htm">ET2000</a> I/O on an <a href="http://www.beckhoff.com/english.asp?ethercat/ec9000.htm">ECX-9000 coupler</a>
        /// </summary>
        /// <param name="EthercatSlaveId">EtherCAT carrier slave ID. </param>
        /// <param name="LinkedDeviceId">Linked device ID. </param>
        /// <param name="Protocol">Linked device protocol.</param>
        /// <param name="Settings">Protocol dependent structure.</param>
        /// <returns>Result code</returns>
        ReturnCode ConfigLinkedDevice(int EthercatSlaveId, int LinkedDeviceId, CouplerProtocol Protocol, Object Settings);

        /// <summary>
        /// UNMANAGED CODE - Verifies the usage of the alias configuration
        /// </summary>
        /// <returns>Result code </returns>
        /// <param name="Active">State of the use.</param>
        ReturnCode AliasUsed(ref bool Active);

        /// <summary>
        /// Gets the current access mode of the Kingstar Realtime IX2-Type0 driver.
        /// <para>
        /// This function tells the user if <c>Position</c> or <c>Velocity</c> was configured with <see cref="SetAccessMode(AccessMode)"/>.
        /// </para>
        /// </summary>
        /// <param name="Mode">The specified mode</param>
        /// <returns>Result code</returns>
        ReturnCode GetAccessMode(ref AccessMode Mode);

        /// <summary>
        /// Gets the cycle time of the Kingstar driver.
        /// </summary>
        /// <param name="Cycle">Current RTSS cycle time configured on the driver initialization</param>
        /// <returns>Result code</returns>
        ReturnCode GetInterpolation(ref CycleTime Cycle);

        /// <summary>
        /// Gets whether a feature of the Kingstar Realtime driver is active
        /// </summary>
        /// <param name="feature">The feature</param>
        /// <param name="Active"><c>Returns true</c> if the feature is active.</param>
        /// <returns>Result code</returns>
        ReturnCode GetFeature(Feature feature, ref bool Active);

        /// <summary>
        /// Gets the current status of the Kingstar Realtime driver verbosity
        /// <para>You need to configure it with <see cref="EnableVerbosity(bool)"/> before initializing for all possible settings.</para>
        /// </summary>
        /// <param name="Active"><c>Returns true</c> for verbosity active. </param>
        /// <returns>Result code</returns>
        ReturnCode GetVerbosity(ref bool Active);

        /// <summary>
        /// Starts from a new configuration file. The new configuration is saved in memory.
        /// The command simulates saving and recording of configuration file from the Designer.
        /// A new start command of desig will not take into account changes in configuration but uses the current ones.
        /// As a result the Kingstar state is offline and needs to be restarted.
        /// </summary>
        /// <param name="Configuration">InNetwork configuratoin and settings in Xml format, simulating the configuration file.</param>
        /// <returns>Result code</returns>
        MC_Error StartFromConfiguration(string Configuration);

        /// <summary>
        /// Unlinks the subsystem.
        /// </summary>
        /// <returns>Result code</returns>
        ReturnCode Unlink();
    }
}
