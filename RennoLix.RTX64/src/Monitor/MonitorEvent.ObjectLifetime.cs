using System;
using System.Text;

namespace RennoLix.RTX64.Monitor
{
    /// <summary>
    /// Provides a information related to the creation of a RTX64 process
    /// </summary>
    public class MonitorEventProcessCreate : MonitorEvent
    {
        /// <summary>
        /// Bit in Flags that marks a proxy process. IsProxyProcess tests it, and
        /// MonitorEventProcessDestroy keeps its own private copy with the same value, so the two
        /// must change together.
        /// </summary>
        public const UInt64 RPROC_FLAG_PROXY = 0x20;
        /// <summary>
        /// Bit in Flags for a system process. Nothing shown here tests it.
        /// </summary>
        public const UInt64 RPROC_FLAG_SYSTEM = 0x4;

        /// <summary>
        /// Gets the full path to the executable image which will be loaded into the process
        /// </summary>
        public String ExecutablePath { get; internal set; }

        /// <summary>
        /// Gets the complete command line used to launch the process
        /// </summary>
        public String CommandLine { get; internal set; }

        /// <summary>
        /// Gets the spawned process identifier
        /// </summary>
        public UInt32 ProcessID { get; internal set; }

        /// <summary>
        /// Gets the spawned initial thread identifier
        /// </summary>
        public UInt32 InitialThreadID { get; internal set; }

        /// <summary>
        /// Gets the thread affinity mask for the process
        /// </summary>
        public UInt64 ProcessAffinityMask { get; internal set; }

        /// <summary>
        /// Gets the current processor that the process is allowed to scheduled on
        /// </summary>
        public UInt32 AffinedProcessor { get; internal set; }

        /// <summary>
        /// Gets a flag indicating whether the process is desired to be scheduled on the local CPU of a non-uniform 
        /// memory access system.
        /// </summary>
        public Boolean UseLocalMemory { get; internal set; }

        /// <summary>
        /// Used by the RTOS for reference counting
        /// </summary>
        public UInt16 ReferenceCount { get; internal set; }

        /// <summary>
        /// Gets the flags of the process
        /// </summary>
        public UInt32 Flags { get; internal set; }

        /// <summary>
        /// Gets the internal memory segment associated with the RTX64 process
        /// </summary>
        public UInt64 InternalMSpace { get; internal set; }

        /// <summary>
        /// Gets the external memory segment associated with the RTX64 process
        /// </summary>
        public UInt64 ExternalMSpace { get; internal set; }

        /// <summary>
        /// Gets the initial size in bytes of the internal memory segment associated with the RTX64 process
        /// </summary>
        public UInt32 InternalMSpaceInitialSize { get; internal set; }

        /// <summary>
        /// Gets the initial size in bytes of the internal memory segment associated with the RTX64 process
        /// </summary>
        public UInt32 ExternalMSpaceInitialSize { get; internal set; }

        /// <summary>
        /// Gets a flag indicating whether the internal memory segment associated with the RTX64 process is expandable
        /// </summary>
        public Boolean InternalMSpaceExpandable { get; internal set; }

        /// <summary>
        /// Gets a flag indicating whether the external memory segment associated with the RTX64 process is expandable
        /// </summary>
        public Boolean ExternalMSpaceExpandable { get; internal set; }

        /// <summary>
        /// Gets a flag indicating whether the internal memory segment associated with the RTX64 process is shrinkable
        /// </summary>
        public Boolean InternalMSpaceShrinkable { get; internal set; }

        /// <summary>
        /// Gets a flag indicating whether the external memory segment associated with the RTX64 process is shrinkable
        /// </summary>
        public Boolean ExternalMSpaceShrinkable { get; internal set; }

        /// <summary>
        /// Gets a flag indicating whether the RTOS commits all memory associated with the external memory segment of the process upon first expansion of the segment
        /// </summary>
        public Boolean ExternalMSpaceCommit { get; internal set; }

        /// <summary>
        /// Gets the internal memory segment expanding size
        /// </summary>
        public UInt32 InternalMSpaceExpandSize { get; internal set; }

        /// <summary>
        /// Gets the external memory segment expanding size 
        /// </summary>
        public UInt32 ExternalMSpaceExpandSize { get; internal set; }

        /// <summary>
        /// Gets the RTX64 object handle associated with the process
        /// </summary>
        public UInt64 Handle { get; internal set; }

        /// <summary>
        /// Gets a boolean value indicating whether this is an event that was generated as the result of a guest 
        /// process creation on a guest VM
        /// </summary>
        public Boolean IsProxyProcess
        {
            // Tests bit 0x20 (RPROC_FLAG_PROXY) of Flags. For example, Flags 0x24 has it set and
            // Flags 0x04 does not. The UInt32 Flags is widened to UInt64 for the AND.
            get { return ((this.Flags & RPROC_FLAG_PROXY) != 0); }
        }

        public MonitorEventProcessCreate()
            : base()
        {

        }

        internal MonitorEventProcessCreate(MonitorEvent origin)
            : base(origin)
        {

        }

        /// <summary>
        /// Builds the two-line text for a process creation: the shared header from the base class,
        /// then every field of this event on one indented line.
        /// </summary>
        public override String ToString()
        {
            String executable, command;

            // Null, empty and whitespace-only command lines all print as "<NONE>", so an empty
            // column can't be confused with a missing field.
            if (String.IsNullOrWhiteSpace(this.CommandLine))
            {
                command = "<NONE>";
            }
            else
            {
                command = this.CommandLine;
            }

            // Same rule as the command line: a null, empty or blank path prints as "<NONE>".
            if (String.IsNullOrWhiteSpace(this.ExecutablePath))
            {
                executable = "<NONE>";
            }
            else
            {
                executable = this.ExecutablePath;
            }

            StringBuilder sb = new StringBuilder();

            String handleString;
            // Proxy processes are flagged by bit 0x20 of Flags (see IsProxyProcess). For them the
            // handle is replaced by "<NONE>" and the raw Handle value is never printed.
            if (IsProxyProcess)
            {
                // This must run before base.ToString() is called below, so any use of the flag by
                // the base formatting sees it. Nothing here sets it back to false, so once set it
                // stays set on this instance for later calls.
                UseProxyPrefix = true;   

                handleString = "<NONE>";
            }
            else
            {
                handleString = FormatHexAddress(Handle);
            }

            sb.Append(base.ToString());
            sb.AppendLine();
            // Each String.Format piece ends with ", " except the last, so the joined text reads as
            // one comma-separated list. Keep that pattern when adding or reordering fields.
            sb.Append(String.Format("  Handle: {0}, Exec: {1}, Cmd: {2}, Spawned PID: {3}, ",
                                    handleString, executable, command, this.ProcessID) +
                      String.Format("Spawned TID: {0}, Affinity Mask: 0x{1:X08}, Affined Processor: {2}, ",
                                     this.InitialThreadID, this.ProcessAffinityMask, this.AffinedProcessor) +
                      String.Format("Use Local Memory: {0}, Reference Count: {1}, Flags: 0x{2:X}, ",
                                    this.UseLocalMemory, this.ReferenceCount, this.Flags) +
                      String.Format("Internal MSpace: 0x{0:X}, External MSpace: 0x{1:X}, ",
                                    this.InternalMSpace, this.ExternalMSpace) +
                      String.Format("Internal MSpace Initial Size: 0x{0:X}, ",
                                    this.InternalMSpaceInitialSize) +
                      String.Format("External MSpace Initial Size: 0x{0:X}, ",
                                    this.ExternalMSpaceInitialSize) +
                      String.Format("Internal MSpace Expand Size: 0x{0:X}, ",
                                    this.InternalMSpaceExpandSize) +
                      String.Format("External MSpace Expand Size: 0x{0:X}, ",
                                    this.ExternalMSpaceExpandSize) +
                      String.Format("Internal MSpace Expandable: {0}, External MSpace Expandable: {1}, ",
                                    this.InternalMSpaceExpandable, this.ExternalMSpaceExpandable) +
                      String.Format("Internal MSpace Shrinkable: {0}, External MSpace Shrinkable: {1}, ",
                                    this.InternalMSpaceShrinkable, this.ExternalMSpaceShrinkable) +
                      String.Format("External MSpace Commit: {0}",
                                    this.ExternalMSpaceCommit));

            return sb.ToString();
        }
    }

