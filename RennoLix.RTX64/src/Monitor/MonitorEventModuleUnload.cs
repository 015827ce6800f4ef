/*
 * Holds the path of an unloaded module and prints it as an indented "Path:" line after the base
 * event's text.
 */
using System.Text;

namespace RennoLix.RTX64.Monitor
{
    public class MonitorEventModuleUnload : MonitorEvent
    {
        public string Pathname { get; internal set; }

        public MonitorEventModuleUnload() : base()
        {
        }

        internal MonitorEventModuleUnload(MonitorEvent origin)
            : base(origin)
        {
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder(base.ToString());

            builder.AppendLine();

            // This uses the same end-only trim as the file-create event: trailing spaces, newlines
            // and NUL characters are removed, and leading ones are kept.
            char[] whitespaces = { ' ', '\n', '\0' };
            builder.AppendFormat("  Path: {0}",
                Pathname.TrimEnd(whitespaces));

            return builder.ToString();
        }
    }
}
