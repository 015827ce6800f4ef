/*
 * Captures the state of a newly opened thread (handle, IDs, stack, start routine and argument,
 * scheduling, affinity, state and flags) and prints it as one long line after the base event text.
 * ToString settles the proxy prefix from Version and IsProxyThread before it calls the base
 * ToString.
 */
using System;
using System.Text;

namespace RennoLix.RTX64.Monitor
{
    public class MonitorEventThreadOpen : MonitorEvent
    {
        public uint ThreadID { get; internal set; }
        public uint CurrentProcessID { get; internal set; }
        public uint StackSize { get; internal set; }
        public ulong StartFunction { get; internal set; }
        public ulong Argument { get; internal set; }
        public uint Priority { get; internal set; }
        public uint SuspendCount { get; internal set; }
        public ulong TimeQuantum { get; internal set; }
        public ulong ProcessAffinityMask { get; internal set; }
        public uint AffinedProcessor { get; internal set; }
        public ushort State { get; internal set; }
        public ushort ReferenceCount { get; internal set; }
        public bool IsProxyThread { get; internal set; }
        public uint Flags { get; internal set; }
        public ulong Handle { get; internal set; }


        public MonitorEventThreadOpen() : base()
        {
        }

        internal MonitorEventThreadOpen(MonitorEvent origin)
            : base(origin)
        {
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();

            // Append the base class contents. This needs to be done here so
            // that the proxy prefix can be determined prior to printing out
            // the full event.
            if (Version >= 1001 && IsProxyThread)
            {
                UseProxyPrefix = true;
            }

            builder.Append(base.ToString());

            // Append subclass contents
            builder.AppendLine();

            // Three format strings are joined into one line. The affinity mask is padded to
            // sixteen uppercase hex digits, so 5 prints as 0x0000000000000005. State and Flags
            // print as unpadded hex, so 255 prints as 0xFF. TimeQuantum is labelled in
            // microseconds.
            builder.AppendFormat(String.Format("  Handle: {0}, Spawned TID: {1}, Owner PID: {2}, Stack Size: {3} bytes, Start Function: {4}, ",
                                               FormatHexAddress(Handle), ThreadID, CurrentProcessID, StackSize, FormatHexAddress(StartFunction)) +
                                 String.Format("Argument: {0}, Process Affinity: 0x{1:X016}, Ideal Processor: {2}, Priority: {3}, Suspend Count: {4}, Time Quantum: {5} us, ",
                                 FormatHexAddress(Argument), ProcessAffinityMask, AffinedProcessor, Priority, SuspendCount, TimeQuantum) +
                                 String.Format("State: 0x{0:X}, Reference Count: {1}, Flags: 0x{2:X}",
                                 State, ReferenceCount, Flags));

            return builder.ToString();
        }
    }
}
