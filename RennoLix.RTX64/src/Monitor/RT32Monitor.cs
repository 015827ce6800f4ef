/*
 * Declares the monitoring-side types: enums for wait results, marker kinds, bus interface types,
 * memory caching, object types, status flags, event kinds and clocks, plus the IMonitorSubsystem
 * contract. The contract groups its operations into subsystem start/stop and enable/disable,
 * enabling and disabling of events per list, per kind or in bulk, trigger handling for built-in
 * and custom events, and configuration properties that each have a matching Reset method. Many
 * members take a persistence flag, and the count and component getters take one as well. Event
 * kinds pass through the contract as MF_EVENT_KIND values and arrays, and triggers pass as
 * Subsystem.TriggerKinds.
 */
using System;
using System.Runtime.InteropServices;
using RennoLix.RTX64.RTAPI;

namespace RennoLix.RTX64.Monitor
{
    //***********************************************************************
    //    Enums
    //***********************************************************************

    /// <summary>
    /// Monitor SDK native enumerations and constants
    /// </summary>
    internal enum WAIT_OBJECT_RETURN : int
    {
        WAIT_OBJECT_0 = 0,
        WAIT_ABANDONED = 0x80,
        WAIT_TIMEOUT = 0x102,
        /// <summary>
        /// A failed Win32 wait returns 0xFFFFFFFF, which this int-backed enum holds as -1; the
        /// other three members carry the Win32 wait codes unchanged.
        /// </summary>
        WAIT_FAILED = -1
    }

    /// <summary>
    /// Kinds of monitoring marker, int-backed so a value crosses to native code as a 32-bit
    /// integer.
    /// </summary>
    public enum MonitorMarkerKind : int
    {
        MARKER_KIND_UNKNOWN = 0,
        MARKER_KIND_MONITORING_STARTED = 1,
        MARKER_KIND_MONITORING_STOPPED = 2,
        MARKER_KIND_START_FILE = 3,
        MARKER_KIND_END_FILE = 4,
        MARKER_KIND_LOG_FILE_FULL = 5,
        MARKER_KIND_MONITORING_PAUSED = 6,
        MARKER_KIND_MONITORING_RESUMED = 7,
        /// <summary>
        /// One above the last real kind (7), so a check such as kind &lt; MARKER_KIND_MAX accepts
        /// exactly the kinds 0 through 7.
        /// </summary>
        MARKER_KIND_MAX = 8
    }

    public enum INTERFACE_TYPE : int
    {
        /// <summary>
        /// At -1 it sits below every real bus type, so it cannot be confused with Internal, which
        /// is also the value an unset field of this type holds.
        /// </summary>
        InterfaceTypeUndefined = -1,
        Internal = 0,
        Isa = 1,
        Eisa = 2,
        MicroChannel = 3,
        TurboChannel = 4,
        PCIBus = 5,
        VMEBus = 6,
        NuBus = 7,
        PCMCIABus = 8,
        CBus = 9,
        MPIBus = 10,
        MPSABus = 11,
        ProcessorInternal = 12,
        InternalPowerBus = 13,
        PNPISABus = 14,
        /// <summary>
        /// One past PNPISABus (14), usable as an exclusive upper bound on the bus types.
        /// </summary>
        MaximumInterfaceType = 15
    }

    /// <summary>
    /// Int-backed, so a value marshals as a 32-bit integer; an unset field of this type reads as
    /// MmNonCached.
    /// </summary>
    public enum MEMORY_CACHING_TYPE : int
    {
        MmNonCached = 0,
        MmCached = 1,
        MmWriteCombined = 2
    }

    public enum ObjectType : int
    {
        /// <summary>
        /// Zero-valued, so a newly created field or array element of this type reads as
        /// OT_UNDEFINED until it is assigned.
        /// </summary>
        OT_UNDEFINED = 0,
        OT_PROCESS = 1,
        OT_THREAD = 2,
        OT_EVENT = 3,
        OT_SEMAPHORE = 4,
        OT_MUTEX = 5,
        OT_SHAREDMEMORY = 6,
        OT_TIMER = 7,
        OT_INTERRUPT = 8,
        OT_SHUTDOWN = 9,
        OT_FILE = 10,
        OT_ATTACHMENT = 11,
        OT_LIBRARY = 12,
        OT_PROCLIB = 13,
        OT_WAITABLETIMER = 14,
        OT_PCISLOT = 15,
        OT_NMIHANDLER = 16
    }

