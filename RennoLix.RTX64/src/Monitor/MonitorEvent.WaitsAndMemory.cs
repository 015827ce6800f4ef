/*
 * Defines the event records for interrupt releases, exceptions, ideal-processor and affinity
 * changes, waits, mutex and semaphore releases, sleeps, memory allocation, freeing and mapping,
 * time quantum expiry, module loads and file destruction. Each class derives from MonitorEvent and
 * adds typed properties whose setters are internal, so only code in the same assembly fills them
 * in. Each class has a public parameterless constructor and an internal constructor that passes an
 * existing MonitorEvent to the base. Every ToString takes the base class text, adds a line break,
 * then writes one line of labelled fields indented by two spaces, using FormatHexAddress for most
 * addresses and handles and OutputStringName for names. The two multi-handle wait classes then
 * append a block that lists each handle with its object type and ID, four per line.
 */
using System;
using System.Text;
using System.Linq;

namespace RennoLix.RTX64.Monitor
{
    /// <summary>
    /// Holds a handle, two routine addresses, a context value and a thread priority; unlike the
    /// message-based variant, its ToString formats a zero routine address the same way as any other
    /// value.
    /// </summary>
    public class MonitorEventInterruptLineBasedRelease : MonitorEvent
    {
        public UInt64 Handle { get; internal set; }
        /// <summary>
        /// The IST and ISR routine addresses are raw 64-bit values and always go through
        /// FormatHexAddress, zero included.
        /// </summary>
        public UInt64 ISTFunction { get; internal set; }
        public UInt64 ISRFunction { get; internal set; }
        public UInt64 Context { get; internal set; }
        /// <summary>
        /// Written in decimal, the only field of this event that does not go through
        /// FormatHexAddress.
        /// </summary>
        public UInt32 ISTThreadPriority { get; internal set; }

        /// <summary>
        /// The properties keep their default value of zero until assembly code sets them through
        /// the internal setters.
        /// </summary>
        public MonitorEventInterruptLineBasedRelease() : base()
        {
        }

        /// <summary>
        /// Hands an existing base event to the MonitorEvent constructor; the body is empty, so
        /// every property declared here stays zero until the caller assigns it.
        /// </summary>
        internal MonitorEventInterruptLineBasedRelease(MonitorEvent origin)
            : base(origin)
        {
        }

        /// <summary>
        /// Builds the base text, a line break, then one indented line with the five fields in
        /// declaration order; a priority of 5 ends the line with "IST Thread Priority: 5".
        /// </summary>
        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());
            stringBuilder.AppendLine();

            stringBuilder.AppendFormat("  Handle: {0}, IST Function Address: {1}, ISR Function Address: {2}, Context: {3}, IST Thread Priority: {4}",
                 FormatHexAddress(Handle),
                 FormatHexAddress(ISTFunction),
                 FormatHexAddress(ISRFunction),
                 FormatHexAddress(Context),
                 ISTThreadPriority);

            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Has the same five fields as the line-based release event, but its ToString shows
    /// "&lt;NONE&gt;" for a zero IST or ISR address instead of formatting it.
    /// </summary>
    public class MonitorEventInterruptMessagebasedRelease : MonitorEvent
    {
        public UInt64 Handle { get; internal set; }
        public UInt64 ISTFunction { get; internal set; }
        public UInt64 ISRFunction { get; internal set; }
        public UInt64 Context { get; internal set; }
        public UInt32 ISTThreadPriority { get; internal set; }

        public MonitorEventInterruptMessagebasedRelease() : base()
        {
        }

        /// <summary>
        /// The base receives the origin event; the subclass fields start at zero.
        /// </summary>
        internal MonitorEventInterruptMessagebasedRelease(MonitorEvent origin)
            : base(origin)
        {
        }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());
            stringBuilder.AppendLine();

            // Only the two routine addresses are checked for zero, so ISTFunction 0 prints "IST
            // Function Address: <NONE>" while a zero Handle or Context still goes through
            // FormatHexAddress.
            stringBuilder.AppendFormat("  Handle: {0}, IST Function Address: {1}, ISR Function Address: {2}, Context: {3}, IST Thread Priority: {4}",
                FormatHexAddress(Handle),
                ((ISTFunction == 0) ? "<NONE>" : FormatHexAddress(ISTFunction)),
                ((ISRFunction == 0) ? "<NONE>" : FormatHexAddress(ISRFunction)),
                FormatHexAddress(Context),
                ISTThreadPriority);

