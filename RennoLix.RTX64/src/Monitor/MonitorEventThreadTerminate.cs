/*
 * Holds a thread-termination event's exit codes and prints the base event text followed by one
 * line with the exit code.
 */
using System.Text;

namespace RennoLix.RTX64.Monitor
{
    public class MonitorEventThreadTerminate : MonitorEvent
    {
        public uint ThreadExitCode { get; internal set; }
        public uint ExitCode { get; internal set; }

        public MonitorEventThreadTerminate() : base()
        {
        }

        internal MonitorEventThreadTerminate(MonitorEvent origin)
            : base(origin)
        {
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder(base.ToString());

            builder.AppendLine();

            // The printed value comes from ThreadExitCode; ExitCode is stored but not shown.
            builder.AppendFormat(" Exit Code:{0}",ThreadExitCode);

            return builder.ToString();
        }

    }
}