    /// <summary>
    /// Provides a information related to the creation of a RTX64 thread
    /// </summary>
    public class MonitorEventThreadCreate : MonitorEvent
    {
        /// <summary>
        /// Gets the identifier allocated for the spawned thread
        /// </summary>
        public UInt32 ThreadID { get; internal set; }

        /// <summary>
        /// Get the identifier of the process that created the thread
        /// </summary>
        public UInt32 CurrentProcessID { get; internal set; }

        /// <summary>
        /// Gets the stack size in binaries of the spawned thread
        /// </summary>
        public UInt32 StackSize { get; internal set; }

        /// <summary>
        /// Gets the entry point of the spawned thread
        /// </summary>
        public UInt64 StartFunction { get; internal set; }

        /// <summary>
        /// Gets the argument to be passed to the thread entry point function
        /// </summary>
        public UInt64 Argument { get; internal set; }

        /// <summary>
        /// Gets the spawned thread scheduling priority
        /// </summary>
        public UInt32 Priority { get; internal set; }

        /// <summary>
        /// Gets the current suspend count of the spawned thread
        /// </summary>
        public UInt32 SuspendCount { get; internal set; }

        /// <summary>
        /// Gets the current time quantum, in units of microseconds, of the spawned thread if it has the RR32 scheduling policy 
        /// </summary>
        public UInt64 TimeQuantum { get; internal set; }

        /// <summary>
        /// Gets the thread affinity mask
        /// </summary>
        public UInt64 ProcessAffinityMask { get; internal set; }

        /// <summary>
        /// Gets the current processor that the thread is allowed to scheduled on
        /// </summary>
        public UInt32 AffinedProcessor { get; internal set; }

        /// <summary>
        /// Gets the current thread state value
        /// </summary>
        public UInt16 State { get; internal set; }

        /// <summary>
        /// Used by the RTOS for reference counting
        /// </summary>
        public UInt16 ReferenceCount { get; internal set; }

        /// <summary>
        /// Gets a flag indicating whether the event is for the inception of a guest thread on a guest VM
        /// </summary>
        public Boolean IsProxyThread { get; internal set; }

        /// <summary>
        /// Reserved for future compatibility, set to zero
        /// </summary>
        public UInt32 Flags { get; internal set; }

        /// <summary>
        /// Gets the RTX64 object handle associated with the thread
        /// </summary>
        public UInt64 Handle { get; internal set; }

        public MonitorEventThreadCreate()
            : base()
        {

        }

        internal MonitorEventThreadCreate(MonitorEvent origin)
            : base(origin)
        {

        }

        /// <summary>
        /// Builds the thread creation text: the base header, then one indented line with the fields
        /// of this event.
        /// </summary>
        public override String ToString()
        {
            StringBuilder sb = new StringBuilder();

            // IsProxyThread is honoured only for Version 1001 and above. For older events the
            // proxy prefix is never switched on here, whatever IsProxyThread holds.
            if (Version >= 1001 &&  
                    IsProxyThread)
            {
                // Set before base.ToString() runs below so the base formatting sees it. It is
                // never reset here.
                UseProxyPrefix = true;
            }

            sb.Append(base.ToString());
            sb.AppendLine();
            // "X016" pads the affinity mask to at least sixteen hex digits. For example, a mask of
            // 0x3 prints as 0x0000000000000003. The fourteen arguments must stay in the same order
            // as the {0} to {13} placeholders.
            sb.AppendFormat("  Handle: {0}, Spawned TID: {1}, Owner PID: {2}, Stack Size: {3} bytes, Start Function: {4}, " + 
                            "Argument: {5}, Process Affinity: 0x{6:X016}, Ideal Processor: {7}, Priority: {8}, Suspend Count: {9}, Time Quantum: {10} us, " +
                            "State: 0x{11:X}, Reference Count: {12}, Flags: 0x{13:X}", 
                            FormatHexAddress(Handle), this.ThreadID, this.CurrentProcessID, 
                            this.StackSize, FormatHexAddress(StartFunction), FormatHexAddress(Argument), 
                            this.ProcessAffinityMask, this.AffinedProcessor, this.Priority, this.SuspendCount, this.TimeQuantum,
                            this.State, this.ReferenceCount, this.Flags);

            return sb.ToString();
        }
    }

    /// <summary>
    /// Provides information related to the creation of a RTX64 event object
    /// </summary>
    public class MonitorEventEventCreate : MonitorEvent
    {
        /// <summary>
        /// Gets a flag indicating whether the event object created is a manual-reset or auto-reset event
        /// </summary>
        public Boolean ManualReset { get; internal set; }

        /// <summary>
        /// Gets the initial state of the event object upon creation
        /// </summary>
        public Boolean InitiallySignaled { get; internal set; }

        /// <summary>
        /// Gets the number of threads that are currently waiting on this object upon creation
        /// </summary>
        public UInt32 WaitingThreadCount { get; internal set; }

        /// <summary>
        /// Used by the RTOS for reference counting
        /// </summary>
        public UInt16 ReferenceCount { get; internal set; }

        /// <summary>
        /// Gets the Win32 name associated with the event object
        /// </summary>
        public String Name { get; internal set; }

        /// <summary>
        /// Gets the RTX64 object handle associated with the event
        /// </summary>
        public UInt64 Handle { get; internal set; }

        /// <summary>
        /// Name starts as an empty string rather than null, so ToString has a string to pass to
        /// OutputStringName even when no name was recorded.
        /// </summary>
        public MonitorEventEventCreate()
            : base()
        {
            this.Name = String.Empty;
        }

        internal MonitorEventEventCreate(MonitorEvent origin)
            : base(origin)
        {
            this.Name = String.Empty;
        }

        /// <summary>
        /// Builds the event object creation text. The name goes through OutputStringName, so
        /// formatting of empty names is left to the base class.
        /// </summary>
        public override String ToString()
        {
            StringBuilder sb = new StringBuilder(base.ToString());
            sb.AppendLine();
            // This format ends with ", ", and the next format starts with a space. Changing either
            // one changes the spacing before "Name".
            sb.AppendFormat("  Handle: {0}, Count: {1}, Initially Signaled: {2}, Manual Reset: {3}, Reference Count: {4}, ",
                            FormatHexAddress(Handle), this.WaitingThreadCount, this.InitiallySignaled, this.ManualReset, this.ReferenceCount);
            sb.AppendFormat(" Name: {0}", OutputStringName(this.Name));

            return sb.ToString();
        }
    }

