/*
 * Exposes the RTX64 TCPIP stack configuration as properties that read and write one native
 * RTFW_TCPIP_CONFIGURATION structure. Every getter fetches the whole structure through
 * GetTCPIPInfo. Each setter checks subsystem state and range, then fetches the structure and
 * returns early if the field already holds the value; otherwise it writes the whole structure back
 * through SetTCPIPInfo and raises a property-changed notification. The Reset methods look up
 * product defaults through Product.GetConfigValues and assign them through those same setters, so
 * defaults pass the same checks. An instance ID, which may only be zero and may be set once, must
 * be in place before the registry path and device-name helpers are used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using RennoLix.RTX64;
using RennoLix.RTX64.RTFW;
using RennoLix.RTX64.Control;
using Microsoft.Win32;
using System.Diagnostics;
using RennoLix.RTX64.Utility;

namespace RennoLix.RTX64.Config
{
    /// <summary>
    /// This class represents configuration atributes of the RTX64 TCPIP stack
    /// for use and modification in a C# program.
    /// </summary>
    public class TCPIP : RTX64Object, IConfigTCPIP
    {
        /// <summary>
        /// Ceiling in bytes for the Memory setter, which takes kilobytes. UInt32.MaxValue is
        /// 4294967295, so the largest accepted Memory is 4294967295 / 1024 = 4194303.
        /// </summary>
        private const ulong MaxMem = UInt32.MaxValue;

        /// <summary>
        /// Registry value names for individual stack settings. Each string is the literal value
        /// name, so editing one changes which registry value it refers to.
        /// </summary>
        internal static readonly string RegValueAutoStart = "AutoStart";
        internal static readonly string RegValueIdealProcessor = "IdealProcessor";
        internal static readonly string RegValueMaxSockets = "MaxSockets";
        internal static readonly string RegValueMaxArpEntries = "MaxArpEntries";
        internal static readonly string RegValueMemory = "Memory";
        internal static readonly string RegValueRestartNeeded = "RestartNeeded";
        internal static readonly string RegValueStackMTU = "StackMTU";
        internal static readonly string RegValueTickInterval = "TickInterval";
        internal static readonly string RegValueTimerIdealProcessor = "TimerIdealProcessor";
        internal static readonly string RegValueTimerPriority = "TimerPriority";
        internal static readonly string RegValueVerbose = "Verbose";
        internal static readonly string RegValueIpFragmentTimeout = "IpFragmentTimeout";

        /// <summary>
        /// Wrapper method to get the TCPIP configuration info from RTX64.
        /// </summary>
        /// <param name="networkInfo">A local variable to retrieve the configuration into</param>
        internal void GetTCPIPInfo(out RTFW_TCPIP_CONFIGURATION networkInfo)
        {
            //marshal in an empty structure to initialize/allocate space for the info
            int size = Marshal.SizeOf<RTFW_TCPIP_CONFIGURATION>();
            // The buffer is unmanaged and sized to the marshalled structure. The finally block
            // frees it on both the success path and the exception path.
            IntPtr ptr = Marshal.AllocHGlobal(size);
            try
            {
                // A default structure is marshalled into the fresh buffer first, so the native
                // call receives initialized memory rather than whatever AllocHGlobal left there.
                RTFW_TCPIP_CONFIGURATION marshalObject = new RTFW_TCPIP_CONFIGURATION();
                Marshal.StructureToPtr(marshalObject, ptr, true);

                //Get the TCPIP information from the RTX64 system
                if (!RTFWNativeMethods.RtfwGetTCPIPConfiguration(ptr, 0))
                {
                    // GetLastWin32Error is read right after the failed native call, before any
                    // other call can overwrite the thread's last-error value.
                    int win32Error = Marshal.GetLastWin32Error();
                    string errorString = Utility.Utility.ErrorCodeToString((uint)win32Error);
                    // Frame 1 is the caller of this method, so the message names the property
                    // accessor that asked for the value, for example get_Memory.
                    StackTrace st = new StackTrace();
                    using (RTX64Win32Exception e = new RTX64Win32Exception("Error getting the value from " + st.GetFrame(1).GetMethod().Name + " in TCPIP.\n\n" + errorString, win32Error))
                    {
                        // Throwing here leaves networkInfo unassigned, which the compiler allows
                        // because the method exits by exception.
                        throw e;
                    }
                }
                //and marshal them back into the local variable
                Marshal.PtrToStructure(ptr, marshalObject);
                // The out parameter is set only after the native call has succeeded and the buffer
                // has been copied back.
                networkInfo = marshalObject;
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
        }

        /// <summary>
        /// Wrapper method to set the TCPIP configuration info into RTX64.
        /// </summary>
        /// <param name="networkInfo">The local variable that holds the configuration values to be set</param>
        internal void SetTCPIPInfo(RTFW_TCPIP_CONFIGURATION networkInfo)
        {
            //marshal the configuration values into unmanaged memory
            int size = Marshal.SizeOf<RTFW_TCPIP_CONFIGURATION>();
            // The buffer lifetime matches GetTCPIPInfo: it is allocated here and freed in finally,
            // whether or not the native set succeeds.
            IntPtr ptr = Marshal.AllocHGlobal(size);
            try
            {
                // false is passed because the buffer was just allocated and holds no earlier
                // structure whose contents would need releasing.
                Marshal.StructureToPtr(networkInfo, ptr, false);

                //Set the TCPIP information into the RTX64 system
                if (!RTFWNativeMethods.RtfwSetTCPIPConfiguration(ptr, 0))
                {
                    int win32Error = Marshal.GetLastWin32Error();
                    string errorString = Utility.Utility.ErrorCodeToString((uint)win32Error);
                    StackTrace st = new StackTrace();
                    // As in GetTCPIPInfo, frame 1 supplies the calling accessor's name, such as
                    // set_TickInterval, for the message.
                    using (RTX64Win32Exception e = new RTX64Win32Exception("Error setting the value for " + st.GetFrame(1).GetMethod().Name + " in TCPIP.\n\n" + errorString, win32Error))
                    {
                        throw e;
                    }
                }
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
        }

        /// <summary>
        /// Both locks are static, so they serialize device-name generation and instance-ID
        /// assignment across every TCPIP object in the process, not just within one object.
        /// </summary>
        static LockObject NextDeviceNameLock = new LockObject("NextDeviceNameLock");
        static LockObject SetInstanceIdLock = new LockObject("SetInstanceIdLock");
        /// <summary>
        /// A named mutex under the Global\ prefix is shared by processes on the machine, not only
        /// by threads in this one.
        /// </summary>
        static Mutex ModifyingNetworkLock = new Mutex(false, _NETWORK_MUTEX);
        const string _NETWORK_MUTEX = @"Global\RtNetworkMutex"; // used to serialize attempts to delete/add network interfaces
        const int _NETWORK_MUTEX_TIMEOUT = 2000;                // time in millis to wait for the above mutex to be acquired

        // The following are used to uniquely identify the name of a device.
        internal const string NetworkDeviceNameBase = "rtnd";

        // These values are cached for performance - it avoids roundtripping to the registry.
        private UInt32? instanceId = null;

        /// <summary>
        /// _isDisposed is only read and written inside lock(_disposeLock), so concurrent or
        /// repeated Dispose calls run the teardown once.
        /// </summary>
        bool _isDisposed = false;
        object _disposeLock = new object();

        /// <summary>
        /// The base object is named "Network". instanceId stays null until SetInstanceId runs.
        /// </summary>
        internal TCPIP()
            : base("Network")
        {

        }

        /// <summary>
        /// This is the finalizer path: the garbage collector runs Dispose(false) when Dispose was
        /// not called explicitly.
        /// </summary>
        ~TCPIP()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// This constructor chains to the parameterless one and then applies the ID, so passing
        /// anything but 0 makes construction throw.
        /// </summary>
        internal TCPIP(UInt32 instance) :
            this()
        {
            SetInstanceId(instance);
        }


        /// <summary>
        /// Set the instance ID of the RTX64 TCPIP stack that the class should manage
        /// </summary>
        /// <param name="instance">The value to use that uniquely identifies the TCPIP stack to manage</param>
        public void SetInstanceId(uint instance)
        {
            // The static lock makes the check-then-set atomic, so two threads cannot both see no
            // value and both assign one.
            lock (SetInstanceIdLock)
            {
                // The ID is write-once: a second call throws even when it passes the same value,
                // 0.
                if (instanceId.HasValue)
                {
                    throw new RTX64InvalidArgumentException("Attempt to set the instance ID of a Network object after it has already been set!", "instance");
                }

                // Only instance 0 is accepted; SetInstanceId(1) throws before anything is stored.
                if (instance != 0)
                {
                    throw new RTX64InvalidArgumentException("Attempt to set the instance ID of a Network object to a non-zero value!", "instance");
                }

                instanceId = instance;
            }
        }

        /// <summary>
        /// Returns true only when the service reports STARTED and the stack itself reports Started;
        /// if either check fails the result is false.
        /// </summary>
        public bool Started
        {
            get
            {
                // even if the subsystem is running, the TCPIP stack 
                // may not be started/initialized, so we are not really
                // leveraging the Control class' static method
                if (Subsystem.GetStateOfService() != SubsystemState.STARTED)
                {
                    return false;
                }

                return isTcpipStackInitialized();
            }
        }

        public uint Memory
        {
            get
            {
                RTFW_TCPIP_CONFIGURATION info;
                // Each read is a full round trip to the native configuration; this object caches
                // none of the values.
                GetTCPIPInfo(out info);
                return info.Memory;
            }
            set
            {
                // The setter refuses changes while the subsystem is starting or stopping, and this
                // check runs before any validation or native call.
                Subsystem.ThrowIfSubsystemStartingStopping();
                // Memory is in kilobytes, and values below 1024 are rejected. In the next check
                // the ulong cast keeps value * 1024 from wrapping in uint arithmetic: 4194304 *
                // 1024 = 4294967296 exceeds MaxMem and throws, while 4194303 passes.
                if (value < 1024)
                {
                    throw new RTX64Exception("Invalid value assigned to property Memory: value must be greater than or equal to 1024!");
                }
                else if ((ulong)value * 1024 > MaxMem)
                {
                    // The bound shown in the message is MaxMem divided by 1024 with integer
                    // division, so it reads 4194303.
                    ulong maxMem = MaxMem;
                    maxMem /= 1024;
                    throw new RTX64Exception(String.Format("Invalid value assigned to property Memory: must be less than or equal to {0} KB.", maxMem));
                }

                RTFW_TCPIP_CONFIGURATION info;
                GetTCPIPInfo(out info);
                // Returning on an unchanged value avoids a native write and a spurious
                // property-changed event. The other setters follow the same read, compare, write
                // pattern.
                if (info.Memory == value)
                {
                    return;
                }
                // Only the Memory field is changed; every other field is written back exactly as
                // it was just read.
                info.Memory = value;
                SetTCPIPInfo(info);
                OnNotifyPropertyChanged("Memory");
            }
        }

        public void ResetMemory()
        {
            object def, max, min;
            Product.GetConfigValues(Product.ConfigParameter.TCPIP_MEMORY, string.Empty, string.Empty, out def, out max, out min);
            // Unboxing with (uint) requires the default to be a boxed uint; any other boxed type
            // throws InvalidCastException. Assigning through the property applies its state and
            // range checks to the default.
            Memory = (uint)def;
        }

        public bool StartWithNAL
        {
            get
            {
                RTFW_TCPIP_CONFIGURATION info;
                GetTCPIPInfo(out info);
                return info.StartWithNAL;
            }
            set
            {
                RTFW_TCPIP_CONFIGURATION info;
                GetTCPIPInfo(out info);
                if (info.StartWithNAL == value)
                {
                    return;
                }
                info.StartWithNAL = value;
                SetTCPIPInfo(info);
                OnNotifyPropertyChanged("StartWithNAL");
            }
        }

        public void ResetStartWithNal()
        {
            object def, max, min;
            Product.GetConfigValues(Product.ConfigParameter.TCPIP_STARTWITHNAL, string.Empty, string.Empty, out def, out max, out min);
            // The default is unboxed as bool and assigned through StartWithNAL, which skips the
            // write when the value already matches.
            StartWithNAL = (bool)def;
        }

        public bool RestartNeeded
        {
            get
            {
                // just wraps up a call to the runtime in a class so the user will
                // have the convience of checking this value, but does not have to
                // call RtfwRestartRequired() directly.
                RTFW_RESTART_TYPE type = RTFW_RESTART_TYPE.RTRT_NONE;
                // The native result is not checked. type starts as RTRT_NONE, so if the call
                // leaves it unchanged the property reports false.
                RTFWNativeMethods.RtfwRestartRequired(ref type, 0);
                // Only a TCPIP-specific restart counts; any other restart type reported by the
                // runtime gives false.
                return type == RTFW_RESTART_TYPE.RTRT_TCPIP;
            }
        }

        public uint TickInterval
        {
            get
            {
                RTFW_TCPIP_CONFIGURATION info;
                GetTCPIPInfo(out info);
                return info.TickInterval;
            }
            set
            {
                Subsystem.ThrowIfSubsystemStartingStopping();

                // The accepted range is 1 through 1000 inclusive; 0 and 1001 both throw
                // RTX64Exception.
                if (value < 1 || value > 1000)
                {
                    throw new RTX64Exception("Invalid value assigned to property TickInterval: value must be in the range 1 to 1000!");
                }

                RTFW_TCPIP_CONFIGURATION info;
                GetTCPIPInfo(out info);
                if (info.TickInterval == value)
                {
                    return;
                }
                info.TickInterval = value;
                SetTCPIPInfo(info);
                OnNotifyPropertyChanged("TickInterval");
            }
        }

        public void ResetTickInterval()
        {
            object def, max, min;
            Product.GetConfigValues(Product.ConfigParameter.TCPIP_TICKINTERVAL, string.Empty, string.Empty, out def, out max, out min);
            TickInterval = (uint)def;
        }

        public uint MaxSockets
        {
            get
            {
                RTFW_TCPIP_CONFIGURATION info;
                GetTCPIPInfo(out info);
                return info.MaxSockets;
            }
            set
            {
                Subsystem.ThrowIfSubsystemStartingStopping();

                // The accepted range is 1 through 1024 inclusive. This check throws
                // RTX64InvalidPropertyValueException rather than the RTX64Exception used by Memory
                // and TickInterval.
                if (value < 1 || value > 1024)
                {
                    throw new RTX64InvalidPropertyValueException("Invalid value assigned to property MaxSockets: value must be in the range 1 to 1024!");
                }

                RTFW_TCPIP_CONFIGURATION info;
                GetTCPIPInfo(out info);
                if (info.MaxSockets == value)
                {
                    return;
                }
                info.MaxSockets = value;
                SetTCPIPInfo(info);
                OnNotifyPropertyChanged("MaxSockets");
            }
        }

        public void ResetMaxSockets()
        {
            object def, max, min;
            Product.GetConfigValues(Product.ConfigParameter.TCPIP_MAXSOCKETS, string.Empty, string.Empty, out def, out max, out min);
            MaxSockets = (uint)def;
        }

        public uint MaxArpEntries
        {
            get
            {
                RTFW_TCPIP_CONFIGURATION info;
                GetTCPIPInfo(out info);
                return info.MaxArpEntries;
            }
            set
            {
                Subsystem.ThrowIfSubsystemStartingStopping();

                // Only a lower bound of 1 is checked; any larger uint is passed to the native set.
                if (value < 1)
                {
                    throw new RTX64InvalidPropertyValueException("Invalid value assigned to property MaxArpEntries: value must be greater than 0!");
                }

                RTFW_TCPIP_CONFIGURATION info;
                GetTCPIPInfo(out info);
                if (info.MaxArpEntries == value)
                {
                    return;
                }
                info.MaxArpEntries = value;
                SetTCPIPInfo(info);
                OnNotifyPropertyChanged("MaxArpEntries");
            }
        }

        public void ResetMaxArpEntries()
        {
            object def, max, min;
            Product.GetConfigValues(Product.ConfigParameter.TCPIP_MAXARPENTRIES, string.Empty, string.Empty, out def, out max, out min);
            MaxArpEntries = (uint)def;
        }

        public uint IPReassemblyTimeout
        {
            get
            {
                RTFW_TCPIP_CONFIGURATION info;
                GetTCPIPInfo(out info);
                return info.IPReassemblyTimeout;
            }
            set
            {
                Subsystem.ThrowIfSubsystemStartingStopping();

                // The accepted range is 1 through 120 inclusive, which matches "less than 121" in
                // the message.
                if (value < 1 || value > 120)
                {
                    throw new RTX64InvalidPropertyValueException("Invalid value assigned to property IPReassemblyTimeout: value must be greater than 0 and less than 121!");
                }

                RTFW_TCPIP_CONFIGURATION info;
                GetTCPIPInfo(out info);
                if (info.IPReassemblyTimeout == value)
                {
                    return;
                }
                info.IPReassemblyTimeout = value;
                SetTCPIPInfo(info);
                OnNotifyPropertyChanged("IPReassemblyTimeout");
            }
        }

        public void ResetIpReassemblyTimeout()
        {
            object def, max, min;
            Product.GetConfigValues(Product.ConfigParameter.TCPIP_IPREASSEMBLYTIMEOUT, string.Empty, string.Empty, out def, out max, out min);
            IPReassemblyTimeout = (uint)def;
        }

        public uint TimerIdealProcessor
        {
            get
            {
                RTFW_TCPIP_CONFIGURATION info;
                GetTCPIPInfo(out info);
                return info.TimerIdealProcessor;
            }
            set
            {
                Subsystem.ThrowIfSubsystemStartingStopping();
                // 0 is passed through without processor validation. Any non-zero processor number
                // must first pass Subsystem.ValidateSubsystemProcessor.
                if (value != 0)
                {
                    Subsystem.ValidateSubsystemProcessor(value);
                }

                RTFW_TCPIP_CONFIGURATION info;
                GetTCPIPInfo(out info);
                if (info.TimerIdealProcessor == value)
                {
                    return;
                }
                info.TimerIdealProcessor = value;
                SetTCPIPInfo(info);
                OnNotifyPropertyChanged("TimerIdealProcessor");
            }
        }

        public void ResetTimerIdealProcessor()
        {
            object def, max, min;
            Product.GetConfigValues(Product.ConfigParameter.TCPIP_TIMERIDEALPROCESSOR, string.Empty, string.Empty, out def, out max, out min);
            TimerIdealProcessor = (uint)def;
        }

        public uint TimerPriority
        {
            get
            {
                RTFW_TCPIP_CONFIGURATION info;
                GetTCPIPInfo(out info);
                return info.TimerPriority;
            }
            set
            {
                Subsystem.ThrowIfSubsystemStartingStopping();

                // The property is unsigned, so the accepted range is 0 through 127; 128 throws.
                if (value > 127)
                {
                    throw new RTX64InvalidPropertyValueException("Invalid value assigned to property TimerPriority: value must be less than or equal to 127!");
                }

                RTFW_TCPIP_CONFIGURATION info;
                GetTCPIPInfo(out info);
                if (info.TimerPriority == value)
                {
                    return;
                }
                info.TimerPriority = value;
                SetTCPIPInfo(info);
                OnNotifyPropertyChanged("TimerPriority");
            }
        }

        public void ResetTimerPriority()
        {
            object def, max, min;
            Product.GetConfigValues(Product.ConfigParameter.TCPIP_TIMERPRIORITY, string.Empty, string.Empty, out def, out max, out min);
            TimerPriority = (uint)def;
        }

        public uint TimerExecutePriority
        {
            get
            {
                RTFW_TCPIP_CONFIGURATION info;
                GetTCPIPInfo(out info);
                return info.TimerExecutePriority;
            }
            set
            {
                Subsystem.ThrowIfSubsystemStartingStopping();

                object def;
                object max;
                object min;
                // The bounds come from the product configuration on each set rather than being
                // fixed in code, and both failing checks throw the same range message.
                Product.GetConfigValues(Product.ConfigParameter.TCPIP_TIMEREXECUTEPRIORITY, String.Empty, String.Empty, out def, out min, out max);
                if (value > (uint)max)
                {
                    throw new RTX64InvalidPropertyValueException(String.Format("Invalid value assigned to property TimerExecutePriority: value must be in the range {0} - {1} (inclusive)!", (uint)min, (uint)max));
                }
                else if (value < (uint)min)
                {
                    throw new RTX64InvalidPropertyValueException(String.Format("Invalid value assigned to property TimerExecutePriority: value must be in the range {0} - {1} (inclusive)!", (uint)min, (uint)max));
                }

                RTFW_TCPIP_CONFIGURATION info;
                GetTCPIPInfo(out info);
                if (info.TimerExecutePriority == value)
                {
                    return;
                }
                info.TimerExecutePriority = value;
                SetTCPIPInfo(info);
                OnNotifyPropertyChanged("TimerExecutePriority");
            }
        }

        public void ResetTimerExecutePriority()
        {
            object def, max, min;
            Product.GetConfigValues(Product.ConfigParameter.TCPIP_TIMEREXECUTEPRIORITY, string.Empty, string.Empty, out def, out max, out min);
            TimerExecutePriority = (uint)def;
        }

        public uint MaxConcurrency
        {
            get
            {
                RTFW_TCPIP_CONFIGURATION info;
                GetTCPIPInfo(out info);
                return info.MaxConcurrency;
            }
            set
            {
                // No range check is applied; once the subsystem-state check passes, any uint is
                // handed to the native set.
                Subsystem.ThrowIfSubsystemStartingStopping();

                RTFW_TCPIP_CONFIGURATION info;
                GetTCPIPInfo(out info);
                if (info.MaxConcurrency == value)
                {
                    return;
                }
                info.MaxConcurrency = value; 
                SetTCPIPInfo(info);
                OnNotifyPropertyChanged("MaxConcurrency");
            }
        }

        public void ResetMaxConcurrency()
        {
            object def, max, min;
            Product.GetConfigValues(Product.ConfigParameter.TCPIP_MAXCONCURRENCY, string.Empty, string.Empty, out def, out max, out min);
            MaxConcurrency = (uint)def;
        }

        public uint IdealProcessor
        {
            get
            {
                RTFW_TCPIP_CONFIGURATION info;
                GetTCPIPInfo(out info);
                return info.IdealProcessor;
            }
            set
            {
                Subsystem.ThrowIfSubsystemStartingStopping();

                // As with TimerIdealProcessor, 0 bypasses processor validation.
                if (value != 0)
                {
                    Subsystem.ValidateSubsystemProcessor(value);
                }

                RTFW_TCPIP_CONFIGURATION info;
                GetTCPIPInfo(out info);
                if (info.IdealProcessor == value)
                {
                    return;
                }
                info.IdealProcessor = value;
                SetTCPIPInfo(info);
                OnNotifyPropertyChanged("IdealProcessor");
            }
        }

        public void ResetIdealProcessor()
        {
            object def, max, min;
            Product.GetConfigValues(Product.ConfigParameter.TCPIP_IDEALPROCESSOR, string.Empty, string.Empty, out def, out max, out min);
            IdealProcessor = (uint)def;
        }

        /// <summary>
        /// Nine settings are reset in this order, each through its setter. If one throws, for
        /// example because the subsystem began starting, the settings reset before it keep their
        /// defaults and the rest are left untouched.
        /// </summary>
        public void Reset()
        {
            ResetMemory();
            ResetTickInterval();
            ResetMaxSockets();
            ResetTimerIdealProcessor();
            ResetTimerPriority();
            ResetIdealProcessor();
            ResetIpReassemblyTimeout();
            ResetMaxArpEntries();
            ResetMaxConcurrency();
        }

        #region private methods

        /// <summary>
        /// Accessor method to get the path to RTX64 TCPIP stack's registry key
        /// </summary>
        internal static string TcpipRegistryKeyPath
        {
            get
            {
                // The stack key sits directly under the product key path.
                return Product.ProductRegistryKeyPath + @"RtTCPIP\";
            }
        }

        /// <summary>
        /// Accessor method to get the path to the currently selected RTX64 TCPIP stack instance
        /// </summary>
        internal string StackInstanceRegistryKeyPath
        {
            get
            {
                // this object will not have a valid instanceId until SetInstanceId() 
                // is called on the object, so guard against that.
                if (!instanceId.HasValue)
                {
                    throw new RTX64Exception("Attempt to use a Network object without first calling SetInstanceId() on the object!");
                }

                // The {0,2:d2} format pads the ID to two digits, so instance 0 yields a path
                // ending in RtTCPIP\TCPIP00\.
                return string.Format(TcpipRegistryKeyPath + @"TCPIP{0,2:d2}\", instanceId);
            }
        }

        /// <summary>
        /// Method used to determine if the TCPIP stack is initialized.
        /// </summary>
        /// <returns>true or false depending upon whether the TCPIP stack is officially "initialized"</returns>
        internal static bool isTcpipStackInitialized()
        {
            // A Subsystem object is created on each call, and the using block disposes it even on
            // the early return.
            using (Subsystem control = new Subsystem())
            {
                UInt32 stack = 0;
                // Only ComponentStatus.Started yields true; every other status falls through to
                // false.
                if (control.GetTCPIPStatus(out stack) == ComponentStatus.Started)
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Helper function to loop through the possible network interfaces and compute timeout 
        /// when starting and restarting the tcpip stack.
        /// </summary>
        internal static int computeStackTimeout()
        {
            // The result starts at 30 and adds 10 for each non-virtual adapter. For two physical
            // adapters and one virtual one, the result is 30 + 10 + 10 = 50.
            int stackTimeout = 30;

            // Make sure we're only counting network adapters, not
            // virtual network adapters, added to the system.
            Network rtxNetwork = new Network();
            IEnumerable<IConfigNetworkInterface> interfaceList = rtxNetwork.GetAllNetworkInterfaces();
            foreach (IConfigNetworkInterface interfaceObject in interfaceList)
            {
                // String.Contains is case-sensitive, so only these two spellings mark a driver as
                // virtual; a driver spelled in any other casing is counted.
                if (interfaceObject.Driver.Contains("RtVirtualNic") == false &&
                    interfaceObject.Driver.Contains("rtvirtualnic") == false)
                {
                    stackTimeout += 10;
                }
            }

            return stackTimeout;
        }

        internal override void Dispose(bool disposing)
        {
            // Teardown runs at most once under _disposeLock. Both the explicit path and the
            // finalizer path go straight to the base class.
            lock (_disposeLock)
            {
                if (!_isDisposed)
                {
                    // no unmanaged resources, so nothing to do

                    base.Dispose(disposing);

                    _isDisposed = true;
                }
            }
        }

        internal static void SetRegistryACLs(string key)
        {
            // The two group accounts are qualified with this machine's name, and the third
            // identity is the well-known Everyone SID.
            var adminGroup = new System.Security.Principal.NTAccount(Environment.MachineName, "RTX64Administrators");
            var userGroup = new System.Security.Principal.NTAccount(Environment.MachineName, "RTX64Users");
            var everyone = new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null);

            bool done = false;
            // The start time limits how long the loop waits for the key to appear.
            var start = DateTime.Now;

            while (!done)
            {
                done = true;
                try
                {
                    // A null result means the key is not there yet, so the loop polls for it
                    // instead of failing at once.
                    using (Microsoft.Win32.RegistryKey rtxKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(key, true))
                    {
                        if (rtxKey == null)
                        {
                            // After 60 seconds of polling at 100 ms intervals, roughly 600
                            // attempts, the method gives up. This exception is raised inside the
                            // try, so the catch below wraps it once more.
                            if ((DateTime.Now - start).TotalSeconds > 60)
                            {
                                throw new RTX64Exception($"Failed to set Registry ACLs for key {key}  Reason: Timed out");
                            }
                            // done is set back to false so the while loop retries; continue leaves
                            // the using block, which handles a null key without error.
                            done = false;
                            Thread.Sleep(100);
                            continue;
                        }

                        // A fresh RegistrySecurity is built that holds only the three rules added
                        // below.
                        var rules = new System.Security.AccessControl.RegistrySecurity();

                        // The administrators group gets full control. The inheritance flags carry
                        // each rule down to subkeys and values.
                        var adminAc =
                            new System.Security.AccessControl.RegistryAccessRule(adminGroup.ToString(),
                                                                                 System.Security.AccessControl.RegistryRights.FullControl,
                                                                                 System.Security.AccessControl.InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit,
                                                                                 System.Security.AccessControl.PropagationFlags.None,
                                                                                 System.Security.AccessControl.AccessControlType.Allow);

                        // The users group and Everyone both get ExecuteKey, which in .NET has the
                        // same value as ReadKey, giving read-only access.
                        var userAc =
                            new System.Security.AccessControl.RegistryAccessRule(userGroup.ToString(),
                                                                                 System.Security.AccessControl.RegistryRights.ExecuteKey,
                                                                                 System.Security.AccessControl.InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit,
                                                                                 System.Security.AccessControl.PropagationFlags.None,
                                                                                 System.Security.AccessControl.AccessControlType.Allow);

                        var everyoneAc =
                            new System.Security.AccessControl.RegistryAccessRule(everyone,
                                                                                 System.Security.AccessControl.RegistryRights.ExecuteKey,
                                                                                 System.Security.AccessControl.InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit,
                                                                                 System.Security.AccessControl.PropagationFlags.None,
                                                                                 System.Security.AccessControl.AccessControlType.Allow);


                        rules.AddAccessRule(adminAc);
                        rules.AddAccessRule(userAc);
                        rules.AddAccessRule(everyoneAc);

                        // SetAccessControl writes the rules to the key, and Flush asks for the
                        // change to be committed to the registry before the method returns.
                        rtxKey.SetAccessControl(rules);
                        rtxKey.Flush();
                    }
                }
                catch (Exception e)
                {
                    // Any failure in the loop, including the timeout above, surfaces as an
                    // RTX64Exception that carries only the inner message text.
                    throw new RTX64Exception($"Failed to set Registry ACLs for key {key}  Reason: {e.Message}");
                }
            }
        }

        internal string NextDeviceName()
        {
            // The static lock keeps two callers in this process from scanning at the same time.
            // StackInstanceRegistryKeyPath, read below, throws if SetInstanceId has not run.
            lock (NextDeviceNameLock)
            {
                // The name has two parts,  the base name ("rtnd") and the 
                // instance counter.  This section will read through whatever is 
                // in the registry for an instance name, and will bump the counter
                // until it hits an instance name that has not already been created.

                int instanceCounter = 0;
                // length is an index into subkeys, not a length, and it restarts at 0 each time a
                // match bumps the counter.
                int length = 0;
                // The match string is the counter in plain decimal, without the two-digit padding
                // used in the returned name.
                string regDeviceNameMatch = instanceCounter.ToString();

                // Having what is stored in the registry for 'rtndXX', 
                // we will read each key looking for a match.
                // The probability here is almost certain that we 
                // will not have to read past 4 entries. (i.e. rtnd00-03)

                string[] subkeys = RTX64Registry.GetSubKeys(Microsoft.Win32.Registry.LocalMachine, this.StackInstanceRegistryKeyPath);

                if (subkeys.Length == 0)
                {
                    // With no subkeys, length is still 0, so the first name, rtnd00, is returned
                    // at once.
                    return string.Format("{0}{1:00}", NetworkDeviceNameBase, length);
                }
                while (length < subkeys.Length)
                {
                    // A subkey matches when its name ends with the counter string. With subkeys
                    // rtnd00 and rtnd01, counter 0 matches rtnd00 and becomes 1, and the scan
                    // restarts. rtnd01 then matches and the counter becomes 2. No subkey ends in
                    // "2", so the loop finishes.
                    if (subkeys[length].EndsWith(regDeviceNameMatch))
                    {
                        instanceCounter++;
                        regDeviceNameMatch = instanceCounter.ToString();

                        // start over at the beginning of the list
                        length = 0;
                    }
                    else
                    {
                        length++;
                    }
                }
                // For the example above this returns rtnd02. The {1:00} format pads counters below
                // 10 to two digits.
                return string.Format("{0}{1:00}", NetworkDeviceNameBase, instanceCounter);
            }
        }

        #endregion
    }
}