            return stringBuilder.ToString();
        }
    }
    /// <summary>
    /// Holds a 32-bit exception value and three 64-bit values that the output labels RIP, RSP and
    /// FP.
    /// </summary>
    public class MonitorEventExceptionInterrupt : MonitorEvent
    {
        /// <summary>
        /// Only 32 bits wide, unlike the three register values, but it is still passed through
        /// FormatHexAddress when printed.
        /// </summary>
        public UInt32 ExceptionValue { get; internal set; }
        public UInt64 ExceptionRIP { get; internal set; }
        public UInt64 ExceptionRSP { get; internal set; }
        public UInt64 ExceptionFP { get; internal set; }

        public MonitorEventExceptionInterrupt() : base()
        {
        }

        internal MonitorEventExceptionInterrupt(MonitorEvent origin)
            : base(origin)
        {
        }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());
            stringBuilder.AppendLine();

            // All four values go through FormatHexAddress and appear in declaration order:
            // exception value, RIP, RSP, FP.
            stringBuilder.AppendFormat("  Exception value: {0:X}, RIP: {1}, RSP: {2}, FP: {3}",
            FormatHexAddress(ExceptionValue),
            FormatHexAddress(ExceptionRIP),
            FormatHexAddress(ExceptionRSP),
            FormatHexAddress(ExceptionFP));

            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Holds the target thread's handle, its thread and process IDs, and the new and previous ideal
    /// processor numbers.
    /// </summary>
    public class MonitorEventIdealProcessorSet : MonitorEvent
    {
        public UInt64 TargetThreadHandle { get; internal set; }
        public UInt32 TargetThreadID { get; internal set; }
        public UInt32 TargetProcessID { get; internal set; }
        public UInt32 NewIdealProcessor { get; internal set; }
        public UInt32 PreviousIdealProcessor { get; internal set; }

        public MonitorEventIdealProcessorSet() : base()
        {
        }

        internal MonitorEventIdealProcessorSet(MonitorEvent origin)
            : base(origin)
        {
        }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());
            stringBuilder.AppendLine();

            // Only the handle is hex-formatted; the IDs and processor numbers are decimal, so a
            // move from processor 0 to processor 2 prints "New Ideal Processor: 2, Previous Ideal
            // Processor: 0".
            stringBuilder.AppendFormat("  Handle: {0}, Target TID: {1}, Target PID: {2}, New Ideal Processor: {3}, Previous Ideal Processor: {4}",
                 FormatHexAddress(TargetThreadHandle),
                 TargetThreadID,
                 TargetProcessID,
                 NewIdealProcessor,
                 PreviousIdealProcessor);

            return stringBuilder.ToString();
        }
    }
    /// <summary>
    /// Holds target thread and process IDs, the new and previous 64-bit affinity masks, and a
    /// single processor number.
    /// </summary>
    public class MonitorEventThreadAffinityMaskSet : MonitorEvent
    {
        public UInt32 TargetThreadID { get; internal set; }
        public UInt32 TargetProcessID { get; internal set; }
        public UInt64 NewAffinityMask { get; internal set; }
        public UInt64 PreviousAffinityMask { get; internal set; }
        /// <summary>
        /// A single 32-bit processor number, printed last in decimal.
        /// </summary>
        public UInt32 AffinedProcessor { get; internal set; }

        public MonitorEventThreadAffinityMaskSet() : base()
        {
        }

        internal MonitorEventThreadAffinityMaskSet(MonitorEvent origin)
            : base(origin)
        {
        }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());
            stringBuilder.AppendLine();

            // The masks are printed in decimal, not hex: a mask with bits 0 and 2 set (binary 101)
            // prints as 5, so the reader has to convert it to see which bits are set.
            stringBuilder.AppendFormat("  Target TID: {0}, Target PID: {1}, New Mask: {2}, Previous Mask: {3}, Affined Processor: {4}",
                 TargetThreadID,
                 TargetProcessID,
                 NewAffinityMask,
                 PreviousAffinityMask,
                 AffinedProcessor);

            return stringBuilder.ToString();
        }
    }
    /// <summary>
    /// Process-level form of the affinity event; it has the same mask and processor fields but no
    /// thread ID.
    /// </summary>
    public class MonitorEventProcessAffinityMaskSet : MonitorEvent
    {
        public UInt32 TargetProcessID { get; internal set; }
        public UInt64 NewAffinityMask { get; internal set; }
        public UInt64 PreviousAffinityMask { get; internal set; }
        public UInt32 AffinedProcessor { get; internal set; }

        public MonitorEventProcessAffinityMaskSet() : base()
        {
        }

        internal MonitorEventProcessAffinityMaskSet(MonitorEvent origin)
            : base(origin)
        {
        }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());
            stringBuilder.AppendLine();

            // As in the thread variant, both masks print in decimal; a mask of 0xF prints as 15.
            stringBuilder.AppendFormat("  Target PID: {0}, New Mask: {1}, Previous Mask: {2}, Affined Processor: {3}",
                 TargetProcessID,
                 NewAffinityMask,
                 PreviousAffinityMask,
                 AffinedProcessor);

            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Describes a wait on one handle: the handle, the timeout, the kind of object and the number
    /// of waiting threads.
    /// </summary>
    public class MonitorEventWFSOEXWait : MonitorEvent
    {
        public UInt64 Handle { get; internal set; }
        /// <summary>
        /// The raw 64-bit count as received; ToString labels it as 100-ns units without converting
        /// it.
        /// </summary>
        public UInt64 Timeout { get; internal set; }
        /// <summary>
        /// An enum defined elsewhere; its ToString gives the member name for a named value.
        /// </summary>
        public ObjectType WaitObjectType { get; internal set; }
        public UInt32 WaitingThreadCount { get; internal set; }

        public MonitorEventWFSOEXWait() : base()
        {
        }

        internal MonitorEventWFSOEXWait(MonitorEvent origin)
            : base(origin)
        {
        }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());
            stringBuilder.AppendLine();

            // Argument {1} is used twice, once in decimal and once as 16 uppercase hex digits, so
            // a Timeout of 10000 prints "10000 (0x0000000000002710)".
            stringBuilder.AppendFormat("  Handle: {0}, Timeout: {1} (0x{1:X016}) 100-ns units, Object Type: {2}, Waiting Threads: {3}",
                 FormatHexAddress(Handle),
                 Timeout,
                 this.WaitObjectType.ToString(),
                 WaitingThreadCount);

            return stringBuilder.ToString();
        }
    }
    /// <summary>
    /// Return-side form of the single-handle wait: the wait fields plus the return value and the
    /// unique ID of the signalled object.
    /// </summary>
    public class MonitorEventWFSOEXReturned : MonitorEvent
    {
        public UInt64 Handle { get; internal set; }
        public UInt64 Timeout { get; internal set; }
        public ObjectType WaitObjectType { get; internal set; }
        /// <summary>
        /// Stored as a raw 32-bit number and turned into a WAIT_OBJECT_RETURN name only when
        /// printed.
        /// </summary>
        public UInt32 ReturnValue { get; internal set; }
        public UInt32 WaitingThreadCount { get; internal set; }
        public UInt64 SignaledObjectUniqueID { get; internal set; }

        public MonitorEventWFSOEXReturned() : base()
        {
        }

        internal MonitorEventWFSOEXReturned(MonitorEvent origin)
            : base(origin)
        {
        }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());
            stringBuilder.AppendLine();

            // The output order differs from the property order: waiting threads come before the
            // return value, and the signalled object ID comes last, in decimal.
            stringBuilder.AppendFormat("  Handle: {0}, Timeout: {1} (0x{1:X016}) 100-ns units, Object Type: {2}, Waiting Threads: {3}, Return Value: {4}, Waited-on Object ID: {5}",
                 FormatHexAddress(Handle),
                 Timeout,
                 this.WaitObjectType.ToString(),
                 WaitingThreadCount,
                 ((WAIT_OBJECT_RETURN)ReturnValue).ToString(),
                 SignaledObjectUniqueID);

            return stringBuilder.ToString();
        }
    }
    /// <summary>
    /// Describes a wait on several handles; Count sets how many entries of the three parallel
    /// arrays the listing reads.
    /// </summary>
    public class MonitorEventWFMOEXWait : MonitorEvent
    {
        public UInt32 Count { get; internal set; }
        /// <summary>
        /// Handles, ObjectTypes and ObjectUniqueIDs are parallel arrays: entry i of each describes
        /// the same waited-on object, and the listing prints them together.
        /// </summary>
        public UInt64[] Handles { get; internal set; }
        public UInt64 Timeout { get; internal set; }
        public ObjectType[] ObjectTypes { get; internal set; }
        public UInt64[] ObjectUniqueIDs { get; internal set; }


        public MonitorEventWFMOEXWait() : base()
        {
        }

        /// <summary>
        /// Public here but private in the returned-wait class; both versions build the same
        /// listing.
        /// </summary>
        public string FormatHandlesToString()
        {
            StringBuilder stringBuilder = new StringBuilder("  ");

            // Reads indexes 0 to Count-1 from all three arrays, so each array must hold at least
            // Count entries or indexing throws IndexOutOfRangeException, and a null array throws
            // as soon as Count is above zero. With Count 0 the result is just the two leading
            // spaces.
            for (int index = 0; index < Count; index++)
            {
                // Starts a new line before entries 4, 8, 12 and so on, giving four entries per
                // line: Count 6 puts entries 0 to 3 on the first line and 4 and 5 on the second.
                // The index-0 test keeps the listing from opening with an empty line, and only the
                // first line gets the two-space indent from the builder's initial text.
                if (((index % 4) == 0) && (index != 0))
                {
                    stringBuilder.AppendLine();
                }

                // Each entry is the formatted handle, the type name and the decimal ID, separated
                // by spaces and ended by a tab, so every line ends with a tab.
                stringBuilder.AppendFormat("{0} {1} {2}\t", FormatHexAddress(Handles[index]), ObjectTypes[index].ToString(), ObjectUniqueIDs[index].ToString());
            }

            return stringBuilder.ToString();
        }

        internal MonitorEventWFMOEXWait(MonitorEvent origin)
            : base(origin)
        {
        }

        /// <summary>
        /// Writes the timeout and count line, then the handle listing on the line below.
        /// </summary>
        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());
            stringBuilder.AppendLine();

            // Placeholder {0} is repeated to show the same timeout in decimal and as 16 hex
            // digits.
            stringBuilder.AppendFormat("  Timeout: {0} (0x{0:X016}) 100-ns units, Handle Count: {1}",
                Timeout,
                Count);
            stringBuilder.AppendLine();
            stringBuilder.Append(FormatHandlesToString());
            return stringBuilder.ToString();
        }
    }
    /// <summary>
    /// Return-side form of the multi-handle wait, adding the raw return value to the same parallel
    /// arrays.
    /// </summary>
    public class MonitorEventWFMOEXReturned : MonitorEvent
    {
        public UInt32 Count { get; internal set; }
        public UInt64[] Handles { get; internal set; }
        public UInt64 Timeout { get; internal set; }
        public ObjectType[] ObjectTypes { get; internal set; }
        /// <summary>
        /// Unlike the single-handle returned event, this value is printed as a plain decimal number
        /// rather than through WAIT_OBJECT_RETURN.
        /// </summary>
        public UInt32 ReturnValue { get; internal set; }
        public UInt64[] ObjectUniqueIDs { get; internal set; }

        public MonitorEventWFMOEXReturned() : base()
        {
        }

        /// <summary>
        /// Has no access modifier, so it is private and callable only inside this class; it uses
        /// the same four-per-line layout and needs all three arrays to hold at least Count entries.
        /// </summary>
        string FormatHandlesToString()
        {
            StringBuilder stringBuilder = new StringBuilder("  ");

            for (int index = 0; index < Count; index++)
            {
                if (((index % 4) == 0) && (index != 0))
                {
                    stringBuilder.AppendLine();
                }

                stringBuilder.AppendFormat("{0} {1} {2}\t", FormatHexAddress(Handles[index]), ObjectTypes[index].ToString(), ObjectUniqueIDs[index].ToString());
            }

            return stringBuilder.ToString();
        }

        internal MonitorEventWFMOEXReturned(MonitorEvent origin)
            : base(origin)
        {
        }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());
            stringBuilder.AppendLine();

            stringBuilder.AppendFormat("  Timeout: {0} (0x{0:X016}) 100-ns units, Handle Count: {1}, Return Value: {2}",
                Timeout,
                Count,
                ReturnValue);
            stringBuilder.AppendLine();
            // The listing follows on its own line, after the line with the timeout, count and
            // return value.
            stringBuilder.Append(FormatHandlesToString());
            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Holds a mutex count, the number of waiting threads, the handle and a name.
    /// </summary>
    public class MonitorEventMutexRelease : MonitorEvent
    {
        public UInt32 MutexCount { get; internal set; }
        public UInt32 ThreadWaitingCount { get; internal set; }
        public UInt64 Handle { get; internal set; }
        /// <summary>
        /// Printed through OutputStringName from the base class rather than written directly.
        /// </summary>
        public string Name { get; internal set; }

        public MonitorEventMutexRelease() : base()
        {
        }

        internal MonitorEventMutexRelease(MonitorEvent origin)
            : base(origin)
        {
        }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());
            stringBuilder.AppendLine();

            stringBuilder.AppendFormat("  Handle: {0}, Mutex Count: {1}, Threads Waiting: {2}, Name: {3}",
                 FormatHexAddress(Handle),
                 MutexCount,
                 ThreadWaitingCount,
                 OutputStringName(Name));

            return stringBuilder.ToString();
        }
    }
    /// <summary>
    /// Holds the amount released, the count before and after, waiting threads, a name and the
    /// handle.
    /// </summary>
    public class MonitorEventSemaphoreRelease : MonitorEvent
    {
        public UInt32 ReleaseCount { get; internal set; }
        public UInt32 NewCount { get; internal set; }
        public UInt32 PreviousCount { get; internal set; }
        public UInt32 ThreadWaitingCount { get; internal set; }
        public string Name { get; internal set; }
        public UInt64 Handle { get; internal set; }

        public MonitorEventSemaphoreRelease() : base()
        {
        }

        internal MonitorEventSemaphoreRelease(MonitorEvent origin)
            : base(origin)
        {
        }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());
            stringBuilder.AppendLine();

            // Handle is written here as a plain decimal number, not through FormatHexAddress as in
            // the other handle fields, and the name goes through OutputStringName.
            stringBuilder.AppendFormat("  Release Count: {0}, New Count: {1}, Previous Count: {2}, Threads Waiting: {3}, Handle: {4}, Name: {5}",
                 ReleaseCount,
                 NewCount,
                 PreviousCount,
                 ThreadWaitingCount,
                 Handle,
                 OutputStringName(this.Name));

            return stringBuilder.ToString();
        }
    }
    /// <summary>
    /// Holds only a sleep duration.
    /// </summary>
    public class MonitorEventThreadSleep : MonitorEvent
    {
        public UInt64 Duration { get; internal set; }

        public MonitorEventThreadSleep() : base()
        {
        }
        internal MonitorEventThreadSleep(MonitorEvent origin)
            : base(origin)
        {
        }
        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());
            stringBuilder.AppendLine();

            // Printed as stored with no conversion, so a Duration of 10000 prints "10000 100-ns
            // units", which is one millisecond.
            stringBuilder.AppendFormat("  Sleep Duration: {0} 100-ns units",
                 Duration);

            return stringBuilder.ToString();
        }
    }
    
    /// <summary>
    /// Holds the address and byte size of an allocation.
    /// </summary>
    public class MonitorEventWindowsMemoryAlloc : MonitorEvent
    {
        public UInt64 Address { get; internal set; }
        /// <summary>
        /// A 32-bit size, so it can hold at most 4294967295 bytes; the reallocation event uses
        /// 64-bit sizes instead.
        /// </summary>
        public UInt32 Size { get; internal set; }

        public MonitorEventWindowsMemoryAlloc() : base()
        {
        }

        internal MonitorEventWindowsMemoryAlloc(MonitorEvent origin)
            : base(origin)
        {
        }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());
            stringBuilder.AppendLine();

            stringBuilder.AppendFormat("  Address: {0}, Size: {1} bytes",
                 FormatHexAddress(Address),
                 Size);

            return stringBuilder.ToString();
        }
    }
    /// <summary>
    /// Holds only the requested size, because no address exists for a failed allocation.
    /// </summary>
    public class MonitorEventWindowsMemoryAllocFailed : MonitorEvent
    {
        public UInt32 Size { get; internal set; }

        public MonitorEventWindowsMemoryAllocFailed() : base()
        {
        }

        internal MonitorEventWindowsMemoryAllocFailed(MonitorEvent origin)
            : base(origin)
        {
        }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());
            stringBuilder.AppendLine();

            stringBuilder.AppendFormat("  Size: {0} bytes",
                Size);

            return stringBuilder.ToString();
        }
    }
    /// <summary>
    /// Holds the address, the byte size and an upper physical address limit for a contiguous
    /// allocation.
    /// </summary>
    public class MonitorEventContiguousMemoryAlloc : MonitorEvent
    {
        public UInt64 Address { get; internal set; }
        public UInt32 Size { get; internal set; }
        /// <summary>
        /// Shown in the output under the label Max Address.
        /// </summary>
        public UInt64 PhysicalAddressLimit { get; internal set; }

        public MonitorEventContiguousMemoryAlloc() : base()
        {
        }
        internal MonitorEventContiguousMemoryAlloc(MonitorEvent origin)
            : base(origin)
        {
        }
        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());
            stringBuilder.AppendLine();

            // The output order is address, limit, then size, not the property order.
            stringBuilder.AppendFormat("  Address: {0}, Max Address: {1}, Size: {2} bytes",
                 FormatHexAddress(Address),
                 FormatHexAddress(PhysicalAddressLimit),
                 Size);

            return stringBuilder.ToString();
        }
    }
    /// <summary>
    /// Failure form of the contiguous allocation, holding only the size and the address limit.
    /// </summary>
    public class MonitorEventContiguousMemoryAllocFailed : MonitorEvent
    {
        public UInt32 Size { get; internal set; }
        public UInt64 PhysicalAddressLimit { get; internal set; }

        public MonitorEventContiguousMemoryAllocFailed() : base()
        {
        }

        internal MonitorEventContiguousMemoryAllocFailed(MonitorEvent origin)
            : base(origin)
        {
        }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());
            stringBuilder.AppendLine();

            stringBuilder.AppendFormat("  Max Address: {0}, Size: {1} bytes",
                 FormatHexAddress(PhysicalAddressLimit),
                Size);

            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Holds the address, the size, lower and upper address limits, a boundary multiple and a
    /// numeric cache type.
    /// </summary>
    public class MonitorEventContiguousMemoryAllocSpecifyCache : MonitorEvent
    {
        public UInt64 Address { get; internal set; }
        public UInt32 Size { get; internal set; }
        public UInt64 PhysicalAddressLimitLow { get; internal set; }
        public UInt64 PhysicalAddressLimitHigh { get; internal set; }
        public UInt64 BoundaryPhysicalAddressMultiple { get; internal set; }
        /// <summary>
        /// A raw 32-bit number printed in decimal, unlike the memory-map event, whose cache type is
        /// the MEMORY_CACHING_TYPE enum and prints as a name.
        /// </summary>
        public UInt32 CacheType { get; internal set; }

        public MonitorEventContiguousMemoryAllocSpecifyCache() : base()
        {
        }

        internal MonitorEventContiguousMemoryAllocSpecifyCache(MonitorEvent origin)
            : base(origin)
        {
        }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());
            stringBuilder.AppendLine();

            // The four 64-bit values go through FormatHexAddress; size and cache type are printed
            // in decimal.
            stringBuilder.AppendFormat("  Memory Address: {0}, Minimum Address: {1}, Maximum Address: {2}, Boundry Multiple: {3}, Size: {4} bytes, Cache Type: {5}",
                 FormatHexAddress(Address),
                 FormatHexAddress(PhysicalAddressLimitLow),
                 FormatHexAddress(PhysicalAddressLimitHigh),
                 FormatHexAddress(BoundaryPhysicalAddressMultiple),
                 Size,
                 CacheType);

            return stringBuilder.ToString();
        }
    }
    /// <summary>
    /// Failure form of the allocation above, with every field except the resulting address.
    /// </summary>
    public class MonitorEventContiguousMemoryAllocSpecifyCacheFailed : MonitorEvent
    {
        public UInt32 Size { get; internal set; }
        public UInt64 PhysicalAddressLimitLow { get; internal set; }
        public UInt64 PhysicalAddressLimitHigh { get; internal set; }
        public UInt64 BoundaryPhysicalAddressMultiple { get; internal set; }
        public UInt32 CacheType { get; internal set; }

        public MonitorEventContiguousMemoryAllocSpecifyCacheFailed() : base()
        {
        }

        internal MonitorEventContiguousMemoryAllocSpecifyCacheFailed(MonitorEvent origin)
            : base(origin)
        {
        }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());
            stringBuilder.AppendLine();

            stringBuilder.AppendFormat("  Minimum Address: {0}, Maximum Address: {1}, Boundry Multiple: {2}, Size: {3} bytes, Cache Type: {4}",
                 FormatHexAddress(PhysicalAddressLimitLow),
                 FormatHexAddress(PhysicalAddressLimitHigh),
                 FormatHexAddress(BoundaryPhysicalAddressMultiple),
                 Size,
                 CacheType);

            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Holds the address, size, heap handle and flags of a heap allocation.
    /// </summary>
    public class MonitorEventHeapAlloc : MonitorEvent
    {
        public UInt64 Address { get; internal set; }
        public UInt32 Size { get; internal set; }
        public UInt64 Handle { get; internal set; }
        public UInt32 Flags { get; internal set; }

        public MonitorEventHeapAlloc() : base()
        {
        }

        internal MonitorEventHeapAlloc(MonitorEvent origin)
            : base(origin)
        {
        }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());
            stringBuilder.AppendLine();

            // Flags print as unpadded uppercase hex after a literal 0x: 12 prints "0xC" and 0
            // prints "0x0".
            stringBuilder.AppendFormat("  Address: {0}, Size: {1} bytes, Handle: {2}, Flags: 0x{3:X}",
                 FormatHexAddress(Address),
                 Size,
                 FormatHexAddress(Handle),
                 Flags);

            return stringBuilder.ToString();
        }
    }
    /// <summary>
    /// Holds the size, handle and flags of the request, with no address.
    /// </summary>
    public class MonitorEventHeapAllocFailed : MonitorEvent
    {
        public UInt32 Size { get; internal set; }
        public UInt64 Handle { get; internal set; }
        public UInt32 Flags { get; internal set; }


        public MonitorEventHeapAllocFailed() : base()
        {
        }

        internal MonitorEventHeapAllocFailed(MonitorEvent origin)
            : base(origin)
        {
        }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());
            stringBuilder.AppendLine();

            stringBuilder.AppendFormat("  Size: {0} bytes, Handle: {1}, Flags: 0x{2:X}",
                 Size,
                 FormatHexAddress(Handle),
                 Flags);

            return stringBuilder.ToString();
        }
    }
    /// <summary>
    /// Holds the old and new addresses and the old and new sizes, with 64-bit sizes unlike the
    /// 32-bit Size of the allocation events, plus the heap handle and flags.
    /// </summary>
    public class MonitorEventHeapReAlloc : MonitorEvent
    {
        public UInt64 OldAddress { get; internal set; }
        public UInt64 NewAddress { get; internal set; }
        public UInt64 OldSize { get; internal set; }
        public UInt64 NewSize { get; internal set; }
        public UInt64 Handle { get; internal set; }
        public UInt32 Flags { get; internal set; }


        public MonitorEventHeapReAlloc() : base()
        {
        }
        internal MonitorEventHeapReAlloc(MonitorEvent origin)
            : base(origin)
        {
        }
        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());
            stringBuilder.AppendLine();

            // Sizes print in decimal, addresses and the handle through FormatHexAddress, and flags
            // as 0x followed by hex.
            stringBuilder.AppendFormat("  Old address: {0}, New address: {1}, Old size: {2} bytes, New size: {3} bytes, Handle: {4}, Flags: 0x{5:X}",
                 FormatHexAddress(OldAddress),
                 FormatHexAddress(NewAddress),
                 OldSize,
                 NewSize,
                 FormatHexAddress(Handle),
                 Flags);

            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Holds only the freed address.
    /// </summary>
    public class MonitorEventWindowsMemoryFree : MonitorEvent
    {
        public UInt64 Address { get; internal set; }

        public MonitorEventWindowsMemoryFree() : base()
        {
        }

        internal MonitorEventWindowsMemoryFree(MonitorEvent origin)
            : base(origin)
        {
        }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());
            stringBuilder.AppendLine();

            stringBuilder.AppendFormat("  Address: {0}",
                 FormatHexAddress(Address));

            return stringBuilder.ToString();
        }
    }
    /// <summary>
    /// Failure form of the free, adding a numeric error.
    /// </summary>
    public class MonitorEventWindowsMemoryFreeFail : MonitorEvent
    {
        public UInt64 Address { get; internal set; }
        /// <summary>
        /// A raw 32-bit code printed in decimal with no name lookup.
        /// </summary>
        public UInt32 Error { get; internal set; }

        public MonitorEventWindowsMemoryFreeFail() : base()
        {
        }
        internal MonitorEventWindowsMemoryFreeFail(MonitorEvent origin)
            : base(origin)
        {
        }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());
            stringBuilder.AppendLine();

            stringBuilder.AppendFormat("  Address: {0}, Error: {1}",
                 FormatHexAddress(Address),
                Error);

            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Holds only the address and prints the same line as the other free events.
    /// </summary>
    public class MonitorEventLocalMemoryFree : MonitorEvent
    {
        public UInt64 Address { get; internal set; }

        public MonitorEventLocalMemoryFree() : base()
        {
        }
        internal MonitorEventLocalMemoryFree(MonitorEvent origin)
            : base(origin)
        {
        }
        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());
            stringBuilder.AppendLine();

            stringBuilder.AppendFormat("  Address: {0}",
                 FormatHexAddress(Address));

            return stringBuilder.ToString();
        }
    }
    /// <summary>
    /// Holds the address and a raw error code, which is printed in decimal.
    /// </summary>
    public class MonitorEventLocalMemoryFreeFail : MonitorEvent
    {
        public UInt64 Address { get; internal set; }
        public UInt32 Error { get; internal set; }

        public MonitorEventLocalMemoryFreeFail() : base()
        {
        }

        internal MonitorEventLocalMemoryFreeFail(MonitorEvent origin)
            : base(origin)
        {
        }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());
            stringBuilder.AppendLine();

            stringBuilder.AppendFormat("  Address: {0}, Error: {1}",
                 FormatHexAddress(Address),
                Error);

            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Holds only the address of the contiguous block.
    /// </summary>
    public class MonitorEventContiguousMemoryFree : MonitorEvent
    {
        public UInt64 Address { get; internal set; }

        public MonitorEventContiguousMemoryFree() : base()
        {
        }

        internal MonitorEventContiguousMemoryFree(MonitorEvent origin)
            : base(origin)
        {
        }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());
            stringBuilder.AppendLine();

            stringBuilder.AppendFormat("  Address: {0}",
                 FormatHexAddress(Address));

            return stringBuilder.ToString();
        }
    }
    /// <summary>
    /// Holds the address and a raw error code printed in decimal.
    /// </summary>
    public class MonitorEventContiguousMemoryFreeFail : MonitorEvent
    {
        public UInt64 Address { get; internal set; }
        public UInt32 Error { get; internal set; }

        public MonitorEventContiguousMemoryFreeFail() : base()
        {
        }

        internal MonitorEventContiguousMemoryFreeFail(MonitorEvent origin)
            : base(origin)
        {
        }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());
            stringBuilder.AppendLine();

            stringBuilder.AppendFormat("  Address: {0}, Error: {1}",
                 FormatHexAddress(Address),
                Error);

            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Holds the address, heap handle and flags; flags use the same 0x-plus-hex form as the
    /// allocation events.
    /// </summary>
    public class MonitorEventHeapFree : MonitorEvent
    {
        public UInt64 Address { get; internal set; }
        public UInt64 Handle { get; internal set; }
        public UInt32 Flags { get; internal set; }

        public MonitorEventHeapFree() : base()
        {
        }
        internal MonitorEventHeapFree(MonitorEvent origin)
            : base(origin)
        {
        }
        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());
            stringBuilder.AppendLine();

            stringBuilder.AppendFormat("  Address: {0}, Handle: {1}, Flags: 0x{2:X}",
                 FormatHexAddress(Address),
                 FormatHexAddress(Handle),
                 Flags);

            return stringBuilder.ToString();
        }
    }
    /// <summary>
    /// Adds a decimal error code to the heap free fields.
    /// </summary>
    public class MonitorEventHeapFreeFail : MonitorEvent
    {
        public UInt64 Address { get; internal set; }
        public UInt64 Handle { get; internal set; }
        public UInt32 Flags { get; internal set; }
        public UInt32 Error { get; internal set; }

        public MonitorEventHeapFreeFail() : base()
        {
        }
        internal MonitorEventHeapFreeFail(MonitorEvent origin)
            : base(origin)
        {
        }
        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());
            stringBuilder.AppendLine();

            stringBuilder.AppendFormat("  Address: {0}, Handle: {1}, Flags: 0x{2:X}, Error: {3}",
                 FormatHexAddress(Address),
                 FormatHexAddress(Handle),
                 Flags,
                 Error);

            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Holds two pairs of thread and process IDs, a quantum value and a priority.
    /// </summary>
    public class MonitorEventTimeQuantumExpired : MonitorEvent
    {
        public UInt32 ExpiredThreadID { get; internal set; }
        public UInt32 ThreadID { get; internal set; }
        public UInt32 ExpiredProcessID { get; internal set; }
        public UInt32 ProcessID { get; internal set; }
        public UInt64 Quantum { get; internal set; }
        public UInt32 Priority { get; internal set; }

        public MonitorEventTimeQuantumExpired() : base()
        {
        }

        internal MonitorEventTimeQuantumExpired(MonitorEvent origin)
            : base(origin)
        {
        }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());
            stringBuilder.AppendLine();
            // The indent is appended on its own because the first group of fields may be left out.
            stringBuilder.Append("  ");

            // The thread and process IDs are written only when the base event's Version is 1001 or
            // higher; otherwise the line holds only quantum and priority, for example "  Time
            // Quantum: 50 us, Priority: 10".
            if (this.Version >= 1001)
            {
                stringBuilder.AppendFormat("Thread ID: {0}, Process ID: {1}, ", ExpiredThreadID, ExpiredProcessID);
            }

            // Quantum is printed as stored, with a microseconds label.
            stringBuilder.AppendFormat("Time Quantum: {0} us, Priority: {1}",
                 Quantum,
                 Priority);

            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Holds the virtual and physical addresses, the byte size and a MEMORY_CACHING_TYPE value.
    /// </summary>
    public class MonitorEventMemoryMap : MonitorEvent
    {
        public UInt64 VirtualAddress { get; internal set; }
        public UInt64 PhysicalAddress { get; internal set; }
        public UInt32 Size { get; internal set; }
        public MEMORY_CACHING_TYPE CacheType { get; internal set; }

        public MonitorEventMemoryMap() : base()
        {
        }

        internal MonitorEventMemoryMap(MonitorEvent origin)
            : base(origin)
        {
        }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());
            stringBuilder.AppendLine();

            // CacheType is an enum, so AppendFormat writes its member name for a named value.
            stringBuilder.AppendFormat("  Virtual Address: {0}, Physical Address: {1}, Size: {2} bytes, Cache Type: {3}",
                 FormatHexAddress(VirtualAddress),
                 FormatHexAddress(PhysicalAddress),
                 Size,
                 CacheType);

            return stringBuilder.ToString();
        }
    }
    /// <summary>
    /// Holds a 64-bit byte amount by which local memory grew.
    /// </summary>
    public class MonitorEventLocalMemoryExpand : MonitorEvent
    {
        public UInt64 ExpandSize { get; internal set; }

        public MonitorEventLocalMemoryExpand() : base()
        {
        }

        internal MonitorEventLocalMemoryExpand(MonitorEvent origin)
            : base(origin)
        {
        }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());
            stringBuilder.AppendLine();

            // Printed in decimal with a bytes label, with no unit conversion.
            stringBuilder.AppendFormat("  Expand Size: {0} bytes",
                 ExpandSize);

            return stringBuilder.ToString();
        }
    }
    /// <summary>
    /// Holds a 64-bit byte amount by which local memory shrank.
    /// </summary>
    public class MonitorEventLocalMemoryShrink : MonitorEvent
    {
        public UInt64 ShrinkSize { get; internal set; }

        public MonitorEventLocalMemoryShrink() : base()
        {
        }
        internal MonitorEventLocalMemoryShrink(MonitorEvent origin)
            : base(origin)
        {
        }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());
            stringBuilder.AppendLine();

            stringBuilder.AppendFormat("  Shrink Size: {0} bytes",
                 ShrinkSize);

            return stringBuilder.ToString();
        }
    }
    /// <summary>
    /// Holds only the virtual address that was unmapped.
    /// </summary>
    public class MonitorEventMemoryUnmap : MonitorEvent
    {
        public UInt64 VirtualAddress { get; internal set; }

        public MonitorEventMemoryUnmap() : base()
        {
        }
        internal MonitorEventMemoryUnmap(MonitorEvent origin)
            : base(origin)
        {
        }
        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());
            stringBuilder.AppendLine();

            stringBuilder.AppendFormat("  Virtual Address: {0}",
                 FormatHexAddress(VirtualAddress));

            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Holds the module path as a string.
    /// </summary>
    public class MonitorEventModuleLoad : MonitorEvent
    {
        public string Pathname { get; internal set; }

        public MonitorEventModuleLoad() : base()
        {
        }
        internal MonitorEventModuleLoad(MonitorEvent origin)
            : base(origin)
        {
        }
        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());
            stringBuilder.AppendLine();
            // TrimEnd removes any run of trailing spaces, newlines and NUL characters, so "abc"
            // followed by two NULs, a space and a newline becomes "abc"; a trailing carriage
            // return is not in the set and stays. A null Pathname makes this call throw
            // NullReferenceException.
            char[] charsToTrim = { ' ', '\n', '\0' };
            stringBuilder.AppendFormat("  Path: {0}",
                 Pathname.TrimEnd(charsToTrim));

            return stringBuilder.ToString();
        }
    }
    /// <summary>
    /// Holds the file's handle and name.
    /// </summary>
    public class MonitorEventFileDestroy : MonitorEvent
    {
        public UInt64 Handle { get; internal set; }
        public string FileName { get; internal set; }

        public MonitorEventFileDestroy() : base()
        {
        }
        internal MonitorEventFileDestroy(MonitorEvent origin)
            : base(origin)
        {
        }
        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());
            stringBuilder.AppendLine();

            char[] charsToTrim = { ' ', '\n', '\0' };
            // FileName gets the same trailing trim of spaces, newlines and NUL characters as the
            // module path, and a null name throws here as well.
            stringBuilder.AppendFormat("  Handle: {0}, Pathname: {1}",
                 FormatHexAddress(Handle),
                 FileName.TrimEnd(charsToTrim));

            return stringBuilder.ToString();
        }
    }
}