    /// <summary>
    /// Provides information related to set of RTOS-defined markers which are inserted into an IEB file to 
    /// designate certain notable functionality that occurred during the capture
    /// </summary>
    public class MonitorEventMarker : MonitorEvent
    {
        /// <summary>
        /// Gets the marker event type
        /// </summary>
        public MonitorMarkerKind MarkerKind { get; internal set; }

        /// <summary>
        /// Gets the system time of the computer during the creation of the event
        /// </summary>
        public UInt64 MarkerSystemTime { get; internal set; }

        /// <summary>
        /// Gets the frequency of the Time Stamp Counter (TSC) in use on the host computer
        /// </summary>
        public UInt64 TimeStampCounterFrequency { get; internal set; }

        /// <summary>
        /// Gets the frequency of the Time Stamp Counter (TSC) in use on the host computer
        /// </summary>
        public UInt64 TSCFrequency { get; internal set; }

        /// <summary>
        /// Gets the number of Windows processor cores of the host computer
        /// </summary>
        public UInt32 NumberOfWindowsProcessors { get; internal set; }

        /// <summary>
        /// Gets the bit mask of all Windows processor cores of the host computer
        /// </summary>
        public UInt32 WindowsProcessorCount { get; internal set; }

        /// <summary>
        /// Gets the number of RTSS processor cores of the host computer
        /// </summary>
        public UInt32 NumberOfRtssProcessors { get; internal set; }

        /// <summary>
        /// Gets the bit mask of all RTSS processor cores of the host computer
        /// </summary>
        public UInt32 RtssProcessorCount { get; internal set; }

        public MonitorEventMarker()
            : base()
        {

        }

        internal MonitorEventMarker(MonitorEvent origin)
            : base(origin)
        {

        }

        /// <summary>
        /// Unlike the other events, the marker text does not include base.ToString(). It starts
        /// directly with "Marker: " and the marker kind.
        /// </summary>
        public override String ToString()
        {
            StringBuilder sb = new StringBuilder();
            // MarkerSystemTime is cast from UInt64 to Int64. A value above Int64.MaxValue becomes
            // negative, and the DateTime constructor throws ArgumentOutOfRangeException for ticks
            // outside its range, so ToString throws too.
            DateTime t = new DateTime((Int64) this.MarkerSystemTime);

            sb.Append("Marker: ");
            switch (this.MarkerKind)
            {
                case MonitorMarkerKind.MARKER_KIND_UNKNOWN:
                    sb.AppendFormat("Unknown");
                    break;
                case MonitorMarkerKind.MARKER_KIND_MONITORING_STARTED:
                    sb.AppendFormat("Session started");
                    break;
                case MonitorMarkerKind.MARKER_KIND_MONITORING_STOPPED:
                    sb.AppendFormat("Session stopped");
                    break;
                case MonitorMarkerKind.MARKER_KIND_START_FILE:
                    sb.AppendFormat("Start of event file");
                    break;
                case MonitorMarkerKind.MARKER_KIND_END_FILE:
                    sb.AppendFormat("End of event file");
                    break;
                case MonitorMarkerKind.MARKER_KIND_LOG_FILE_FULL:
                    sb.AppendFormat("Event file full");
                    break;
                case MonitorMarkerKind.MARKER_KIND_MONITORING_PAUSED:
                    sb.AppendFormat("Session paused");
                    break;
                case MonitorMarkerKind.MARKER_KIND_MONITORING_RESUMED:
                    sb.AppendFormat("Session resumed");
                    break;
                default:
                    // Kinds with no case here print their numeric value instead of throwing. For
                    // example, a kind with value 42 prints "UNRECOGNIZED MARKER (42)".
                    sb.AppendFormat("UNRECOGNIZED MARKER ({0})", (Int32) this.MarkerKind);
                    break;
            }

            // DateTime ticks count 100-nanosecond steps from 1 January of year 1. Adding 1600
            // years moves that origin to 1 January 1601, the origin of Windows FILETIME values.
            // For example, ticks 0 print as 1/1/1601. AddYears throws ArgumentOutOfRangeException
            // if the result would pass year 9999.
            sb.AppendFormat(", {0} GMT, ",
                            t.AddYears(1600));

            // The TSC frequency is printed only for Version 1001 and above. Only
            // TimeStampCounterFrequency is printed; TSCFrequency is not used here.
            if (Version >= 1001)
            {
                sb.AppendFormat("TSC Frequency: {0} ticks/second, ",
                            this.TimeStampCounterFrequency);
            }

            sb.AppendFormat("Version: {0}, ",
                            Version);

            // Processor counts are printed only for Version 1003 and above. Below 1003 the text
            // ends with the trailing ", " after the version.
            if (Version >= 1003)
            {
                // A count of zero prints as "N/A" rather than "0". For example, 4 Windows and 0
                // RTSS processors print as "Windows Processors: 4, RTSS Processors: N/A".
                sb.AppendFormat("Windows Processors: {0}, RTSS Processors: {1}",
                            this.NumberOfWindowsProcessors != 0 ? this.NumberOfWindowsProcessors.ToString() : "N/A", this.NumberOfRtssProcessors != 0 ? this.NumberOfRtssProcessors.ToString() : "N/A");
            }

            return sb.ToString();
        }
    }

    /// <summary>
    /// Provides a information related to the creation of a RTX64 semaphore object
    /// </summary>
    public class MonitorEventSemaphoreCreate : MonitorEvent
    {
        /// <summary>
        /// Gets the maximum current count allowed for the semaphore object created
        /// </summary>
        public UInt32 MaxCount { get; internal set; }

        /// <summary>
        /// Gets the current count of the semaphore object upon creation
        /// </summary>
        public UInt32 CurrentCount { get; internal set; }

        /// <summary>
        /// Gets the number of threads that are currently waiting on this object upon creation
        /// </summary>
        public UInt32 WaitingThreadCount { get; internal set; }

        /// <summary>
        /// Used by the RTOS for reference counting
        /// </summary>
        public UInt16 ReferenceCount { get; internal set; }

        /// <summary>
        /// Gets the Win32 name associated with the semaphore object
        /// </summary>
        public String Name { get; internal set; }

        /// <summary>
        /// Gets the RTX64 object handle associated with the semaphore
        /// </summary>
        public UInt64 Handle { get; internal set; }

        /// <summary>
        /// Name starts empty rather than null so that ToString has a string to pass to
        /// OutputStringName.
        /// </summary>
        public MonitorEventSemaphoreCreate()
            : base()
        {
            this.Name = String.Empty;
        }

        internal MonitorEventSemaphoreCreate(MonitorEvent origin)
            : base(origin)
        {
            this.Name = String.Empty;
        }

        /// <summary>
        /// Builds the semaphore creation text: the base header, the counts and handle on one line,
        /// then the name.
        /// </summary>
        public override String ToString()
        {
            StringBuilder sb = new StringBuilder(base.ToString());
            sb.AppendLine();
            sb.AppendFormat("  Handle: {0}, Max Count: {1}, Current Count: {2}, Threads Waiting: {3}, Reference Count: {4}, ", 
                            FormatHexAddress(Handle), this.MaxCount, this.CurrentCount, this.WaitingThreadCount, this.ReferenceCount);
            sb.AppendFormat("Name: {0}", OutputStringName(this.Name));

            return sb.ToString();
        }
    }

