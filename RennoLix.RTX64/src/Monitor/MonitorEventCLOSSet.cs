/*
 * Represents a monitor event recording a CLOS change for one thread. It stores the target thread
 * and process IDs plus the new and old CLOS values, and prints them on a second line under the
 * base event text.
 */
using System;
using System.Text;

namespace RennoLix.RTX64.Monitor
{
    public class MonitorEventCLOSSet : MonitorEvent
    {
        public uint TargetThreadID { get; internal set; }
        public uint TargetProcessID { get; internal set; }
        public uint newCLOS { get; internal set; }
        public uint oldCLOS { get; internal set; }


        public MonitorEventCLOSSet() : base()
        {
        }

        internal MonitorEventCLOSSet(MonitorEvent origin)
            : base(origin)
        {
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder(base.ToString());

            builder.AppendLine();

            // Example: Tid 12, Pid 4, new CLOS 2 and old CLOS 0 give "  Tid: 12, Pid: 4, New CLOS:
            // 2, Old CLOS: 0" on the line after the base text.
            builder.AppendFormat(String.Format("  Tid: {0}, Pid: {1}, New CLOS: {2}, Old CLOS: {3}",
                TargetThreadID, TargetProcessID, newCLOS, oldCLOS));

            return builder.ToString();
        }
    }
}
