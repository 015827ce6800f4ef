/*
 * Turns pasted log text back into readable messages. Each line that starts with the fixed
 * parse-error prefix has its remaining text read as hex, decoded to bytes, parsed as one entry and
 * replaced by that entry's standard UI message. Other lines are copied unchanged, and any
 * exception from parsing is shown in a message box by the button handler.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    /// <summary>
    /// Interaction logic for DebugParsingErrorDialog.xaml
    /// </summary>
    public partial class DebugParsingErrorDialog : Window
    {
        /// <summary>
        /// A line must begin with this exact text, spacing included, to be decoded; Replace then
        /// strips every occurrence of it from that line.
        /// </summary>
        private static string PARSE_ERROR_REFIX = @"0001-01-01 00:00:00.000000  Parse error      EtherCAT 0      No error, ";
        public DebugParsingErrorDialog()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Parse();
            }
            catch (Exception error)
            {
                MessageBox.Show(error.ToString());
            }
        }

        private void Parse()
        {
            LogEntry ParseRaw(string raw)
            {
                byte[] buffer = StringToByteArray(raw);
                // Two hex characters make one byte, so the entry length is half the string length;
                // "0A1B2C" gives 3 bytes.
                int entryLength = raw.Length / 2;
                MemoryStream stream = new MemoryStream(entryLength);
                stream.Write(buffer, 0, entryLength);

                EntryParser entryParser = new EntryParser(stream, false, null);
                // The single entry is parsed as index 0 straight from the debug-message bytes.
                return entryParser.ParseEntry(index: 0, readFromDbgMessageDirectly: true);
            }

            byte[] StringToByteArray(string hex)
            {
                // Only even start positions are used, so "0A1B" reads "0A" at 0 and "1B" at 2. An
                // odd-length string makes the last Substring throw, which the button handler
                // reports.
                return Enumerable.Range(0, hex.Length)
                                 .Where(@in => @in % 2 == 0)
                                 .Select(@is => Convert.ToByte(hex.Substring(@is, 2), 16))
                                 .ToArray();
            }

            var sb = new StringBuilder();
            // Splitting on all three line-ending styles keeps pasted lines intact whatever their
            // source; empty lines pass through as empty output lines.
            foreach (var line in Input.Text.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None))
            {
                if (!line.StartsWith(PARSE_ERROR_REFIX))
                {
                    sb.AppendLine(line);
                }
                else
                {
                    var raw = line.Replace(PARSE_ERROR_REFIX, "");

                    LogEntry entry = ParseRaw(raw);
                    sb.AppendLine(Locator.FullMessageGetter.GetUiMessage(LogType.Standard, entry));
                }
            }

            //Set the Output one
            Output.Text = sb.ToString();
        }
    }
}