    /// <summary>
    /// Provides information related to the creation of a RTOS shutdown handler
    /// </summary>
    public class MonitorEventShutdownHandlerCreate : MonitorEvent
    {
        /// <summary>
        /// Gets the function entry point of the shutdown handler
        /// </summary>
        public UInt64 Function { get; internal set; }

        /// <summary>
        /// Gets the context pointer of the shutdown handler
        /// </summary>
        public UInt64 Context { get; internal set; }

        /// <summary>
        /// Gets the current thread identifier of the thread creating the shutdown handler
        /// </summary>
        public UInt32 CurrentThreadID { get; internal set; }

        /// <summary>
        /// Gets the priority of the thread that RTX64 will automatically spawn to call the shutdown handler
        /// </summary>
        public UInt32 ThreadPriority { get; internal set; }

        /// <summary>
        /// Gets the RTX64 object handle associated with the shutdown handler
        /// </summary>
        public UInt64 Handle { get; internal set; }

        public MonitorEventShutdownHandlerCreate()
            : base()
        {

        }

        internal MonitorEventShutdownHandlerCreate(MonitorEvent origin)
            : base(origin)
        {

        }

        /// <summary>
        /// Builds the shutdown handler creation text. Handle, Function and Context go through
        /// FormatHexAddress; the thread ID and priority print as decimal.
        /// </summary>
        public override String ToString()
        {
            StringBuilder sb = new StringBuilder(base.ToString());
            sb.AppendLine();
            sb.AppendFormat("  Handle: {0}, Function: {1}, Context: {2}, TID: {3}, Thread Priority: {4}",
                            FormatHexAddress(Handle), FormatHexAddress(Function), FormatHexAddress(Context), this.CurrentThreadID, this.ThreadPriority);

            return sb.ToString();
        }
    }

    /// <summary>
    /// Provides information related to the creation of a RTX64 shared memory
    /// </summary>
    public class MonitorEventSharedMemoryCreate : MonitorEvent
    {
        /// <summary>
        /// Gets the flags associated with the shared memory creation
        /// </summary>
        public UInt32 Flags { get; internal set; }

        /// <summary>
        /// Gets the shared memory size, in bytes
        /// </summary>
        public UInt64 Size { get; internal set; }

        /// <summary>
        /// Gets the base address of the shared memory
        /// </summary>
        public UInt64 Address { get; internal set; }

        /// <summary>
        /// Used by the RTOS for reference counting
        /// </summary>
        public UInt16 ReferenceCount { get; internal set; }

        /// <summary>
        /// Gets the Win32 name associated with the event object
        /// </summary>
        public String Name { get; internal set; }

        /// <summary>
        /// Gets the RTX64 object handle associated with the shared memory
        /// </summary>
        public UInt64 Handle { get; internal set; }

        /// <summary>
        /// Name starts empty rather than null so that ToString has a string to pass to
        /// OutputStringName.
        /// </summary>
        public MonitorEventSharedMemoryCreate()
            : base()
        {
            this.Name = String.Empty;
        }

        internal MonitorEventSharedMemoryCreate(MonitorEvent origin)
            : base(origin)
        {
            this.Name = String.Empty;
        }

        /// <summary>
        /// Builds the shared memory creation text. Size prints in decimal bytes, while Flags prints
        /// in hex with no padding, so 0x1 prints as "0x1".
        /// </summary>
        public override String ToString()
        {
            StringBuilder sb = new StringBuilder(base.ToString());
            sb.AppendLine();
            sb.AppendFormat("  Handle: {0}, Flags: 0x{1:X}, Size: {2} bytes, Address: {3}, Reference Count: {4}, ", 
                            FormatHexAddress(Handle), this.Flags, this.Size, FormatHexAddress(this.Address), this.ReferenceCount);
            sb.AppendFormat("Name: {0}", OutputStringName(this.Name));

            return sb.ToString();
        }
    }

    /// <summary>
    /// Provides information related to the initialization of a heap region of a RTX64 process
    /// </summary>
    public class MonitorEventHeapCreate : MonitorEvent
    {
        /// <summary>
        /// Gets the creation options of the RTX64 heap object being created
        /// </summary>
        public UInt32 CreateOptions { get; internal set; }

        /// <summary>
        /// Gets the initial size in bytes of the committed memory in the heap object
        /// </summary>
        public UInt32 InitialSize { get; internal set; }

        /// <summary>
        /// Gets the maximum size in bytes of committed memory the heap object is capable of not be reclaimed
        /// </summary>
        public UInt32 MaxSize { get; internal set; }

        /// <summary>
        /// Gets the uniquein-process identifier for the heap 
        /// </summary>
        public UInt64 MutexUniqueID { get; internal set; }

        /// <summary>
        /// Gets the RTX64 object handle associated with the heap object 
        /// </summary>
        public UInt64 Handle { get; internal set; }

        public MonitorEventHeapCreate()
            : base()
        {

        }

        internal MonitorEventHeapCreate(MonitorEvent origin)
            : base(origin)
        {

        }

        /// <summary>
        /// Builds the heap creation text. MutexUniqueID prints in decimal even though it is a
        /// 64-bit value.
        /// </summary>
        public override String ToString()
        {
            StringBuilder sb = new StringBuilder(base.ToString());
            sb.AppendLine();
            sb.AppendFormat("  Handle: {0}, Creation Options: 0x{1:X}, Initial Size: {2} bytes, Maximum Size: {3} bytes, Heap Mutex UniqueID: {4}",
                           FormatHexAddress(Handle), this.CreateOptions, this.InitialSize, this.MaxSize, this.MutexUniqueID);

            return sb.ToString();
        }
    }

    /// <summary>
    /// Provides information related to the destruction of a RTX64 process
    /// </summary>
    public class MonitorEventProcessDestroy : MonitorEvent
    {
        /// <summary>
        /// Must match MonitorEventProcessCreate.RPROC_FLAG_PROXY so that creation and destruction
        /// events of the same process agree on whether it is a proxy.
        /// </summary>
        private const ulong RPROC_FLAG_PROXY = 0x20;

        /// <summary>
        /// Gets the process ID that was destroyed
        /// </summary>
        public UInt32 CurrentProcessID { get; internal set; }

        /// <summary>
        /// Gets the thread level exit code of the thread of the destroyed process
        /// </summary>
        public UInt32 Exitcode { get; internal set; }

        /// <summary>
        /// Gets the thread affinity mask of the thread of the destroyed process
        /// </summary>
        public UInt64 ProcessorAffinityMask { get; internal set; }

        /// <summary>
        /// Gets the current processor that the thread was allowed to scheduled on prior to destruction
        /// </summary>
        public UInt32 AffinedProcessor { get; internal set; }

        /// <summary>
        /// Gets the flags of the destroyed process
        /// </summary>
        public UInt32 Flags { get; internal set; }

