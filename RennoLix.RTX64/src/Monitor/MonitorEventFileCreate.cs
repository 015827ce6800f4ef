/*
 * Holds a file-open event's handle and path name, and prints them on a second line beneath the
 * base event's text.
 */
using System.Text;

namespace RennoLix.RTX64.Monitor
{
    public class MonitorEventFileCreate : MonitorEvent
    {
        public ulong Handle { get; internal set; }
        public string FileName { get; internal set; }

        public MonitorEventFileCreate() : base()
        {
        }

        internal MonitorEventFileCreate(MonitorEvent origin)
            : base(origin)
        {
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder(base.ToString());

            builder.AppendLine();

            // Only the end of the path is trimmed, removing spaces, newlines and NUL characters,
            // so "log.txt\0\0 " prints as "log.txt". Leading characters and inner padding are
            // kept.
            char[] whitespaces = { ' ', '\n', '\0' };
            builder.AppendFormat("  Handle: {0}, Pathname: {1}",
                FormatHexAddress(Handle),
                FileName.TrimEnd(whitespaces));

            return builder.ToString();
        }
    }
}
