using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.RTX64.Control;
using RennoLix.RTX64.RTAPI.Diagnostics;
using RennoLix.RTX64.RTAPI.IO;
using RennoLix.RTX64.RTAPI.Threading;
using System;
using System.IO;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.Local.Api
{
    /// <summary>
    /// The link to a runtime instance. Create starts the runtime (KSruntime.rtss, an RTSS process)
    /// when no runtime holds the instance's singleton mutex, then opens the instance's command
    /// memory, events and mutexes; Unlink closes them again and Destroy asks the runtime to end.
    /// Every RT object of instance N carries the suffix "_N" (none for instance 0).
    /// </summary>
    public partial class Api
    {
        /// <summary>Size of the runtime's shared memory (GetMemoryPointer, ReadMemory*/WriteMemory*).</summary>
        internal const int KsMemorySize = 1048576;

        /// <summary>How long Create waits for a runtime it started: 200 polls of 100 ms.</summary>
        internal const int RuntimeStartPolls = 200;

        /// <summary>
        /// The port of the management service the OPC UA server hosts for the local clients
        /// (net.tcp://localhost:port/KingstarService), next to the server's own port 62567; the server's
        /// configuration key may name another (ManagementServicePort).
        /// </summary>
        public static int GetManagementServicePortNumber()
        {
            return (int)(Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\RennoLix\KINGSTAR\Configuration", "ManagementServicePort", null) ?? 62568);
        }

        internal static string InstanceSuffix(int Instance)
        {
            return Instance > 0 ? "_" + Instance.ToString() : "";
        }

        /// <summary>The runtime's image: %KINGSTARDir%\bin\KSruntime.rtss.</summary>
        internal static string RuntimePath()
        {
            string dir = Environment.GetEnvironmentVariable("KINGSTARDir") ?? "";
            return Path.Combine(Path.Combine(dir, "bin"), "KSruntime.rtss");
        }

        /// <summary>True while a runtime holds the instance's singleton mutex.</summary>
        internal static bool RuntimeHoldsSingleton(int Instance)
        {
            RTMutex singleton = new RTMutex(false, "KsRuntimeSingleton" + InstanceSuffix(Instance));
            bool held = !singleton.WaitOne(10);
            if (!held)
                singleton.ReleaseMutex();
            singleton.Close();
            singleton.Dispose();
            return held;
        }

        /// <summary>
        /// Starts the runtime of an instance, when none runs yet, on the given processor; returns
        /// errNoError once the runtime holds its singleton mutex.
        /// </summary>
        internal static KsError StartRuntime(int Instance, int IdealProcessor)
        {
            Subsystem rtx = new Subsystem();
            bool started = rtx.State == SubsystemState.STARTED;
            rtx.Dispose();
            if (!started)
                return KsError.errSubsystemNotRunning;
            if (RuntimeHoldsSingleton(Instance))
                return KsError.errNoError;
            try
            {
                RTProcess.Start(RuntimePath(), Instance.ToString(), 1UL << IdealProcessor, (uint)IdealProcessor).Dispose();
            }
            catch (Exception)
            {
                return KsError.errSubsystemNotRunning;
            }
            for (int i = 0; i < RuntimeStartPolls; i++)
            {
                if (RuntimeHoldsSingleton(Instance))
                    return KsError.errNoError;
                Thread.Sleep(100);
            }
            return KsError.errTimeout;
        }

        /// <summary>
        /// Links this object to a runtime instance, starting the runtime first when it is not
        /// running. Returns errSubsystemNotRunning while the real-time subsystem is stopped.
        /// </summary>
        public KsError Create(int Instance, int IdealProcessor)
        {
            if (this.SubsystemIsRunningInt(false).Value)
            {
                if (this.instance == Instance)
                    return KsError.errNoError;
                this.Unlink();
            }
            KsError error = StartRuntime(Instance, IdealProcessor);
            if (error != KsError.errNoError)
                return error;

            this.instance = Instance;
            string n = InstanceSuffix(Instance);
            try
            {
                this.KsSingleton = new RTMutex(false, "KsRuntimeSingleton" + n);
                this.KsRunning = new RTEventWaitHandle(false, EventResetMode.ManualReset, "KsRunning" + n);
                this.KsDestroy = new RTEventWaitHandle(false, EventResetMode.ManualReset, "KsDestroy" + n);
                this.KsLicense = new RTEventWaitHandle(false, EventResetMode.ManualReset, "KsLicense" + n);
                this.CmdMutex = new RTMutex(false, "KsCmdMutex" + n);
                this.CmdReqEvt = new RTEventWaitHandle(false, EventResetMode.AutoReset, "KsCmdReqEvt" + n);
                this.CmdAckEvt = new RTEventWaitHandle(false, EventResetMode.AutoReset, "KsCmdAckEvt" + n);
                this.KsMemory = new RTSharedMemory(KsMemorySize, "KsMemory" + n);
                this.CmdMemory = new RTSharedMemory(this.APISMemSize, "KsCmdMemory" + n);
            }
            catch (Exception)
            {
                this.Unlink();
                return KsError.errSubsystemNotRunning;
            }

            // The runtime signals KsRunning once it serves the command memory.
            if (!this.KsRunning.WaitOne(RuntimeStartPolls * 100))
            {
                this.Unlink();
                return KsError.errTimeout;
            }

            SubsystemStatus status = new SubsystemStatus();
            if (this.GetStatus(status, null) == KsError.errNoError)
                this.RequestedState = status.RequestedState;

            this.ConnectManagementService();
            return KsError.errNoError;
        }

        public Task<KsError> CreateAsync(int Instance, int IdealProcessor)
        {
            return Task.Run(() => this.Create(Instance, IdealProcessor));
        }

        /// <summary>
        /// Asks the runtime of the linked instance to end (it then lets go of its singleton mutex),
        /// tells the other clients through the management service and unlinks.
        /// </summary>
        public KsError Destroy()
        {
            if (!this.SubsystemIsRunningInt(false).Value)
                return KsError.errSubsystemNotRunning;
            this.Destroying = true;
            this.KsDestroy.Set();
            try
            {
                if (this.serviceClient?.State == CommunicationState.Opened)
                    this.serviceClient.NotifyDestroy(this.instance);
            }
            catch (Exception)
            {
            }
            this.Unlink();
            this.Destroying = false;
            return KsError.errNoError;
        }

        public Task<KsError> DestroyAsync()
        {
            return Task.Run(() => this.Destroy());
        }

        /// <summary>Closes this object's handles to the runtime, which keeps running.</summary>
        public KsError Unlink()
        {
            lock (this)
            {
                foreach (var memory in this.VarMemories)
                    memory.Value.Close();
                this.VarMemories.Clear();
                this.LogMemory?.Close();
                this.LogMemory = null;
                this.CmdMemory?.Close();
                this.CmdMemory = null;
                this.KsMemory?.Close();
                this.KsMemory = null;
                foreach (RTWaitHandle handle in new RTWaitHandle[] { this.CmdReqEvt, this.CmdAckEvt, this.CmdMutex, this.KsSingleton, this.KsRunning, this.KsDestroy, this.KsLicense })
                    handle?.Close();
                this.CmdReqEvt = this.CmdAckEvt = null;
                this.CmdMutex = this.KsSingleton = null;
                this.KsRunning = this.KsDestroy = this.KsLicense = null;
            }
            return KsError.errNoError;
        }

        public KsCommandStatus Start()
        {
            MemoryOffset Offset = new MemoryOffset();
            return LockExecute<KsCommandStatus>(KsFunctions.fctStart,
                () => { },
                () => new KsCommandStatus(GetParam(Offset, (int)KsParamID.PARAM_RETCODE)),
                (ksErr) => new KsCommandStatus(ksErr));
        }

        /// <summary>Starts the bus from a configuration file: its path, ASCII, in 260 bytes.</summary>
        public KsCommandStatus StartFromConfiguration(string Configuration)
        {
            if (Configuration == null)
                return new KsCommandStatus(KsError.errNullParameter);
            if (Configuration.Length >= 260)
                return new KsCommandStatus(KsError.errWrongParameter);
            MemoryOffset Offset = new MemoryOffset();
            return LockExecute<KsCommandStatus>(KsFunctions.fctStartFromConfiguration,
                () =>
                {
                    byte[] path = new byte[260];
                    Encoding.ASCII.GetBytes(Configuration, 0, Configuration.Length, path, 0);
                    SetParam(Offset, path);
                },
                () => new KsCommandStatus(GetParam(Offset, (int)KsParamID.PARAM_RETCODE)),
                (ksErr) => new KsCommandStatus(ksErr));
        }

        public KsCommandStatus Stop()
        {
            MemoryOffset Offset = new MemoryOffset();
            return LockExecute<KsCommandStatus>(KsFunctions.fctStop,
                () => { },
                () => new KsCommandStatus(GetParam(Offset, (int)KsParamID.PARAM_RETCODE)),
                (ksErr) => new KsCommandStatus(ksErr));
        }

        public KsError ConfigureAxis(int Index, AxisDetails Details)
        {
            return this.ConfigureAxis(Index, Details, false, 0);
        }

        /// <summary>
        /// Registers with the OPC UA server's management service, which tells the clients of a
        /// runtime about destroyed instances and changed variable folders, and keeps the session
        /// alive with a heartbeat. Without the service the API works on, uninformed.
        /// </summary>
        private void ConnectManagementService()
        {
            if (this.serviceClient?.State == CommunicationState.Opened)
                return;
            try
            {
                this.channelFactory = new DuplexChannelFactory<IWcfServiceClient>(new InstanceContext(this), new NetTcpBinding(),
                    new EndpointAddress("net.tcp://localhost:" + GetManagementServicePortNumber() + "/KingstarService"));
                this.serviceClient = this.channelFactory.CreateChannel();
                this.serviceClient.Open();
                this.serviceClient.RegisterCallback();
                if (this.heartbeatTimer == null)
                {
                    this.heartbeatTimer = new System.Timers.Timer(30000);
                    this.heartbeatTimer.Elapsed += this.HeartbeatTimer_Elapsed;
                    this.heartbeatTimer.Start();
                }
            }
            catch (Exception)
            {
                this.serviceClient = null;
            }
        }
    }

    /// <summary>The client side of the management service's duplex channel.</summary>
    public interface IWcfServiceClient : IWcfService, IClientChannel
    {
    }
}