        /// <summary>
        /// Gets a boolean value indicating whether this is an event that was generated as the result of a guest 
        /// process destruction on a guest VM
        /// </summary>
        public Boolean IsProxyProcess
        {
            // Bit 0x20 of Flags marks a proxy process, the same test as for process creation.
            get { return ((this.Flags & RPROC_FLAG_PROXY) != 0); }
        }

        public MonitorEventProcessDestroy()
            : base()
        {

        }

        internal MonitorEventProcessDestroy(MonitorEvent origin)
            : base(origin)
        {

        }

        /// <summary>
        /// Builds the process destruction text. Unlike process creation, there is no handle, so
        /// nothing is replaced by "&lt;NONE&gt;".
        /// </summary>
        public override String ToString()
        {
            StringBuilder sb = new StringBuilder();

            // Must be set before base.ToString() is appended below. It is never reset here.
            if (IsProxyProcess)
            {
                UseProxyPrefix = true;
            }

            sb.Append(base.ToString());
            sb.AppendLine();
            sb.AppendFormat("  Destroyed PID: {0}, Exit Code: {1}, Affinity Mask: 0x{2:X}, Processor: {3}, Flags: 0x{4:X}",
                            this.CurrentProcessID, this.Exitcode, this.ProcessorAffinityMask, this.AffinedProcessor, this.Flags);

            return sb.ToString();
        }
    }

    /// <summary>
    /// Provides information related to the destruction of a RTX64 heap 
    /// </summary>
    public class MonitorEventHeapDestroy : MonitorEvent
    {
        /// <summary>
        /// Gets the heap size in bytes
        /// </summary>
        public Int32 Size { get; internal set; }

        /// <summary>
        /// Gets the RTX64 object handle associated with the heap
        /// </summary>
        public UInt64 Handle { get; internal set; }

        public MonitorEventHeapDestroy()
            : base()
        {

        }

        internal MonitorEventHeapDestroy(MonitorEvent origin)
            : base(origin)
        {

        }

        /// <summary>
        /// Builds the heap destruction text. Size is a signed Int32, so a negative value prints
        /// with a minus sign.
        /// </summary>
        public override String ToString()
        {
            StringBuilder sb = new StringBuilder(base.ToString());
            sb.AppendLine();
            sb.AppendFormat("  Handle: {0}, Size: {1} bytes", FormatHexAddress(Handle), Size);

            return sb.ToString();
        }
    }

    /// <summary>
    /// Provides information related to the destruction of a RTX64 thread
    /// </summary>
    public class MonitorEventThreadDestroy : MonitorEvent
    {
        /// <summary>
        /// Gets the destroyed thread identifier
        /// </summary>
        public UInt32 CurrentThreadID { get; internal set; }

        /// <summary>
        /// Gets the owing process identifier for the destyoed thread
        /// </summary>
        public UInt32 CurrentProcessID { get; internal set; }

        /// <summary>
        /// Gets a flag indicating whether the thread is a proxy thread
        /// </summary>
        public Boolean IsProxyThread { get; internal set; }

        /// <summary>
        /// Gets the thread level exit code
        /// </summary>
        public UInt32 Exitcode { get; internal set; }

        /// <summary>
        /// Gets the scheduling priority of the destroyed thread
        /// </summary>
        public UInt32 Priority { get; internal set; }

        /// <summary>
        /// Gets the time quantum time of the destroyed thread in units of microseconds
        /// </summary>
        public UInt64 TimeQuantum { get; internal set; }

        /// <summary>
        /// Gets the suspend count of the destroyed thread
        /// </summary>
        public UInt32 SuspendCount { get; internal set; }

        /// <summary>
        /// Gets the thread affinity mask of the destroyed thread
        /// </summary>
        public UInt64 ProcessorAffinityMask { get; internal set; }

        /// <summary>
        /// Gets the current processor that the destroyed thread was allowed to scheduled on prior to destruction
        /// </summary>
        public UInt32 AffinedProcessor { get; internal set; }

        /// <summary>
        /// Gets the state of the destroyed thread
        /// </summary>
        public UInt16 State { get; internal set; }

        /// <summary>
        /// Gets the flags of the RTX64 thread structure of the destroyed thread
        /// </summary>
        public UInt16 Flags { get; internal set; }

        /// <summary>
        /// Gets the HFI class identifier of the destroyed thread
        /// </summary>
        public UInt32 HFIClassID { get; internal set; }

        public MonitorEventThreadDestroy()
            : base()
        {

        }

        internal MonitorEventThreadDestroy(MonitorEvent origin)
            : base(origin)
        {

        }

        /// <summary>
        /// Builds the thread destruction text. Flags and HFIClassID use lowercase "x", so their hex
        /// digits print in lowercase, unlike the uppercase "X" used for the affinity mask.
        /// </summary>
        public override String ToString()
        {
            StringBuilder sb = new StringBuilder();

            // The proxy prefix depends on IsProxyThread only for Version 1001 and above, the same
            // gate as for thread creation.
            if (Version >= 1001 && 
                    IsProxyThread)
            {
                // Set before base.ToString() runs so the base formatting sees it. It is never
                // reset here.
                UseProxyPrefix = true;
            }

            sb.Append(base.ToString());
            sb.AppendLine();
            sb.AppendFormat("  Destroyed TID: {0}, Owner PID: {1}, Exit Code: {2}, Priority: {3}, Time Quantum: {4} us, Suspend Count: {5}, " +
                            "Affinity Mask: 0x{6:X}, Affined Processor: {7}, Flags: 0x{8:x}, HFIClassID: 0x{9:x}",
                            this.CurrentThreadID, this.CurrentProcessID, this.Exitcode, this.Priority, this.TimeQuantum, this.SuspendCount,
                            this.ProcessorAffinityMask, this.AffinedProcessor, this.Flags, this.HFIClassID);

            return sb.ToString();
        }
    }

    /// <summary>
    /// Provides information related to the destruction of a RTX64 semaphore
    /// </summary>
    public class MonitorEventSemaphoreDestroy : MonitorEvent
    {
        /// <summary>
        /// Gets the maximum count of the destroyed semaphore
        /// </summary>
        public UInt32 MaximumCount { get; internal set; }

        /// <summary>
        /// Gets the current count of the destroyed semaphore
        /// </summary>
        public UInt32 CurrentCount { get; internal set; }

        /// <summary>
        /// Gets the number of threads that were waiting on the signaling of the destroyed semaphore
        /// </summary>
        public UInt32 WaitingThreadCount { get; internal set; }

        /// <summary>
        /// Gets the Win32 name of the destroyed semaphore
        /// </summary>
        public String Name { get; internal set; }

        /// <summary>
        /// Unlike the creation events, the constructors here do not set Name, so Name can be null
        /// when OutputStringName receives it.
        /// </summary>
        public MonitorEventSemaphoreDestroy()
            : base()
        {

        }

        internal MonitorEventSemaphoreDestroy(MonitorEvent origin)
            : base(origin)
        {

        }

        /// <summary>
        /// Builds the semaphore destruction text. No handle is recorded for this event.
        /// </summary>
        public override String ToString()
        {
            StringBuilder sb = new StringBuilder(base.ToString());
            sb.AppendLine();
            sb.AppendFormat("  Maximum Count: {0}, Current Count: {1}, Threads Waiting: {2}, Name: {3}",
                           this.MaximumCount, this.CurrentCount, this.WaitingThreadCount, OutputStringName(this.Name));

            return sb.ToString();
        }
    }

