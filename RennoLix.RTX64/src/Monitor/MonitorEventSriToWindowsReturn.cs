/*
 * Covers the return side of an SRI-to-Windows call. It carries the same two names and prints the
 * base text plus the trimmed SRI name.
 */
using System.Text;

namespace RennoLix.RTX64.Monitor
{
    public class MonitorEventSriToWindowsReturn : MonitorEvent
    {
        public string SRIFunctionName { get; internal set; }
        public string FunctionName { get; internal set; }

        public MonitorEventSriToWindowsReturn() : base()
        {
        }

        internal MonitorEventSriToWindowsReturn(MonitorEvent origin)
            : base(origin)
        {
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder(base.ToString());

            builder.AppendLine();

            // FunctionName is stored but not part of the output. Trim strips whitespace from both
            // ends, so "  Foo " becomes "Foo".
            builder.AppendFormat("  SRI Name: {0}",
                SRIFunctionName.Trim());

            return builder.ToString();
        }
    }
}
