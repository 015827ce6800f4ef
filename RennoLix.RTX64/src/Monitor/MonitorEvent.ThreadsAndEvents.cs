using System;
using System.Text;

namespace RennoLix.RTX64.Monitor
{
    /// <summary>
    /// Monitor Event Data Custom (User)
    /// </summary>
    public class MonitorEventCustom : MonitorEvent
    {
        /// <summary>
        /// User Kind
        /// </summary>
        public UInt32 UserKind
        {
            get;
            internal set;
        }

        /// <summary>
        /// Size
        /// </summary>
        private UInt32 _size;
        /// <summary>
        /// Size is capped at 500. Any larger value is stored as 500, so 600 is read back as 500,
        /// and Size never exceeds 500 whatever the caller passes.
        /// </summary>
        public UInt32 Size
        {
            get
            {
                return _size;
            }
            set
            {
                // 500 itself is kept. Only values above it are cut down.
                if (value <= 500)
                {
                    _size = value;
                }
                else
                {
                    _size = 500;
                }
            }
        }
        /// <summary>
        /// Data
        /// </summary>
        public Byte[] Data
        {
            get;
            internal set;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public MonitorEventCustom()
            : base()
        {
            // Setting Size through the property applies the 500 cap. Zero is stored as zero.
            UserKind = 0;
            Size = 0;
            Data = null;
        }

        /// <summary>
        /// Construct from origin
        /// </summary>
        /// <param name="origin">Origin</param>
        internal MonitorEventCustom(MonitorEvent origin)
            : base(origin)
        {
        }

        /// <summary>
        /// Convert to string
        /// </summary>
        /// <returns>String</returns>
        public override String ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());

            stringBuilder.AppendLine();
            stringBuilder.AppendFormat("  Kind: {0}, Size: {1} bytes",
                UserKind,
                Size
                );