    /// <summary>
    /// Provides information related to the destruction of a RTX64 mutex
    /// </summary>
    public class MonitorEventMutexDestroy : MonitorEvent
    {
        /// <summary>
        /// Gets the acquisition count of the destroyed mutex
        /// </summary>
        public UInt32 Count { get; internal set; }

        /// <summary>
        /// Gets the abandon flag of the destroyed mutex
        /// </summary>
        public Boolean Abandoned { get; internal set; }

        /// <summary>
        /// Gets the owner process identifier of the destroyed mutex
        /// </summary>
        public UInt32 OwnerProcessID { get; internal set; }

        /// <summary>
        /// Gets the owner thread identifier of the destroyed mutex
        /// </summary>
        public UInt32 OwnerThreadID { get; internal set; }

        /// <summary>
        /// Gets the priority of the owner of the destroyed mutex
        /// </summary>
        public UInt32 Priority { get; internal set; }

        /// <summary>
        /// Gets the number of threads that were waiting for the acquisition of the destroyed mutex
        /// </summary>
        public UInt32 WaitingThreadCount { get; internal set; }

        /// <summary>
        /// Gets the Win32 name of the destroyed semaphore
        /// </summary>
        public String Name { get; internal set; }

        /// <summary>
        /// Name is not set here, so it can be null when ToString passes it to OutputStringName.
        /// </summary>
        public MonitorEventMutexDestroy()
            : base()
        {

        }

        internal MonitorEventMutexDestroy(MonitorEvent origin)
            : base(origin)
        {

        }

        public override String ToString()
        {
            StringBuilder sb = new StringBuilder(base.ToString());
            sb.AppendLine();
            // An owner PID or TID of zero prints as "<NONE>" and any other value prints in
            // decimal. For example, owner 0/0 prints "Owner PID: <NONE>, Owner TID: <NONE>".
            sb.AppendFormat("  Acquisition Count: {0}, Abandoned: {1}, Threads Waiting: {2}, Owner PID: {3}, Owner TID: {4}, Priority: {5}, Name: {6}",
                            this.Count, this.Abandoned, this.WaitingThreadCount, this.OwnerProcessID == 0 ? "<NONE>" : this.OwnerProcessID.ToString(),
                            this.OwnerThreadID == 0 ? "<NONE>" : this.OwnerThreadID.ToString(), this.Priority, OutputStringName(this.Name));

            return sb.ToString();
        }
    }

    /// <summary>
    /// Provides information related to the destruction of a RTX64 shared memory
    /// </summary>
    public class MonitorEventSharedMemoryDestroy : MonitorEvent
    {
        /// <summary>
        /// Gets flags associated with the destroyed shared memory
        /// </summary>
        public UInt32 Flags { get; internal set; }

        /// <summary>
        /// Gets the size of the destroyed shared memory
        /// </summary>
        public UInt32 Size { get; internal set; }

        /// <summary>
        /// Gets the base address of the shared memory when it was destroyed
        /// </summary>
        public UInt64 Address { get; internal set; }

        /// <summary>
        /// Gets the Win32 name of the destroyed semaphore
        /// </summary>
        public String Name { get; internal set; }

        /// <summary>
        /// Name is not set here, so it can be null when ToString passes it to OutputStringName.
        /// </summary>
        public MonitorEventSharedMemoryDestroy()
            : base()
        {

        }

        internal MonitorEventSharedMemoryDestroy(MonitorEvent origin)
            : base(origin)
        {

        }

        public override String ToString()
        {
            StringBuilder sb = new StringBuilder(base.ToString());

            sb.AppendLine();
            // This text has no colon after "Flags", unlike the other shared memory events.
            sb.AppendFormat("  Flags 0x{0:X}, Size: {1} bytes, Address: {2}, Name: {3}",
                            this.Flags, this.Size, FormatHexAddress(this.Address), OutputStringName(this.Name));

            return sb.ToString();
        }
    }

    /// <summary>
    /// Provides information related to the destruction of a RTOS shutdown handler
    /// </summary>
    public class MonitorEventShutdownHandlerDestroy : MonitorEvent
    {
        /// <summary>
        /// Gets the RTX64 object handle associated with the shutdown handler that was destroyed
        /// </summary>
        public UInt64 Handle { get; internal set; }

        public MonitorEventShutdownHandlerDestroy()
            : base()
        {

        }

        internal MonitorEventShutdownHandlerDestroy(MonitorEvent origin)
            : base(origin)
        {

        }

        /// <summary>
        /// Builds the shutdown handler destruction text. The only field is the handle.
        /// </summary>
        public override String ToString()
        {
            StringBuilder sb = new StringBuilder(base.ToString());
            sb.AppendLine();
            sb.AppendFormat("  Handle: {0}", FormatHexAddress(Handle));

            return sb.ToString();
        }
    }

    /// <summary>
    /// Represents an intance of a shutdown handler event
    /// </summary>
    [System.Obsolete]
    public class MonitorEventShutdownHandlerCalled : MonitorEvent
    {
        /// <summary>
        /// Gets the function entry point associated with a shutdown handler 
        /// </summary>
        public UInt64 Function { get; internal set; }

        /// <summary>
        /// Gets the context pointer associated with the entry of a shutdown handler
        /// </summary>
        public UInt64 Context { get; internal set; }

        /// <summary>
        /// Gets a value indicating the reason the shutdown handler was called
        /// </summary>
        public UInt32 Reason { get; internal set; }

        /// <summary>
        /// Gets the identifier of the thread running the shutdown handler
        /// </summary>
        public UInt32 ThreadID { get; internal set; }

        /// <summary>
        /// Gets the priority of the thread running the shutdown handler
        /// </summary>
        public UInt32 ThreadPriority { get; internal set; }

        public MonitorEventShutdownHandlerCalled()
            : base()
        {

        }

        internal MonitorEventShutdownHandlerCalled(MonitorEvent origin)
            : base(origin)
        {

        }

        /// <summary>
        /// Maps the Reason codes 1 to 3 to readable text. Any other value, including 0, gives
        /// "&lt;UNKNOWN&gt;".
        /// </summary>
        private String ReasonToString()
        {
            switch (this.Reason)
            {
                case 1:
                    return "RTX64 subsystem shutdown";
                case 2:
                    return "Windows shutdown";
                case 3:
                    return "Windows stop";
                default:
                    return "<UNKNOWN>";
            }
        }

        /// <summary>
        /// Uses the same codes as ReasonToString and must stay in step with it, because both are
        /// printed side by side. For example, Reason 2 prints "SHTDN_REASON_WINDOWS_SYSTEM_SHUTDOWN
        /// (Windows shutdown)".
        /// </summary>
        private String ReasonToRtApiCode()
        {
            switch (this.Reason)
            {
                case 1:
                    return "SHTDN_REASON_RTX_SYSTEM_SHUTDOWN";
                case 2:
                    return "SHTDN_REASON_WINDOWS_SYSTEM_SHUTDOWN";
                case 3:
                    return "SHTDN_REASON_WINDOWS_STOP";
                default:
                    return "<UNKNOWN>";
            }
        }

