using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.OpcUa.Api;
using System.ComponentModel;

/// <summary>
/// OpcUa client class namespace
/// </summary>
namespace RennoLix.KINGSTAR.OpcUa.Class
{
    /// <summary>
    /// Log command OpcUa implementation
    /// </summary>
    public class LogCommand : ILogCommand
    {
        /// <summary>
        /// Gets or sets the maximum amount of cycles
        /// </summary>
        /// <remarks>Default is 6000000</remarks>
		public static int MaxCycles = 6000000;
        /// <summary>
        /// The maximum amount of channels for a log command
        /// </summary>
        /// <remarks>Always 8</remarks>
		public static int MaxChannels = 8;
        private Base.Class.KsCommand command;
        private Api.Api api;
        private int lastRead;
        private int length;
        private int pointTick;
        /// <summary>
        /// Gets the channels being logged 
        /// </summary>
		public LogChannel[] Channels { get; private set; }
        /// <summary>
        /// Gets the current status of the log command
        /// </summary>
        public LogStatus Status
        {
            // The order of these checks matters. Done is reported only after _run has completed,
            // which happens once the final data has been copied. Until then the status stays
            // InProgress.
            get
            {
                if (command.Active)
                    return LogStatus.Logging;
                if (command.Busy)
                    return LogStatus.WaitingForTrigger;
                if (command.CommandAborted)
                    return LogStatus.Aborted;
                if (_run.Task.IsCompleted)
                    return LogStatus.Done;

                return LogStatus.Logging;
            }
        }
        /// <summary>
        /// The trigger time in UTC
        /// </summary>
        public DateTime TriggerUtcTime { get; private set; }
        /// <summary>
        /// The trigger time in local time
        /// </summary>
        public DateTime TriggerLocalTime { get; private set; }
        /// <summary>
        /// This is completed by the Done handler after the final ReadLogs call, so WaitAsync
        /// returns only once the channel data is filled.
        /// </summary>
        internal TaskCompletionSource<Object> _run = new TaskCompletionSource<object>();
        /// <summary>
        /// Gets then total cycles count of the log window duration 
        /// </summary>
        public int TotalCycles { get; private set; }
        /// <summary>
        /// Gets the current cycle of trigger plus post window
        /// </summary>
        public int CurrentCycle { get { return command.InSyncLatch; } }

