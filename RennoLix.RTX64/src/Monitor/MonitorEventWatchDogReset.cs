/*
 * Holds the affinity of a watchdog reset event. It prints the affinity, formatted by the base
 * class's FormatHexAddress, as an indented "Affinity:" line after the base event text.
 */
using System;
using System.Text;

namespace RennoLix.RTX64.Monitor
{

    public class MonitorEventWatchdogReset : MonitorEvent
    {
        public ulong Affinity { get; internal set; }


        public MonitorEventWatchdogReset() : base()
        {
        }

        internal MonitorEventWatchdogReset(MonitorEvent origin)
            : base(origin)
        {
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder(base.ToString());

            builder.AppendLine();

            builder.AppendFormat(String.Format("  Affinity: " +
                FormatHexAddress(Affinity)));

            return builder.ToString();
        }
    }
}