        /// <summary>
        /// Builds the shutdown handler call text: the constant name of the reason, followed by its
        /// readable text in parentheses.
        /// </summary>
        public override String ToString()
        {
            StringBuilder sb = new StringBuilder(base.ToString());
            sb.AppendLine();
            sb.AppendFormat("  Function: {0}, Context: {1}, Shutdown Handler TID: {2}, Thread Priority: {3}, Reason: {4} ({5})", 
                            FormatHexAddress(this.Function), FormatHexAddress(this.Context), this.ThreadID, this.ThreadPriority, ReasonToRtApiCode(), ReasonToString());

            return sb.ToString();
        }
    }

    /// <summary>
    /// Reports the closing of an RTX64 object handle, together with the object's type, name and
    /// reference count.
    /// </summary>
    public class MonitorEventHandleClosed : MonitorEvent
    {
        /// <summary>
        /// Gets the RTX64 object handle being closed
        /// </summary>
        public UInt64 Handle { get; internal set; }
        /// <summary>
        /// Printed through the ToString of ObjectType.
        /// </summary>
        public ObjectType OTHandle { get; internal set; }
        /// <summary>
        /// Used to store the object's name
        /// </summary>
        public String Name;
        /// <summary>
        /// Gets the reference count for the object being closed
        /// </summary>
        public UInt16 ReferenceCount { get; internal set; }

        /// <summary>
        /// Name is a public field, not a property, so any code can set it. ToString reads
        /// Name.Length directly, so Name must never be null or ToString throws
        /// NullReferenceException. Both constructors start it as "".
        /// </summary>
        public MonitorEventHandleClosed()
            : base()
        {
            this.Name = "";
        }

        internal MonitorEventHandleClosed(MonitorEvent origin)
            : base(origin)
        {
            this.Name = "";
        }

        public override String ToString()
        {
            StringBuilder sb = new StringBuilder(base.ToString());
            sb.AppendLine();
            // An empty name prints as '<NONE>' inside the quotes. Unlike the other events, this
            // name does not go through OutputStringName. There is no comma between the quoted name
            // and "Object Type".
            sb.AppendFormat("  Handle: {0}, Object Name: '{1}' Object Type: {2}, Reference Count: {3}",
                            FormatHexAddress(this.Handle), this.Name.Length == 0 ? "<NONE>" : this.Name, this.OTHandle.ToString(), this.ReferenceCount);

            return sb.ToString();
        }
    }

    /// <summary>
    /// Reports the opening of an existing RTX64 process.
    /// </summary>
    public class MonitorEventProcessOpen : MonitorEvent
    {
        /// <summary>
        /// Gets the process ID of the process being openned
        /// </summary>
        public UInt32 ProcessID { get; internal set; }

        /// <summary>
        /// Gets the handle value for the process being openned
        /// </summary>
        public UInt64 Handle { get; internal set; }

        /// <summary>
        /// Gets the thread affinity mask for the process
        /// </summary>
        public UInt64 ProcessorAffinityMask { get; internal set; }

        /// <summary>
        /// Gets the current processor that the process is allowed to scheduled on
        /// </summary>
        public UInt32 AffinedProcessor { get; internal set; }

        /// <summary>
        /// Gets the current reference count of the process being opened
        /// </summary>
        public UInt16 ReferenceCount { get; internal set; }

        /// <summary>
        /// Reserved for future compatibility, set to zero
        /// </summary>
        public UInt32 Flags { get; internal set; }

        /// <summary>
        /// Gets the full path to the executable image which will be loaded into the process
        /// </summary>
        public String ExecutablePath { get; internal set; }


        /// <summary>
        /// ExecutablePath is not set by the constructors. ToString calls Trim on it, so it must be
        /// assigned before ToString is called, or a NullReferenceException follows.
        /// </summary>
        public MonitorEventProcessOpen()
            : base()
        {

        }

        internal MonitorEventProcessOpen(MonitorEvent origin)
            : base(origin)
        {

        }

        public override String ToString()
        {
            StringBuilder sb = new StringBuilder(base.ToString());
            sb.AppendLine();
            // The affinity mask prints in decimal here, not in hex as in the other process events.
            // Trim removes leading and trailing whitespace from the path. ProcessID and Flags are
            // not printed.
            sb.AppendFormat("  Handle: {0}, Process Affinity Mask: {1}, Affined Processor: {2}, Reference Count: {3}, Executable: {4}",
                            FormatHexAddress(this.Handle), this.ProcessorAffinityMask, this.AffinedProcessor, this.ReferenceCount, this.ExecutablePath.Trim());

            return sb.ToString();
        }
    }
    /// <summary>
    /// Provides information related to the opening of a RTX64 event object
    /// </summary>
    public class MonitorEventEventOpen : MonitorEvent
    {
        /// <summary>
        /// Gets the RTX64 object handle associated with the event
        /// </summary>
        public UInt64 Handle { get; internal set; }
        /// <summary>
        /// Gets a flag indicating whether the event object openned is a manual-reset or auto-reset event
        /// </summary>
        public Boolean ManualReset { get; internal set; }
        /// <summary>
        /// Gets the current state of the event object being openned
        /// </summary>
        public Boolean State { get; internal set; }
        /// <summary>
        /// Gets the current reference count of the event being opened
        /// </summary>
        public UInt16 ReferenceCount { get; internal set; }
        /// <summary>
        /// Gets the number of threads on this process currently waiting on this event
        /// </summary>
        public UInt32 WaitingThreadCount { get; internal set; }
        /// <summary>
        /// Gets the Win32 name associated with the event object
        /// </summary>
        public String Name { get; internal set; }

        /// <summary>
        /// Name is not set here, so it can be null when ToString passes it to OutputStringName.
        /// </summary>
        public MonitorEventEventOpen()
            : base()
        {

        }

        internal MonitorEventEventOpen(MonitorEvent origin)
            : base(origin)
        {

        }

        public override String ToString()
        {
            StringBuilder sb = new StringBuilder(base.ToString());
            sb.AppendLine();
            sb.AppendFormat("  Handle: {0}, Manual Reset: {1}, State: {2}, Reference Count: {3}, Threads Waiting: {4}, Name: {5}",
                            FormatHexAddress(Handle), this.ManualReset, this.State, this.ReferenceCount, this.WaitingThreadCount, OutputStringName(this.Name));

            return sb.ToString();
        }
    }

    /// <summary>
    /// Reports the opening of an existing RTX64 mutex.
    /// </summary>
    public class MonitorEventMutexOpen : MonitorEvent
    {
        /// <summary>
        /// Gets the handle identifier of the mutex be openned
        /// </summary>
        public UInt64 Handle { get; internal set; }

        /// <summary>
        /// Gets the count of the mutex being openned
        /// </summary>
        public UInt32 Count { get; internal set; }

        /// <summary>
        /// Gets the abandon flag of the mutex being openned
        /// </summary>
        public Boolean Abandoned { get; internal set; }

        /// <summary>
        /// Gets the owner process identifier of the mutex being openned
        /// </summary>
        public UInt32 OwnerProcessID { get; internal set; }

        /// <summary>
        /// Gets the owner thread identifier of the mutex being openned
        /// </summary>
        public UInt32 OwnerThreadID { get; internal set; }

        /// <summary>
        /// Gets the priority of the owner of the mutex being openned
        /// </summary>
        public UInt32 Priority { get; internal set; }