    /// <summary>
    /// Bits are read together from one status word: for example 5 means MonitorStarted |
    /// MonitorAutoStart, and (status &amp; StatusFlags.MonitorPaused) != 0 tests a single state
    /// without touching the others; a word of 0 has no named member.
    /// </summary>
    [Flags]
    internal enum StatusFlags : int
    {
        MonitorStarted = 1,
        MonitorEnabled = 2,
        MonitorAutoStart = 4,
        MonitorAutoEnable = 8,
        MonitorPaused = 16
    }

    /// <summary>
    /// Event kinds fall into two blocks: consecutive values 0 through 106 below MF_EVENT_KIND_MAX,
    /// and consecutive values 1000 through 1060; only the first block fits an array sized by
    /// MF_EVENT_KIND_MAX.
    /// </summary>
    public enum MF_EVENT_KIND : int
    {
        MF_EVENT_KIND_RESERVED = 0,
        MF_EVENT_KIND_BUGCHECK_RTSS_RESERVED = 1,
        MF_EVENT_KIND_CONTEXTSWITCH = 2,
        MF_EVENT_KIND_CONTIGUOUS_MEMORY_ALLOC = 3,
        MF_EVENT_KIND_CONTIGUOUS_MEMORY_ALLOC_FAIL = 4,
        MF_EVENT_KIND_CONTIGUOUS_MEMORY_ALLOC_SPECIFY_CACHE = 5,
        MF_EVENT_KIND_CONTIGUOUS_MEMORY_ALLOC_SPECIFY_CACHE_FAIL = 6,
        MF_EVENT_KIND_CONTIGUOUS_MEMORY_FREE = 7,
        MF_EVENT_KIND_CRITICAL_SECTION_DELETE = 8,
        MF_EVENT_KIND_CRITICAL_SECTION_ENTER = 9,
        MF_EVENT_KIND_CRITICAL_SECTION_INIT = 10,
        MF_EVENT_KIND_CRITICAL_SECTION_LEAVE = 11,
        MF_EVENT_KIND_CUSTOM = 12,
        MF_EVENT_KIND_DATALOST = 13,
        MF_EVENT_KIND_EVENT_CREATE = 14,
        MF_EVENT_KIND_EVENT_DESTROY = 15,
        MF_EVENT_KIND_EVENT_OPEN = 16,
        MF_EVENT_KIND_EXCEPTION_INTERRUPT = 17,
        MF_EVENT_KIND_FAST_SEMAPHORE_ACQUIRE = 18,
        MF_EVENT_KIND_FAST_SEMAPHORE_INIT = 19,
        MF_EVENT_KIND_FAST_SEMAPHORE_RELEASE = 20,
        MF_EVENT_KIND_FAST_SEMAPHORE_RELEASE_ALL = 21,
        MF_EVENT_KIND_HANDLE_CLOSE = 22,
        MF_EVENT_KIND_HEAP_ALLOC = 23,
        MF_EVENT_KIND_HEAP_ALLOC_FAIL = 24,
        MF_EVENT_KIND_HEAP_CREATE = 25,
        MF_EVENT_KIND_HEAP_DESTROY = 26,
        MF_EVENT_KIND_HEAP_FREE = 27,
        MF_EVENT_KIND_IDEAL_PROCESSOR_SET = 28,
        MF_EVENT_KIND_INTERRUPT_LINEBASED_ATTACH = 29,
        MF_EVENT_KIND_INTERRUPT_LINEBASED_RELEASE = 30,
        MF_EVENT_KIND_INTERRUPT_MESSAGEBASED_ATTACH = 31,
        MF_EVENT_KIND_INTERRUPT_MESSAGEBASED_RELEASE = 32,
        MF_EVENT_KIND_IST_HANDLER = 33,
        MF_EVENT_KIND_LOCAL_MEMORY_ALLOC = 34,
        MF_EVENT_KIND_LOCAL_MEMORY_ALLOC_FAIL = 35,
        MF_EVENT_KIND_LOCAL_MEMORY_EXPAND = 36,
        MF_EVENT_KIND_LOCAL_MEMORY_FREE = 37,
        MF_EVENT_KIND_LOCAL_MEMORY_SHRINK = 38,
        MF_EVENT_KIND_MARKER = 39,
        MF_EVENT_KIND_MEMORY_MAP = 40,
        MF_EVENT_KIND_MEMORY_UNMAP = 41,
        MF_EVENT_KIND_MODULE_LOAD = 42,
        MF_EVENT_KIND_MODULE_UNLOAD = 43,
        MF_EVENT_KIND_MUTEX_CREATE = 44,
        MF_EVENT_KIND_MUTEX_DESTROY = 45,
        MF_EVENT_KIND_MUTEX_OPEN = 46,
        MF_EVENT_KIND_MUTEX_RELEASE = 47,
        MF_EVENT_KIND_PRIORITY_DEMOTION = 48,
        MF_EVENT_KIND_PRIORITY_PROMOTION = 49,
        MF_EVENT_KIND_PROCESS_AFFINITY_MASK_SET = 50,
        MF_EVENT_KIND_PROCESS_CREATE = 51,
        MF_EVENT_KIND_PROCESS_DESTROY = 52,
        MF_EVENT_KIND_PROCESS_OPEN = 53,
        MF_EVENT_KIND_EVENT_PULSE = 54,
        MF_EVENT_KIND_EVENT_RESET = 55,
        MF_EVENT_KIND_THREAD_RESUME = 56,
        MF_EVENT_KIND_SEMAPHORE_CREATE = 57,
        MF_EVENT_KIND_SEMAPHORE_DESTROY = 58,
        MF_EVENT_KIND_SEMAPHORE_OPEN = 59,
        MF_EVENT_KIND_SEMAPHORE_RELEASE = 60,
        MF_EVENT_KIND_EVENT_SET = 61,
        MF_EVENT_KIND_UNHANDLED_EXCEPTION_FILTER_SET = 62,
        MF_EVENT_KIND_SHARED_MEMORY_CREATE = 63,
        MF_EVENT_KIND_SHARED_MEMORY_DESTROY = 64,
        MF_EVENT_KIND_SHARED_MEMORY_OPEN = 65,

