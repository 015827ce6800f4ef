/*
 * Holds the SRI and function names of a call passed across to Windows. It prints the base text
 * followed by the SRI name.
 */
using System.Text;

namespace RennoLix.RTX64.Monitor
{
    public class MonitorEventSriToWindows : MonitorEvent
    {
        public string SRIFunctionName { get; internal set; }
        public string FunctionName { get; internal set; }

        public MonitorEventSriToWindows() : base()
        {
        }

        internal MonitorEventSriToWindows(MonitorEvent origin)
            : base(origin)
        {
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder(base.ToString());

            builder.AppendLine();

            // Only the SRI name is printed. Trim removes whitespace from both ends but does not
            // remove NUL characters.
            builder.AppendFormat("  SRI Name: {0}",
                SRIFunctionName.Trim());

            return builder.ToString();
        }
    }
}