        /// <summary>
        /// Gets the number of threads that were waiting for the acquisition of the mutex being openned
        /// </summary>
        public Object WaitingThreadCount { get; set; }

        /// <summary>
        /// Gets the current reference count of the mutex being opened
        /// </summary>
        public UInt16 ReferenceCount { get; internal set; }

        /// <summary>
        /// Gets the Win32 name of the mutex being openned 
        /// </summary>
        public String Name { get; internal set; }

        /// <summary>
        /// Name is not set here, so it can be null when ToString passes it to OutputStringName.
        /// </summary>
        public MonitorEventMutexOpen()
            : base()
        {

        }

        internal MonitorEventMutexOpen(MonitorEvent origin)
            : base(origin)
        {

        }

        public override String ToString()
        {
            StringBuilder sb = new StringBuilder(base.ToString());
            sb.AppendLine();
            // An owner PID or TID of zero prints as "<NONE>". WaitingThreadCount is declared as
            // Object, so AppendFormat prints the result of its ToString, and a null value prints
            // as empty text.
            sb.AppendFormat("  Handle: {0}, Acquisition Count: {1}, Abandoned: {2}, Owner PID: {3}, Owner TID: {4}, Priority: {5}, Reference Count: {6}, Threads Waiting: {7}, Name: {8}",
                            FormatHexAddress(this.Handle), this.Count, this.Abandoned, this.OwnerProcessID == 0 ? "<NONE>" : this.OwnerProcessID.ToString(),
                            this.OwnerThreadID == 0 ? "<NONE>" : this.OwnerThreadID.ToString(), this.Priority, this.ReferenceCount, this.WaitingThreadCount, OutputStringName(this.Name));

            return sb.ToString();
        }
    }

    /// <summary>
    /// Reports the opening of an existing RTX64 semaphore.
    /// </summary>
    public class MonitorEventSemaphoreOpen : MonitorEvent
    {
        /// <summary>
        /// Gets the handle identifier of the semaphore being openned
        /// </summary>
        public UInt64 Handle { get; internal set; }

        /// <summary>
        /// Gets the maximum count of the semaphore being openned
        /// </summary>
        public UInt32 MaximumCount { get; internal set; }

        /// <summary>
        /// Gets the current count of the semaphore being openned
        /// </summary>
        public UInt32 CurrentCount { get; internal set; }

        /// <summary>
        /// Gets the number of threads that were waiting on the signaling of the semaphore being openned
        /// </summary>
        public UInt32 WaitingThreadCount { get; internal set; }

        /// <summary>
        /// Gets the current reference count of the semaphore being opened
        /// </summary>
        public UInt16 ReferenceCount { get; internal set; }

        /// <summary>
        /// Gets the Win32 name of the semaphore being openned
        /// </summary>
        public String Name { get; internal set; }

        /// <summary>
        /// Name is not set here, so it can be null when ToString passes it to OutputStringName.
        /// </summary>
        public MonitorEventSemaphoreOpen()
            : base()
        {

        }

        internal MonitorEventSemaphoreOpen(MonitorEvent origin)
            : base(origin)
        {

        }

        public override String ToString()
        {
            StringBuilder sb = new StringBuilder(base.ToString());
            sb.AppendLine();
            sb.AppendFormat("  Handle: {0}, Maximum Count: {1}, Count: {2}, Threads Waiting: {3}, Reference Count: {4}, Name: {5}",
                            FormatHexAddress(this.Handle), this.MaximumCount, this.CurrentCount, this.WaitingThreadCount, this.ReferenceCount, OutputStringName(this.Name));

            return sb.ToString();
        }
    }

    /// <summary>
    /// Reports the opening of an existing RTX64 shared memory object. Size here is a UInt32, while
    /// in the creation event it is a UInt64.
    /// </summary>
    public class MonitorEventSharedMemoryOpen : MonitorEvent
    {
        /// <summary>
        /// Gets the flags associated with the shared memory being openned
        /// </summary>
        public UInt32 Flags { get; internal set; }

        /// <summary>
        /// Gets the size of the shared memory being openned
        /// </summary>
        public UInt32 Size { get; internal set; }

        /// <summary>
        /// Gets the base address of the shared memory
        /// </summary>
        public UInt64 Address { get; internal set; }

        /// <summary>
        /// Gets the current reference count of the shared memory being opened
        /// </summary>
        public UInt16 ReferenceCount { get; internal set; }

        /// <summary>
        /// Gets the Win32 name of the shared memroy being openned
        /// </summary>
        public String Name { get; internal set; }

        /// <summary>
        /// Gets the RTX64 object handle associated with the shared memory
        /// </summary>
        public UInt64 Handle { get; internal set; }

        /// <summary>
        /// Name starts empty rather than null so that ToString has a string to pass to
        /// OutputStringName.
        /// </summary>
        public MonitorEventSharedMemoryOpen()
            : base()
        {
            this.Name = String.Empty;
        }

        internal MonitorEventSharedMemoryOpen(MonitorEvent origin)
            : base(origin)
        {
            this.Name = String.Empty;
        }

        public override String ToString()
        {
            StringBuilder sb = new StringBuilder(base.ToString());
            sb.AppendLine();
            sb.AppendFormat("  Handle: {0}, Flags: 0x{1:X}, Size: {2} bytes, Address: {3}, Reference Count: {4}, ",
                            FormatHexAddress(Handle), this.Flags, this.Size, FormatHexAddress(this.Address), this.ReferenceCount);
            sb.AppendFormat("Name: {0}", OutputStringName(this.Name));

            return sb.ToString();
        }
    }

    /// <summary>
    /// Provides information related to the destruction of a RTOS subsystem
    /// </summary>
    public class MonitorEventSubsystemStop : MonitorEvent
    {
        /// <summary>
        /// Gets the system time upon the destruction of the subsystem
        /// </summary>
        public Int64 SystemTime { get; internal set; }

        /// <summary>
        /// Gets the string version of the system time upon the destruction of the subsystem
        /// </summary>
        public String SystemTimeString
        {
            // Uses the same conversion as ToString: DateTime ticks shifted by 1600 years, so an
            // origin at 1601 is read correctly. The result uses the current culture's date format.
            // ArgumentOutOfRangeException is thrown if SystemTime is negative or too large.
            get
            {
                DateTime t = new DateTime(this.SystemTime);
                return t.AddYears(1600).ToString();
            }
        }

        public MonitorEventSubsystemStop()
            : base()
        {

        }

        internal MonitorEventSubsystemStop(MonitorEvent origin)
            : base(origin)
        {

        }

        /// <summary>
        /// Prints the time twice: once as a date and once as the raw value in hex.
        /// </summary>
        public override String ToString()
        {
            StringBuilder sb = new StringBuilder(base.ToString());
            // The DateTime constructor throws ArgumentOutOfRangeException for a negative
            // SystemTime, and AddYears throws if the result would pass year 9999.
            DateTime t = new DateTime(SystemTime);
            sb.AppendLine();
            // The cast to UInt64 keeps the bit pattern, so a negative SystemTime would show as a
            // large hex value. The DateTime constructor above throws first, however, so that value
            // is never reached.
            sb.AppendFormat("  Time: {0} GMT ({1})",
                           t.AddYears(1600), FormatHexAddress((UInt64) this.SystemTime));

            return sb.ToString();
        }
    }
}