        /// <summary>
        /// Kept at 66 so the numbers after it do not shift; any use of it raises an obsolete
        /// warning at build time.
        /// </summary>
        [Obsolete]
        MF_EVENT_KIND_SHUTDOWN_HANDLER_CALL = 66,

        MF_EVENT_KIND_SHUTDOWN_HANDLER_CREATE = 67,
        MF_EVENT_KIND_SHUTDOWN_HANDLER_DESTROY = 68,
        MF_EVENT_KIND_SUBSYSTEM_STOP = 69,
        MF_EVENT_KIND_THREAD_SUSPEND = 70,
        MF_EVENT_KIND_THREAD_AFFINITY_MASK_SET = 71,
        MF_EVENT_KIND_THREAD_CREATE = 72,
        MF_EVENT_KIND_THREAD_DESTROY = 73,
        MF_EVENT_KIND_THREAD_PRIORITY_SET = 74,
        MF_EVENT_KIND_THREAD_QUANTUM_SET = 75,
        MF_EVENT_KIND_THREAD_SLEEP = 76,
        MF_EVENT_KIND_TIMER_CANCEL = 77,
        MF_EVENT_KIND_TIMER_CREATE = 78,
        MF_EVENT_KIND_TIMER_DESTROY = 79,
        MF_EVENT_KIND_TIMER_EXPIRATION = 80,
        MF_EVENT_KIND_TIMER_SET = 81,
        MF_EVENT_KIND_TIME_QUANTUM_EXPIRE = 82,
        MF_EVENT_KIND_TLS_ALLOC = 83,
        MF_EVENT_KIND_TLS_FREE = 84,
        MF_EVENT_KIND_UNHANDLED_EXCEPTION_FILTER_CALL = 85,
        MF_EVENT_KIND_WFMOEX_RETURN = 86,
        MF_EVENT_KIND_WFMOEX_WAIT = 87,
        MF_EVENT_KIND_WFSOEX_RETURN = 88,
        MF_EVENT_KIND_WFSOEX_WAIT = 89,
        MF_EVENT_KIND_WINDOWS_MEMORY_ALLOC = 90,
        MF_EVENT_KIND_WINDOWS_MEMORY_ALLOC_FAIL = 91,
        MF_EVENT_KIND_WINDOWS_MEMORY_FREE = 92,
        MF_EVENT_KIND_WINDOWS_MEMORY_FREE_FAIL = 93,
        MF_EVENT_KIND_TLS_FREE_FAIL = 94,
        MF_EVENT_KIND_HEAP_FREE_FAIL = 95,
        MF_EVENT_KIND_CONTIGUOUS_MEMORY_FREE_FAIL = 96,
        MF_EVENT_KIND_LOCAL_MEMORY_FREE_FAIL = 97,
        MF_EVENT_KIND_FILE_CREATE = 98,
        MF_EVENT_KIND_FILE_DESTROY = 99,
        MF_EVENT_KIND_SRI_TO_WINDOWS = 100,
        MF_EVENT_KIND_SRI_TO_WINDOWS_RETURN = 101,
        MF_EVENT_KIND_THREAD_TERMINATE = 102,
        MF_EVENT_KIND_THREAD_OPEN = 103,
        MF_EVENT_KIND_CLOS_SET = 104,