            // The hex dump is written only when there is a nonzero size and a data array. A zero
            // size or a null array prints the placeholder text instead.
            if ((Size != 0) && (Data != null))
            {
                // Data must hold at least Size bytes. A shorter array throws
                // IndexOutOfRangeException while the dump is being built.
                stringBuilder.Append(DataToHexDumpString());
            }
            else
            {
                stringBuilder.AppendFormat("    <no custom data in event>");
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Dumps Size bytes of Data, 16 per row, each row starting with its byte offset as eight
        /// hex digits. For Size 20 the rows start at "0x00000000:" and "0x00000010:", the second
        /// row holding 4 bytes.
        /// </summary>
        private String DataToHexDumpString()
        {
            StringBuilder stringBuilder = new StringBuilder();

            // The setter already caps Size at 500, so this check cannot lower it further. The cap
            // keeps the loop at 500 bytes or fewer.
            if (Size > 500)
            {
                Size = 500;
            }

            for (int i=0; i<Size; i++)
            {
                // A new row starts every 16 bytes. The line break comes before each row except the
                // first, so the dump does not end with a line break.
                if (i % 16 == 0)
                {
                    if (i != 0)
                    {
                        stringBuilder.AppendLine();
                    }
                    stringBuilder.AppendFormat("  0x{0:X08}: ", i);
                }
                // Each byte is two uppercase hex digits followed by a space, so 10 prints as "0A
                // ".
                stringBuilder.AppendFormat("{0:X02} ", Data[i]);
            }

            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Monitor Event Data Unhandled Exception Filter Set
    /// </summary>
    public class MonitorEventUnhandledExceptionFilterSet : MonitorEvent
    {
        /// <summary>
        /// NewFilterFunction
        /// </summary>
        public UInt64 NewFilterFunction
        {
            get;
            internal set;
        }

        /// <summary>
        /// PreviousFilterFunction
        /// </summary>
        public UInt64 PreviousFilterFunction
        {
            get;
            internal set;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public MonitorEventUnhandledExceptionFilterSet()
        {
        }

        /// <summary>
        /// Construct from origin
        /// </summary>
        /// <param name="origin">Origin</param>
        internal MonitorEventUnhandledExceptionFilterSet(MonitorEvent origin)
            : base(origin)
        {
        }

        /// <summary>
        /// Convert to string
        /// </summary>
        /// <returns>String</returns>
        public override String ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());

            stringBuilder.AppendLine();
            stringBuilder.AppendFormat("  New Filter Function: {0}, Previous Filter Function: {1}",
                MonitorEvent.FormatHexAddress(NewFilterFunction),
                MonitorEvent.FormatHexAddress(PreviousFilterFunction)
                );

            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Monitor Event Data Unhandled Exception Filter Called
    /// </summary>
    public class MonitorEventUnhandledExceptionFilterCalled : MonitorEvent
    {
        /// <summary>
        /// Filter Function
        /// </summary>
        public UInt64 FilterFunction
        {
            get;
            internal set;
        }

        /// <summary>
        /// Exception Address
        /// </summary>
        public UInt64 ExceptionAddress
        {
            get;
            internal set;
        }

        /// <summary>
        /// Exception Code
        /// </summary>
        public UInt32 ExceptionCode
        {
            get;
            internal set;
        }

        /// <summary>
        /// Exception Flags
        /// </summary>
        public UInt32 ExceptionFlags
        {
            get;
            internal set;
        }

        /// <summary>
        /// Number Parameters
        /// </summary>
        public UInt32 NumberParameters
        {
            get;
            internal set;
        }

        /// <summary>
        /// Exception Information
        /// </summary>
        public UInt64[] ExceptionInformation
        {
            get;
            internal set;
        }

        /// <summary>
        /// Filter Return Value
        /// </summary>
        public Int32 FilterReturnValue
        {
            get;
            internal set;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public MonitorEventUnhandledExceptionFilterCalled()
        {

            // The array always has 15 entries, so ToString can index it for any NumberParameters
            // from 0 to 15.
            ExceptionInformation = new UInt64[15]; // EXCEPTION_MAXIMUM_PARAMETERS = 15
        }

        /// <summary>
        /// Construct from origin
        /// </summary>
        /// <param name="origin">Origin</param>
        internal MonitorEventUnhandledExceptionFilterCalled(MonitorEvent origin)
            : base(origin)
        {
            // The origin constructor also allocates the 15 entries, so records built either way
            // can be printed.
            ExceptionInformation = new UInt64[15]; // EXCEPTION_MAXIMUM_PARAMETERS = 15
        }

        /// <summary>
        /// Convert to string
        /// </summary>
        /// <returns>String</returns>
        public override String ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());

            stringBuilder.AppendLine();
            // ExceptionFlags is padded to 16 hex digits. FilterReturnValue is printed as raw hex
            // of a signed value, so -1 appears as "0xFFFFFFFF".
            stringBuilder.AppendFormat("  Filter Function: {0}, Exception Address: {1}, Code: {2}, Flags: 0x{3:X016}, Returned: 0x{4:X}",
                MonitorEvent.FormatHexAddress(FilterFunction),
                MonitorEvent.FormatHexAddress(ExceptionAddress),
                ExceptionCode,
                ExceptionFlags,
                FilterReturnValue
                );
            stringBuilder.Append(", Exception Information: ");

            // Only the first NumberParameters entries are printed. Zero prints nothing after the
            // label, and any value above 15 runs past the array and throws
            // IndexOutOfRangeException.
            for (int i = 0; i < NumberParameters; i++)
            {
                stringBuilder.AppendFormat("{0} ", MonitorEvent.FormatHexAddress(ExceptionInformation[i]));
            }

            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Monitor Event Data Suspend Thread
    /// </summary>
    public class MonitorEventSuspendThread : MonitorEvent
    {
        /// <summary>
        /// Thread ID
        /// </summary>
        public Int32 ThreadID
        {
            get;
            internal set;
        }

        /// <summary>
        /// Process ID
        /// </summary>
        public UInt32 ProcessID
        {
            get;
            internal set;
        }

        /// <summary>
        /// Previous Suspend Count
        /// </summary>
        public UInt32 PreviousSuspendCount
        {
            get;
            internal set;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public MonitorEventSuspendThread()
        {
        }

        /// <summary>
        /// Construct from origin
        /// </summary>
        /// <param name="origin">Origin</param>
        internal MonitorEventSuspendThread(MonitorEvent origin)
            : base(origin)
        {
        }

        /// <summary>
        /// Convert to string
        /// </summary>
        /// <returns>String</returns>
        public override String ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());

            stringBuilder.AppendLine();
            // PreviousSuspendCount is labelled only "Suspend Count" in the output.
            stringBuilder.AppendFormat("  Target TID: {0}, Target PID: {1}, Suspend Count: {2}",
                ThreadID,
                ProcessID,
                PreviousSuspendCount
                );

            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Monitor Event Data Thread Resume
    /// </summary>
    public class MonitorEventThreadResume : MonitorEvent
    {
        /// <summary>
        /// Thread ID
        /// </summary>
        public Int32 ThreadID
        {
            get;
            internal set;
        }

        /// <summary>
        /// Process ID
        /// </summary>
        public UInt32 ProcessID
        {
            get;
            internal set;
        }

        /// <summary>
        /// Previous Suspend Count
        /// </summary>
        public UInt32 PreviousSuspendCount
        {
            get;
            internal set;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public MonitorEventThreadResume()
        {
        }

        /// <summary>
        /// Construct from origin
        /// </summary>
        /// <param name="origin">Origin</param>
        internal MonitorEventThreadResume(MonitorEvent origin)
            : base(origin)
        {
        }

        /// <summary>
        /// Convert to string
        /// </summary>
        /// <returns>String</returns>
        public override String ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());

            stringBuilder.AppendLine();
            // This uses the same layout and labels as the suspend record, so the two differ only
            // in the base text.
            stringBuilder.AppendFormat("  Target TID: {0}, Target PID: {1}, Suspend Count: {2}",
                ThreadID,
                ProcessID,
                PreviousSuspendCount
                );

            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Monitor Event Data Thread Priority Set
    /// </summary>
    public class MonitorEventThreadPrioritySet : MonitorEvent
    {
        /// <summary>
        /// Thread ID
        /// </summary>
        public Int32 ThreadID
        {
            get;
            internal set;
        }

        /// <summary>
        /// Process ID
        /// </summary>
        public UInt32 ProcessID
        {
            get;
            internal set;
        }

        /// <summary>
        /// New Priority
        /// </summary>
        public UInt32 NewPriority
        {
            get;
            internal set;
        }

        /// <summary>
        /// Previous Priority
        /// </summary>
        public UInt32 PreviousPriority
        {
            get;
            internal set;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public MonitorEventThreadPrioritySet()
        {
        }

        /// <summary>
        /// Construct from origin
        /// </summary>
        /// <param name="origin">Origin</param>
        internal MonitorEventThreadPrioritySet(MonitorEvent origin)
            : base(origin)
        {
        }

        /// <summary>
        /// Convert to string
        /// </summary>
        /// <returns>String</returns>
        public override String ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());

            stringBuilder.AppendLine();
            stringBuilder.AppendFormat("  Target TID: {0}, Target PID: {1}, New Priority: {2}, Previous Priority: {3}",
                ThreadID,
                ProcessID,
                NewPriority,
                PreviousPriority
                );

            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Monitor Event Data Thread Quantum Set
    /// </summary>
    public class MonitorEventThreadQuantumSet : MonitorEvent
    {
        /// <summary>
        /// Thread ID
        /// </summary>
        public Int32 ThreadID
        {
            get;
            internal set;
        }

        /// <summary>
        /// Process ID
        /// </summary>
        public UInt32 ProcessID
        {
            get;
            internal set;
        }

        /// <summary>
        /// New Time Quantum
        /// </summary>
        public UInt64 NewTimeQuantum
        {
            get;
            internal set;
        }

        /// <summary>
        /// Previous Time Quantum
        /// </summary>
        public UInt64 PreviousTimeQuantum
        {
            get;
            internal set;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public MonitorEventThreadQuantumSet()
        {
        }

        /// <summary>
        /// Construct from origin
        /// </summary>
        /// <param name="origin">Origin</param>
        internal MonitorEventThreadQuantumSet(MonitorEvent origin)
            : base(origin)
        {
        }

        /// <summary>
        /// Convert to string
        /// </summary>
        /// <returns>String</returns>
        public override String ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());

            stringBuilder.AppendLine();
            // Both quantum values are printed unchanged, followed by a "us" unit label. No
            // conversion is done here.
            stringBuilder.AppendFormat("  Target TID: {0}, Target PID: {1}, New Time Quantum: {2} us, Previous Time Quantum: {3} us",
                ThreadID,
                ProcessID,
                NewTimeQuantum,
                PreviousTimeQuantum
                );

            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Monitor Event Data Event Set
    /// </summary>
    public class MonitorEventEventSet : MonitorEvent
    {
        /// <summary>
        /// State
        /// </summary>
        public Boolean State
        {
            get;
            internal set;
        }

        /// <summary>
        /// Manual Reset
        /// </summary>
        public Boolean ManualReset
        {
            get;
            internal set;
        }

        /// <summary>
        /// Waiters
        /// </summary>
        public Int32 Waiters
        {
            get;
            internal set;
        }

        /// <summary>
        /// Name
        /// </summary>
        public String Name
        {
            get;
            internal set;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public MonitorEventEventSet()
            : base()
        {
            State = false;
            ManualReset = false;
            Waiters = 0;
            // The name starts as an empty string rather than null. The origin constructor does not
            // set it, so there it stays null until assigned.
            Name = String.Empty;
        }

        /// <summary>
        /// Construct from origin
        /// </summary>
        /// <param name="origin">Origin</param>
        internal MonitorEventEventSet(MonitorEvent origin)
            : base(origin)
        {
        }

        /// <summary>
        /// Convert to string
        /// </summary>
        /// <returns>String</returns>
        public override String ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());

            stringBuilder.AppendLine();
            // The boolean State is shown as "signaled" or "reset" rather than True or False.
            // ManualReset is printed as a plain boolean.
            stringBuilder.AppendFormat("  State: {0}, Manual Reset: {1}, Threads Waiting: {2}, ",
                State ? "signaled" : "reset",
                ManualReset,
                Waiters
                );
            // The name goes through OutputStringName. The constructor's default is an empty
            // string, not null.
            stringBuilder.AppendFormat("Name: {0}",
                OutputStringName(Name)
                );
            return stringBuilder.ToString();
        }
    }
    /// <summary>
    /// Monitor Event Data Event Pulse
    /// </summary>
    public class MonitorEventEventPulse : MonitorEvent
    {
        /// <summary>
        /// Original State
        /// </summary>
        public Boolean OriginalState
        {
            get;
            internal set;
        }

        /// <summary>
        /// Manual Reset
        /// </summary>
        public Boolean ManualReset
        {
            get;
            internal set;
        }

        /// <summary>
        /// Waiters
        /// </summary>
        public Int32 Waiters
        {
            get;
            internal set;
        }

        /// <summary>
        /// Name
        /// </summary>
        public String Name
        {
            get;
            internal set;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public MonitorEventEventPulse()
            : base()
        {
            OriginalState = false;
            ManualReset = false;
            Waiters = 0;
            Name = String.Empty;
        }

        /// <summary>
        /// Construct from origin
        /// </summary>
        /// <param name="origin">Origin</param>
        internal MonitorEventEventPulse(MonitorEvent origin)
            : base(origin)
        {
        }

        /// <summary>
        /// Convert to string
        /// </summary>
        /// <returns>String</returns>
        public override String ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());

            stringBuilder.AppendLine();
            // The state shown is the one before the pulse, rendered as "signaled" or "reset".
            stringBuilder.AppendFormat("  Original State: {0}, Manual Reset: {1}, Threads Waiting: {2}, ",
                OriginalState ? "signaled" : "reset",
                ManualReset,
                Waiters
                );
            stringBuilder.AppendFormat("Name: {0}",
                OutputStringName(Name)
                );

            return stringBuilder.ToString();
        }
    }
    /// <summary>
    /// Monitor Event Data Event Reset
    /// </summary>
    public class MonitorEventEventReset : MonitorEvent
    {
        /// <summary>
        /// Original State
        /// </summary>
        public Boolean OriginalState
        {
            get;
            internal set;
        }

        /// <summary>
        /// Manual Reset
        /// </summary>
        public Boolean ManualReset
        {
            get;
            internal set;
        }

        /// <summary>
        /// Waiters
        /// </summary>
        public Int32 Waiters
        {
            get;
            internal set;
        }

        /// <summary>
        /// Name
        /// </summary>
        public String Name
        {
            get;
            internal set;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public MonitorEventEventReset()
            : base()
        {
            OriginalState = false;
            ManualReset = false;
            Waiters = 0;
            Name = String.Empty;
        }

        /// <summary>
        /// Construct from origin
        /// </summary>
        /// <param name="origin">Origin</param>
        internal MonitorEventEventReset(MonitorEvent origin)
            : base(origin)
        {
        }

        /// <summary>
        /// Convert to string
        /// </summary>
        /// <returns>String</returns>
        public override String ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());

            stringBuilder.AppendLine();
            // The state shown is the one before the reset, rendered as "signaled" or "reset".
            stringBuilder.AppendFormat("  Original State: {0}, Manual Reset: {1}, Threads Waiting: {2}, ",
                OriginalState ? "signaled" : "reset",
                ManualReset,
                Waiters
                );
            stringBuilder.AppendFormat("Name: {0}",
                OutputStringName(Name)
                );

            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Monitor Event Data Priority Promotion
    /// </summary>
    public class MonitorEventPriorityPromotion : MonitorEvent
    {
        /// <summary>
        /// Monitor Event Data Thread ID
        /// </summary>
        public Int32 PromotedThreadID
        {
            get;
            internal set;
        }

        /// <summary>
        /// Process ID
        /// </summary>
        public UInt32 PromotedProcessID
        {
            get;
            internal set;
        }

        /// <summary>
        /// New Priority
        /// </summary>
        public Int32 NewPriority
        {
            get;
            internal set;
        }

        /// <summary>
        /// Old Priority
        /// </summary>
        public Int32 OldPriority
        {
            get;
            internal set;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public MonitorEventPriorityPromotion()
        {
        }

        /// <summary>
        /// Construct from origin
        /// </summary>
        /// <param name="origin">Origin</param>
        internal MonitorEventPriorityPromotion(MonitorEvent origin)
            : base(origin)
        {
        }

        /// <summary>
        /// Convert to string
        /// </summary>
        /// <returns>String</returns>
        public override String ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());

            stringBuilder.AppendLine();
            // Promotion and demotion print the same four fields with the same labels as the thread
            // priority record.
            stringBuilder.AppendFormat("  Target TID: {0}, Target PID: {1}, New Priority: {2}, Previous Priority: {3}",
                PromotedThreadID,
                PromotedProcessID,
                NewPriority,
                OldPriority
                );

            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Monitor Event Data Priority Demotion
    /// </summary>
    public class MonitorEventPriorityDemotion : MonitorEvent
    {
        /// <summary>
        /// Monitor Event Data Thread ID
        /// </summary>
        public Int32 PromotedThreadID
        {
            get;
            internal set;
        }

        /// <summary>
        /// Process ID
        /// </summary>
        public UInt32 PromotedProcessID
        {
            get;
            internal set;
        }

        /// <summary>
        /// New Priority
        /// </summary>
        public Int32 NewPriority
        {
            get;
            internal set;
        }

        /// <summary>
        /// Old Priority
        /// </summary>
        public Int32 OldPriority
        {
            get;
            internal set;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public MonitorEventPriorityDemotion()
        {
        }

        /// <summary>
        /// Construct from origin
        /// </summary>
        /// <param name="origin">Origin</param>
        internal MonitorEventPriorityDemotion(MonitorEvent origin)
            : base(origin)
        {
        }

        /// <summary>
        /// Convert to string
        /// </summary>
        /// <returns>String</returns>
        public override String ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());

            stringBuilder.AppendLine();
            // The property names say "Promoted" here too, but they hold the thread and process of
            // the demotion event.
            stringBuilder.AppendFormat("  Target TID: {0}, Target PID: {1}, New Priority: {2}, Previous Priority: {3}",
                PromotedThreadID,
                PromotedProcessID,
                NewPriority,
                OldPriority
                );

            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Monitor Event LocalMemoryAlloc
    /// </summary>
    public class MonitorEventLocalMemoryAlloc : MonitorEvent
    {
        /// <summary>
        /// Address
        /// </summary>
        public UInt64 Address
        {
            get;
            internal set;
        }

        /// <summary>
        /// Requested Size
        /// </summary>
        public UInt32 RequestedSize
        {
            get;
            internal set;
        }

        /// <summary>
        /// Flags
        /// </summary>
        public UInt32 Flags
        {
            get;
            internal set;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public MonitorEventLocalMemoryAlloc ()
            : base()
        {
        }

        /// <summary>
        /// Construct from origin
        /// </summary>
        /// <param name="origin">Origin</param>
        internal MonitorEventLocalMemoryAlloc(MonitorEvent origin)
            : base(origin)
        {
        }

        /// <summary>
        /// Convert to string
        /// </summary>
        /// <returns>String</returns>
        public override String ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());

            stringBuilder.AppendLine();
            // The flags are passed through the address formatter, so they print in the same hex
            // form as the address.
            stringBuilder.AppendFormat("  Address: {0}, Size: {1} bytes, Flags: {2}",
                MonitorEvent.FormatHexAddress(Address),
                RequestedSize,
                MonitorEvent.FormatHexAddress(Flags)
                );

            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Monitor Event LocalMemoryAllocFailed
    /// </summary>
    public class MonitorEventLocalMemoryAllocFailed : MonitorEvent
    {
        /// <summary>
        /// Error
        /// </summary>
        public UInt32 Error
        {
            get;
            internal set;
        }

        /// <summary>
        /// Requested Size
        /// </summary>
        public UInt32 RequestedSize
        {
            get;
            internal set;
        }

        /// <summary>
        /// Flags
        /// </summary>
        public UInt32 Flags
        {
            get;
            internal set;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public MonitorEventLocalMemoryAllocFailed()
            : base()
        {
        }

        /// <summary>
        /// Construct from origin
        /// </summary>
        /// <param name="origin">Origin</param>
        internal MonitorEventLocalMemoryAllocFailed(MonitorEvent origin)
            : base(origin)
        {
        }

        /// <summary>
        /// Convert to string
        /// </summary>
        /// <returns>String</returns>
        public override String ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());

            stringBuilder.AppendLine();
            // The error code is printed in decimal, while the flags are printed as hex through the
            // address formatter.
            stringBuilder.AppendFormat("  Error: {0}, Size: {1} bytes, Flags: {2}",
                Error,
                RequestedSize,
                MonitorEvent.FormatHexAddress(Flags)
                );

            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Monitor Event Data TLSAlloc
    /// </summary>
    public class MonitorEventTLSAlloc : MonitorEvent
    {
        /// <summary>
        /// Returned Index
        /// </summary>
        public UInt32 Index
        {
            get;
            internal set;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public MonitorEventTLSAlloc()
            : base()
        {
        }

        /// <summary>
        /// Construct from origin
        /// </summary>
        /// <param name="origin">Origin</param>
        internal MonitorEventTLSAlloc(MonitorEvent origin)
            : base(origin)
        {
        }

        /// <summary>
        /// Convert to string
        /// </summary>
        /// <returns>String</returns>
        public override String ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());

            stringBuilder.AppendLine();
            // The index is printed in decimal.
            stringBuilder.AppendFormat("  Index: {0}",
                Index
                );

            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Monitor Event Data TLSFree
    /// </summary>
    public class MonitorEventTLSFree : MonitorEvent
    {
        /// <summary>
        /// Index
        /// </summary>
        public UInt32 Index
        {
            get;
            internal set;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public MonitorEventTLSFree()
            : base()
        {
        }

        /// <summary>
        /// Construct from origin
        /// </summary>
        /// <param name="origin">Origin</param>
        internal MonitorEventTLSFree(MonitorEvent origin)
            : base(origin)
        {
        }

        /// <summary>
        /// Convert to string
        /// </summary>
        /// <returns>String</returns>
        public override String ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());

            stringBuilder.AppendLine();
            stringBuilder.AppendFormat("  Index: {0}",
                Index
                );

            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Monitor Event Data TLSFreeFail
    /// </summary>
    public class MonitorEventTLSFreeFail : MonitorEvent
    {
        /// <summary>
        /// Index
        /// </summary>
        public UInt32 Index
        {
            get;
            internal set;
        }

        /// <summary>
        /// Error
        /// </summary>
        public UInt32 Error
        {
            get;
            internal set;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public MonitorEventTLSFreeFail()
            : base()
        {
        }

        /// <summary>
        /// Construct from origin
        /// </summary>
        /// <param name="origin">Origin</param>
        internal MonitorEventTLSFreeFail(MonitorEvent origin)
            : base(origin)
        {
        }

        /// <summary>
        /// Convert to string
        /// </summary>
        /// <returns>String</returns>
        public override String ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());

            stringBuilder.AppendLine();
            // Both the index and the error code are printed in decimal.
            stringBuilder.AppendFormat("  Index: {0}, Error: {1}",
                Index,
                Error
                );

            return stringBuilder.ToString();
        }
    }
}