        /// <summary>
        /// cycleTick is the length of one cycle in DateTime ticks. It is used to shift the trigger
        /// time whenever old points are dropped. The channel descriptions are copied, so later
        /// changes to the caller's array have no effect here.
        /// </summary>
        internal LogCommand(Base.Class.KsCommand cmd, Api.Api aPI, KsLogChannel[] chan, int totalcycles, int len, int cycleTick = 500)
        {
            command = cmd;
            api = aPI;
            Channels = new LogChannel[chan.Length];
            lastRead = -1;
            pointTick = cycleTick;
            for (int id = 0; id < chan.Length; id++)
                Channels[id] = new LogChannel(new KsLogChannel() { DataType = chan[id].DataType, Index = chan[id].Index, Offset = chan[id].Offset, Source = chan[id].Source, Variable = chan[id].Variable });
            TotalCycles = totalcycles;
            length = len;

            // When the command is already active, no Active change will be raised, so the trigger
            // time is fetched now. A read of 0 to 0 is used only to obtain the trigger time.
            if (command.Active)
            {
                var ret = api.ReadLogData(Channels.Length, 0, 0);
                TriggerUtcTime = ret.Value.TriggerUtcTime;
                TriggerLocalTime = ret.Value.TriggerLocalTime;
            }

            command.PropertyChanged += Command_PropertyChanged;
        }
        /// <summary>
        /// The server keeps log data in a ring of MaxCycles entries. EndPoint is the inclusive
        /// index of the last cycle to fetch, and lastRead is the last index already copied, with -1
        /// meaning none yet.
        /// </summary>
        private void ReadLogs(int EndPoint)
        {
            int remainingCycles = 0;
            int cycleOffset = 0;
            KsReturn<LogData> ret;

            // The ring has wrapped, so the tail is read first. Example: with MaxCycles 6000000,
            // lastRead 5999990 and EndPoint 20, cycles 5999991 to 5999999 (9 cycles) are read
            // here, then cycles 0 to 20 (21 cycles) are read below.
            if (EndPoint < lastRead)
            {
                remainingCycles = MaxCycles - lastRead - 1;
                cycleOffset = 0;

                while (remainingCycles > 0)
                {
                    // Each request fetches at most 50000 cycles.
                    int iCycles = Math.Min(remainingCycles, 50000);
                    ret = api.ReadLogData(Channels.Length, lastRead + cycleOffset + 1, lastRead + cycleOffset + iCycles);
                    if (ret.ErrorId != KsError.errNoError)
                        break;

                    // Each cycle takes 8 bytes per channel, and every channel receives one entry
                    // per cycle so the channel lists stay the same length.
                    for (int cycle = 0; cycle < ret.Value.Data[0].Length / 8; ++cycle)
                    {
                        // The local history is capped at MaxCycles. The oldest point is dropped
                        // from every channel, and the trigger time moves forward one cycle so it
                        // still matches the first point kept.
                        if (Channels[0]._pointsData.Count >= MaxCycles)
                        {
                            for (int id = 0; id < Channels.Length; ++id)
                            {
                                Channels[id]._pointsData.RemoveAt(0);
                            }
                            TriggerUtcTime = TriggerUtcTime.AddTicks(pointTick);
                            TriggerLocalTime = TriggerLocalTime.AddTicks(pointTick);
                        }
                        for (int id = 0; id < Channels.Length; ++id)
                        {
                            Channels[id]._pointsData.Add(new byte[8]);
                            Array.Copy(ret.Value.Data[id], cycle * 8, Channels[id]._pointsData[Channels[id]._pointsData.Count - 1], 0, 8);
                        }
                    }

                    remainingCycles -= iCycles;
                    cycleOffset += iCycles;
                }

                // Resetting to -1 makes the next read start at index 0.
                lastRead = -1;
            }

            // When EndPoint is 0 or less nothing is read here, but lastRead is still set to
            // EndPoint.
            if (EndPoint > 0)
            {
                remainingCycles = EndPoint - lastRead;
                cycleOffset = 0;

                while (remainingCycles > 0)
                {
                    int iCycles = Math.Min(remainingCycles, 50000);
                    ret = api.ReadLogData(Channels.Length, lastRead + cycleOffset + 1, lastRead + cycleOffset + iCycles);
                    if (ret.ErrorId != KsError.errNoError)
                        break;

                    for (int cycle = 0; cycle < ret.Value.Data[0].Length / 8; ++cycle)
                    {
                        if (Channels[0]._pointsData.Count >= MaxCycles)
                        {
                            for (int id = 0; id < Channels.Length; ++id)
                            {
                                Channels[id]._pointsData.RemoveAt(0);
                            }
                            TriggerUtcTime = TriggerUtcTime.AddTicks(pointTick);
                            TriggerLocalTime = TriggerLocalTime.AddTicks(pointTick);
                        }
                        for (int id = 0; id < Channels.Length; ++id)
                        {
                            Channels[id]._pointsData.Add(new byte[8]);
                            Array.Copy(ret.Value.Data[id], cycle * 8, Channels[id]._pointsData[Channels[id]._pointsData.Count - 1], 0, 8);
                        }
                    }

                    remainingCycles -= iCycles;
                    cycleOffset += iCycles;
                }
            }
            // This is set even if a read above stopped on an error, so the cycles that failed are
            // not requested again.
            lastRead = EndPoint;
        }