        MF_EVENT_KIND_WATCHDOG_RESET = 105,
        MF_EVENT_KIND_HEAP_REALLOC = 106,

        /// <summary>
        /// One past MF_EVENT_KIND_HEAP_REALLOC (106), so an array of MF_EVENT_KIND_MAX entries has
        /// a slot for each kind in the first block.
        /// </summary>
        MF_EVENT_KIND_MAX = 107,

        /// <summary>
        /// Kinds that the Control Panel's monitoring page lists from another runtime version. They lie past
        /// MF_EVENT_KIND_MAX, so this runtime refuses them (RT_ERROR_UNKNOWN_MONITORING_EVENT).
        /// </summary>
        MF_EVENT_KIND_MONITOR = 1000,
        /// <summary>
        /// Values from here rise by one with no gaps up to 1060.
        /// </summary>
        MF_EVENT_KIND_CRITICAL_SECTION_ACQUIRE = 1001,
        MF_EVENT_KIND_CRITICAL_SECTION_TRY_ACQUIRE = 1002,
        MF_EVENT_KIND_EVENT_UNTRIGGER = 1003,
        MF_EVENT_KIND_EVENT_GLOBAL_PULSE = 1004,
        MF_EVENT_KIND_CRT_EXCEPTION = 1005,
        MF_EVENT_KIND_STRUCTURED_EXCEPTION = 1006,
        MF_EVENT_KIND_TIMEOUT = 1007,
        MF_EVENT_KIND_FAST_SEMAPHORE_ATTEMPT = 1008,
        MF_EVENT_KIND_OBJECT_DELETE = 1009,
        MF_EVENT_KIND_OBJECT_IDENTIFY = 1010,
        MF_EVENT_KIND_OBJECT_OPEN = 1011,
        MF_EVENT_KIND_OBJECT_CREATE = 1012,
        MF_EVENT_KIND_OBJECT_DUPLICATE = 1013,
        MF_EVENT_KIND_OBJECT_REOPEN = 1014,
        MF_EVENT_KIND_RT_EXIT = 1015,
        MF_EVENT_KIND_RT_SYNC = 1016,
        MF_EVENT_KIND_SUBSYSTEM_INITIALIZE = 1017,
        MF_EVENT_KIND_PROCESS_EXIT = 1018,
        MF_EVENT_KIND_USERNAME = 1019,
        MF_EVENT_KIND_INTERRUPT_ATTACH_ISR = 1020,
        MF_EVENT_KIND_INTERRUPT_ATTACH_ISR_THREAD = 1021,
        MF_EVENT_KIND_INTERRUPT_CONNECT = 1022,
        MF_EVENT_KIND_INTERRUPT_DETACH = 1023,
        MF_EVENT_KIND_INTERRUPT_DISCONNECT = 1024,
        MF_EVENT_KIND_MEM_ALLOC = 1025,
        MF_EVENT_KIND_MEM_ALLOC_DMA = 1026,
        MF_EVENT_KIND_MEM_ALLOC_IO_PORT = 1027,
        MF_EVENT_KIND_MEM_ALLOC_PARTITION = 1028,
        MF_EVENT_KIND_MEM_ALLOC_MTB = 1029,
        MF_EVENT_KIND_MEM_CREATE = 1030,
        MF_EVENT_KIND_MEM_DELETE = 1031,
        MF_EVENT_KIND_MEM_DESTROY_PARTITION = 1032,
        MF_EVENT_KIND_MEM_FREE = 1033,
        MF_EVENT_KIND_MEM_FREE_MTB = 1034,
        MF_EVENT_KIND_MEM_FREE_PARTITION = 1035,
        MF_EVENT_KIND_MEM_REALLOC_PARTITION = 1036,
        MF_EVENT_KIND_MEM_SHM_ALLOC = 1037,
        MF_EVENT_KIND_MEM_SHM_FREE = 1038,
        MF_EVENT_KIND_MUTEX_LOCK = 1039,
        MF_EVENT_KIND_MUTEX_TRY_LOCK = 1040,
        MF_EVENT_KIND_MUTEX_UNLOCK_ALL = 1041,
        MF_EVENT_KIND_PROCESS_GET_ID = 1042,
        MF_EVENT_KIND_PROCESS_KILL = 1043,
        MF_EVENT_KIND_THREAD_ENTER = 1044,
        MF_EVENT_KIND_THREAD_CHANGE_PERIOD = 1045,
        MF_EVENT_KIND_THREAD_CURRENT_TIME = 1046,
        MF_EVENT_KIND_THREAD_EXIT = 1047,
        MF_EVENT_KIND_THREAD_DELAY_UNTIL = 1048,
        MF_EVENT_KIND_THREAD_DELAY_CYCLICALLY_UNTIL = 1049,
        MF_EVENT_KIND_THREAD_MIGRATE_TO_REMOTE = 1050,
        MF_EVENT_KIND_THREAD_SLEEP_UNTIL = 1051,
        MF_EVENT_KIND_THREAD_SET_PERIOD = 1052,
        MF_EVENT_KIND_THREAD_YIELD = 1053,
        MF_EVENT_KIND_THREAD_RAISE_EXCEPTION = 1054,
        MF_EVENT_KIND_SEMAPHORE_ACQUIRE = 1055,
        MF_EVENT_KIND_SEMAPHORE_SET_RAW_PROPERTIES = 1056,
        MF_EVENT_KIND_SEMAPHORE_TRY_ACQUIRE = 1057,
        MF_EVENT_KIND_SHARED_MEMORY_CLOSE = 1058,
        MF_EVENT_KIND_SHARED_MEMORY_MAP = 1059,
        MF_EVENT_KIND_TIMER_CLOCK_GET_TIME = 1060
    }

    /// <summary>
    /// Monitor SDK definition to avoid reliance on RtssMonitorBus.RtssMonitor
    /// </summary>
    [Flags]
    internal enum _MonitorEventFlags
    {
        /// <summary>
        /// None is zero, so HasFlag(MonitorEventFlagNone) is true for every value; test the NoName
        /// bit with (flags &amp; MonitorEventFlagNoName) != 0 instead.
        /// </summary>
        MonitorEventFlagNone = 0x0,
        MonitorEventFlagNoName = 0x1,
    }


    /// <summary>
    /// Callers work through this contract with MF_EVENT_KIND values, Subsystem.TriggerKinds arrays
    /// and Subsystem.MonitorComponent masks; no behaviour is defined here, only the shapes of the
    /// calls.
    /// </summary>
    public interface IMonitorSubsystem
    {

        void Start();

        void Stop();

        void Enable();

        void Disable();

        uint DeleteAllSessions();

        Subsystem.MonitorState State { get; }

        ulong MTBMaximumSize { get; }

        /// <summary>
        /// Three overload shapes: an array of kinds, a single kind, or no list at all; each takes
        /// IsPersistent and returns an MF_EVENT_KIND array.
        /// </summary>
        MF_EVENT_KIND[] DisableMonitorEvents(MF_EVENT_KIND[] monitorEventList, bool IsPersistent);

        MF_EVENT_KIND[] DisableMonitorEvents(MF_EVENT_KIND monitorEvent, bool IsPersistent);

        MF_EVENT_KIND[] DisableMonitorEvents(bool IsPersistent);

        /// <summary>
        /// Mirrors DisableMonitorEvents overload for overload, so the same arguments can be passed
        /// to either.
        /// </summary>
        MF_EVENT_KIND[] EnableMonitorEvents(MF_EVENT_KIND[] monitorEventList, bool IsPersistent);

        MF_EVENT_KIND[] EnableMonitorEvents(MF_EVENT_KIND monitorEvent, bool IsPersistent);

        MF_EVENT_KIND[] EnableMonitorEvents(bool IsPersistent);