        private void Command_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Active" && command.Active == true)
            {
                var ret = api.ReadLogData(Channels.Length, 0, 0);
                TriggerUtcTime = ret.Value.TriggerUtcTime;
                TriggerLocalTime = ret.Value.TriggerLocalTime;
            }
            if (e.PropertyName == "Done" && command.Done == true)
            {
                foreach (var channel in Channels)
                {
                    if (channel._pointsData == null)
                        channel._pointsData = new List<byte[]>();
                }
                // InSyncLatch counts cycles, so the last index to read is one less than it.
                ReadLogs(((Base.Api.KsCommandStatus)command._status).InSyncLatch - 1);
                _run.TrySetResult(false);
            }
            // Cycles are read incrementally while the command runs only when len is 0. Otherwise
            // all data is read once, when the command reports Done.
            if (e.PropertyName == "InSyncLatch" && BitConverter.ToInt32(command._status.Value, 0) > 0 && length == 0)
            {
                foreach (var channel in Channels)
                {
                    if (channel._pointsData == null)
                        channel._pointsData = new List<byte[]>();
                }
                ReadLogs(command.InSyncLatch - 1);
            }
        }
        /// <summary>
        /// Sends a log command abort via OpcUa
        /// </summary>
        public void Abort()
        {
            command.Abort();
        }
        /// <summary>
        /// Waits until the logging command is done or aborted
        /// </summary>
        /// <param name="millisecondsTimeout">The amount of millisecond to wait</param>
        /// <param name="abortOnTimeout">If true send an abort in case of timeout</param>
        /// <returns>A task</returns>
        public async Task WaitAsync(int millisecondsTimeout, bool abortOnTimeout)
        {
            await command.WaitAsync(millisecondsTimeout, abortOnTimeout);
            if (command.Done)
                await _run.Task;
        }
        /// <summary>
        /// Waits until the logging command is done or aborted
        /// </summary>
        /// <returns>A task</returns>
        public async Task WaitAsync()
        {
            await command.WaitAsync();
            if (command.Done)
                await _run.Task;
        }
    }
    /// <summary>
    /// Subsystem OpcUa implementation
    /// </summary>
    public class Subsystem : BaseSubsystem
    {
        bool m_connected = false;
        /// <summary>
        /// Gets or sets the subsystem connection status
        /// </summary>
        public bool Connected
        {
            get { return m_connected; }
            private set
            {
                if (m_connected == value)
                    return;
                m_connected = value;
                OnPropertyChanged("Connected");
            }
        }
        /// <summary>
        /// Gets and sets the timeout, in milliseconds, for each operation
        /// </summary>
        public int OperationTimeout
        {
            get
            {
                return (aPI as Api.Api).SessionTimeout;
            }
            set
            {
                (aPI as Api.Api).SessionTimeout = value;
            }
        }
        /// <summary>
        /// Constructor of an KINGSTAR OPC communication subsystem
        /// </summary>
        /// <param name="idealProcessor"></param>
        /// <param name="instance">The subsystem instance to be created. Use value different of 0 to create more instances of Subsystem class in the same application</param>
        /// <param name="updateInterval">The update time interval for update state in milliseconds.</param>
        /// <param name="defaultCertificateLifeTimeInMonths">Define the certificate lifetime in months to be used to connect on OPC server (only applicable if the server use NET5_CLIENT_LIFETIME)</param>
        /// <param name="certificateRecreationThresholdInMonths">Define the lifetime threshold, in months, for the minimum time left to certificate being renovate (only applicable if the server use NET5_CLIENT_LIFETIME)</param>
        public Subsystem(int idealProcessor = 0, int instance = 0, int updateInterval = 500, ushort defaultCertificateLifeTimeInMonths = 120, ushort certificateRecreationThresholdInMonths = 60) : 
            this(null, idealProcessor, instance, updateInterval, defaultCertificateLifeTimeInMonths, certificateRecreationThresholdInMonths)
        { }
        string remotefile = "";
        /// <summary>
        /// Constructor of an KINGSTAR communication subsystem, with a configuration file
        /// </summary>
        /// <param name="configurationFile">Configuration path relative to local computer</param>
        /// <param name="idealProcessor"></param>
        /// <param name="instance">The subsystem instance to be created. Use value different of 0 to create more instances of Subsystem class in the same application</param>
        /// <param name="updateInterval">The update time interval for update state in milliseconds.</param>
        /// <param name="defaultCertificateLifeTimeInMonths">Define the certificate lifetime in months to be used to connect on OPC server (only applicable if the server use NET5_CLIENT_LIFETIME)</param>
        /// <param name="certificateRecreationThresholdInMonths">Define the lifetime threshold, in months, for the minimum time left to certificate being renovate (only applicable if the server use NET5_CLIENT_LIFETIME)</param>
        public Subsystem(string configurationFile, int idealProcessor = 0, int instance = 0, int updateInterval = 500, ushort defaultCertificateLifeTimeInMonths = 120, ushort certificateRecreationThresholdInMonths = 60) : 
            base(configurationFile, idealProcessor, instance, updateInterval)
        {
            aPI = new Api.Api(defaultCertificateLifeTimeInMonths, certificateRecreationThresholdInMonths);
            motion = new Api.Motion(aPI as Api.Api);
            (aPI as Api.Api).ConnectedChanged += () => { Connected = (aPI as Api.Api).Connected; };
            remotefile = configurationFile;
        }
        internal override bool IsConnected()
        {
            return (aPI as Api.Api).Connected;
        }
        /// <summary>
        /// Start a log command 
        /// </summary>
        /// <param name="Channels">A list of channels to log. Maximum of 8 channels</param>
        /// <param name="TriggerChannel">The the index of the channel to be used as a trigger channel. The value must be between 0 and (number of channels - 1).</param>
        /// <param name="TriggerValue">The trigger value. When the channel reach this value the logging starts</param>
        /// <param name="TriggerType">The trigger type</param>
        /// <param name="Duration">The logging duration in milliseconds.</param>
        /// <returns>The log command</returns>
        public override ILogCommand Log(KsLogChannel[] Channels, int TriggerChannel, double TriggerValue, KsLogTriggerType TriggerType, double Duration)
        {
            if (!aPI.SubsystemIsRunning().Value)
                throw new KsException("Subsystem not running", KsError.errSubsystemNotRunning);

            var ret = aPI.Log(Channels, TriggerChannel,
                 TriggerValue,
                 TriggerType,
                 Duration);
            
            if (ret.ErrorId != KsError.errNoError)
                throw new KsException("Logging failed", ret.ErrorId);

            // len is Duration divided by Cycle, truncated to an integer. The tick value is Cycle
            // multiplied by 10000000, which gives DateTime ticks if Cycle is in seconds. For
            // example, a Cycle of 0.001 gives 10000 ticks.
            return new LogCommand(new Base.Class.KsCommand(this, ret), aPI as Api.Api, Channels, ret.Value, (int)(Duration / Cycle), (int)(Cycle * 10000000));
        }
		/// <summary>
        /// Connect to a remote OPC UA server
        /// </summary>
        /// <param name="serverUrl">The server machine Ip address or DNS name</param>
        /// <param name="user">The user role</param>
        /// <param name="user_pasword">The user role password</param>
        /// <param name="port">The port to be connected</param>
        /// <param name="path">The URL path</param>
        /// <returns>A task</returns>
        public async Task Connect(string serverUrl, UserRole user, string user_pasword, int port = 62567, string path = "RennoLix/KINGSTAR/OpcUa/Server")
        {
            // The Anonymous and Hmi roles are rejected before any connection attempt is made.
            if (user == UserRole.Anonymous || user == UserRole.Hmi)
            {
                throw new KsException("User invalid", KsError.errOpcUserAccessDenied);
            }
            await (aPI as Api.Api).Connect(serverUrl, user, user_pasword, port, path);
            // Creation and configuration run on the thread pool. A KsException thrown here
            // propagates through the await, and in that case _initializing stays set.
            await Task.Run(() =>
            {
                KsError ret = aPI.Create(_instance, _idealProcessor);
                if (ret != KsError.errNoError)
                    throw new KsException("Create", ret);
                _initialized = aPI.SubsystemIsRunning().Value;
                LoadAndSetConfiguration(remotefile);
                // Guards against starting a second tick loop after a reconnect.
                if (!isRunningTickActionLoop)
                {
                    StartTickActionLoop();
                }
            }).ConfigureAwait(false);
            _initializing = false;
        }
        /// <summary>
        /// Closes the connection with the server
        /// </summary>
        public void Disconnect()
        {
            // The tick loop is cancelled before the session is closed.
            cancelTickAction.Cancel();
            (aPI as Api.Api).Disconnect();
        }
        protected override void CheckMailbox()
        {

        }
        /// <summary>
        /// If the file is not present locally, it is copied from the server using the same path. If
        /// that copy fails, the current configuration is kept without any error.
        /// </summary>
        protected override void LoadConfiguration(string configurationFile)
        {
            string remote_configuration_file = configurationFile;
            if (System.IO.File.Exists(remote_configuration_file) == false)
            {
                try
                {
                    var controller = new Management.Controller((aPI as Api.Api).m_configuration, (aPI as Api.Api).Session);

                    // A path with a backslash after its first character fetches the whole
                    // containing folder into a relative local folder named after the last folder
                    // segment. Example: "C:\cfg\proj\a.xml" copies "C:\cfg\proj" to "proj" and
                    // then loads "proj\a.xml".
                    if (configurationFile.LastIndexOf("\\") > 0)
                    {
                        // This substring keeps its leading backslash, so it can be appended
                        // directly to the folder name.
                        string fullFilename = configurationFile.Substring(configurationFile.LastIndexOf("\\"));
                        string folder = configurationFile.Substring(0, configurationFile.LastIndexOf("\\"));
                        if (folder.LastIndexOf("\\") > 0)
                        {
                            remote_configuration_file = folder.Substring(folder.LastIndexOf("\\") + 1);
                        }
                        else
                        {
                            remote_configuration_file = folder;
                        }
                        controller.FileManager.CopyFolderFromServer(folder, remote_configuration_file).Wait();
                        remote_configuration_file += fullFilename;
                    }
                    else
                    {
                        controller.FileManager.CopyFileFromServer(configurationFile, remote_configuration_file).Wait();
                    }
                }
                catch
                {
                    return;
                }
            }

            // This covers both a missing file after a copy attempt and a copy that produced no
            // file.
            if (System.IO.File.Exists(remote_configuration_file) == false)
            {
                return;
            }

            var data = ProjectLoader.SubsystemDataLoader.Load(remote_configuration_file);

            Cycle = data.Cycle;
            AutoRepair = data.AutoRepair;
            AutoRestart = data.AutoRestart;
            Dc = data.Dc;
            DcMasterShift = data.DcMasterShift;
            DcCheck = data.DcCheck;
            HotConnect = data.HotConnect;
            Redundancy = data.Redundancy;
            Access = data.Access;
            SynchronizedControlMode = data.SynchronizedControlMode;
            AxisInput = data.AxisInput;
            AxisOutput = data.AxisOutput;
            SecondEncoder = data.SecondEncoder;
            ServerLog = data.ServerLog;
            ActualVelocity = data.ActualVelocity;
            ActualTorque = data.ActualTorque;
            ActualCurrent = data.ActualCurrent;
            FollowingError = data.FollowingError;
            TorqueOffset = data.TorqueOffset;
            TouchProbe = data.TouchProbe;

            // One entry is created for each requested axis index. An index with no matching entry
            // keeps the default configuration, and SingleOrDefault throws if two entries share the
            // same index.
            ConfiguredAxes.Clear();
            for (int id = 0; id < data.RequestedAxisCount; ++id)
            {
                var config = new AxisConfiguration();
                var cnf = data.Axes.SingleOrDefault(e => e.Index == id);
                if (cnf != null)
                {
                    config.Resolution = (int)cnf.Resolution;
                    config.VendorId = cnf.VendorId;
                    config.ProductCode = cnf.ProductCode;
                    config.RevisionNumber = cnf.RevisionNumber;
                }

                ConfiguredAxes.Add(config);
            }

            ConfiguredIoModules.Clear();
            // Entries are filled the same way as axes: one per requested index, defaults where no
            // entry exists, and an exception on a duplicate index.
            for (int id = 0; id < data.RequestedIoCount; ++id)
            {
                var config = new IoConfiguration();
                var cnf = data.GalvoDor.SingleOrDefault(e => e.Index == id);
                if (cnf != null)
                {
                    config.InputLength = cnf.InputLength;
                    config.OutputLength = cnf.OutputLength;
                    config.VendorId = cnf.VendorId;
                    config.ProductCode = cnf.ProductCode;
                    config.RevisionNumber = cnf.RevisionNumber;
                }

                ConfiguredIoModules.Add(config);
            }
            // This stores the path that was requested, not the local copy that was actually
            // loaded.
            ConfigurationFile = configurationFile;
        }
    }
}