        /// <summary>
        /// The parameter is spelled persistant here but isPersistent or IsPersistent elsewhere; a
        /// named argument in a call must use this exact spelling.
        /// </summary>
        MF_EVENT_KIND[] GetMonitorEvents(bool persistant);


        /// <summary>
        /// Triggers are set either for one kind with a single TriggerKinds value or for a whole
        /// table with an array; ResetTriggers has the same two shapes and GetTriggers returns an
        /// array.
        /// </summary>
        void SetTriggers(MF_EVENT_KIND eventKind, Subsystem.TriggerKinds triggers);

        void SetTriggers(Subsystem.TriggerKinds[] triggers);

        void ResetTriggers(MF_EVENT_KIND eventKind, Subsystem.TriggerKinds triggers);

        void ResetTriggers(Subsystem.TriggerKinds[] triggers);

        void ResetAllTriggers();

        Subsystem.TriggerKinds[] GetTriggers();


        /// <summary>
        /// Custom event triggers have their own set, reset and get trio, separate from the
        /// MF_EVENT_KIND-based trigger methods.
        /// </summary>
        void SetTriggersForCustomEvents(Subsystem.TriggerKinds[] customEventIDTriggers);

        void ResetTriggersForCustomEvents(Subsystem.TriggerKinds[] customEventIDTriggers);

        Subsystem.TriggerKinds[] GetTriggersForCustomEvents();

        /// <summary>
        /// The enable argument applies to every component in the componentsToToggle mask, so one
        /// method serves both directions; GetEnabledComponents returns a mask of the same type.
        /// </summary>
        void EnableComponents(Subsystem.MonitorComponent componentsToToggle, bool enable, bool IsPersistent);

        /// <summary>
        /// The settable properties from here on pair with Reset methods: ResetMTBSize,
        /// ResetAutoStart, ResetAutoEnable, ResetLogSizeMax, ResetMaximumFolderSize, ResetLogFolder
        /// and ResetAutoRotateLogFiles.
        /// </summary>
        ulong MTBSize { get; set; }

        bool AutoStart { get; set; }

        bool AutoEnable { get; set; }
        void ResetAutoEnable();

        ulong LogSizeMax { get; set; }
        void ResetLogSizeMax();

        uint MaximumFolderSize { get; set; } // In Megabytes

        string LogFolder { get; set; }

        bool AutoRotateLogFiles { get; set; }

        /// <summary>
        /// Takes a single folder path and returns bool, whereas DeleteAllSessions takes nothing and
        /// returns a uint.
        /// </summary>
        bool DeleteSession(string FolderPath);

        void ResetAutoRotateLogFiles();

        void ResetMTBSize();

        void ResetAutoStart();

        void ResetMaximumFolderSize();

        void ResetLogFolder();

        void ResetEvents();

        /// <summary>
        /// Both this setter and GetPreTriggerEventsToSave take an isPersistent flag, as do
        /// GetMaxEventsInSession and SetMaxEventsInSession.
        /// </summary>
        void SetPreTriggerEventsToSave(uint count, bool isPersistent);

        UInt32 GetPreTriggerEventsToSave(bool isPersistent);

        /// <summary>
        /// Resets all properties in one call, next to the per-property Reset methods.
        /// </summary>
        void ResetAllMonitorProperties();
        UInt32 GetMaxEventsInSession(bool isPersistent);
        void SetMaxEventsInSession(UInt32 count, bool isPersistent);
        void ResetMaxEventsInSession();

        void ResetPreTriggerEventsToSave();
        Subsystem.MonitorComponent GetEnabledComponents(bool isPersistent);
        void ResetEnabledComponents();
    }

    /// <summary>
    /// CLOCK_SYSTEM shares 1 with CLOCK_1 and CLOCK_FASTEST shares 2 with CLOCK_2, so each pair
    /// compares equal, a switch cannot list both names of a pair as case labels, and ToString on 1
    /// or 2 may return either name.
    /// </summary>
    public enum CLOCK : int
    {

        /// <summary>
        /// Zero, so an unset CLOCK field reads as UNDEFINED.
        /// </summary>
        UNDEFINED = 0,
        CLOCK_1 = 1,
        CLOCK_2 = 2,
        CLOCK_3 = 3,
        CLOCK_SYSTEM = 1,
        CLOCK_FASTEST = 2
    }

}
