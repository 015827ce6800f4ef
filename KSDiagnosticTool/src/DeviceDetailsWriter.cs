/*
 * Writes a list of device records to a CSV file: one header line, then one row per device in list
 * order. WriteToCsv owns the file and the writer. ToCsvRow turns each record into a 22-field line
 * in the header's column order. Its local helpers write text fields as they are, and write flags
 * as "1" for true or an empty field for false.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace DiagnosticTool
{
    public class DeviceDetailsWriter
    {
        public static void WriteToCsv(List<DeviceDetails> devices, string filePath)
        {
            // Any earlier export at the same path is removed before the new file is created.
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            using (StreamWriter writer = new StreamWriter(filePath))
            {
                writer.WriteLine("SlaveIndex,Name,Address,P0ExpectAddress,P1ExpectAddress,P2ExpectAddress,P3ExpectAddress,P0SlaveConnected,P1SlaveConnected,P2SlaveConnected,P3SlaveConnected,P0Connected,P1Connected,P2Connected,P3Connected,P1ExpectSlaveConnected,P2ExpectSlaveConnected,P3ExpectSlaveConnected,P1ExpectConnected,P2ExpectConnected,P3ExpectConnected,RedundancyFlag");
                foreach (var device in devices)
                {
                    writer.WriteLine(ToCsvRow(device));
                }
            }
        }

        /// <summary>
        /// Fields follow the header order: index, name, address, four expected port addresses, four
        /// slave-connected flags, four connected flags, three expected-slave flags, three
        /// expected-connected flags, then the redundancy flag. Each port array must hold at least
        /// four entries, or indexing throws. Every helper appends a trailing comma, so the last
        /// field is appended directly and the row ends without one.
        /// </summary>
        private static string ToCsvRow(DeviceDetails d)
        {
            var builder = new StringBuilder();
            AppendNullableString(builder, d.SlaveIndex.ToString());
            AppendNullableString(builder, d.Name);
            AppendNullableString(builder, d.Address.ToString());

            AppendNullableString(builder, d.PortExpectAddresses[0].ToString());
            AppendNullableString(builder, d.PortExpectAddresses[1].ToString());
            AppendNullableString(builder, d.PortExpectAddresses[2].ToString());
            AppendNullableString(builder, d.PortExpectAddresses[3].ToString());

            AppendBoolean(builder, d.PortSlaveConnected[0]);
            AppendBoolean(builder, d.PortSlaveConnected[1]);
            AppendBoolean(builder, d.PortSlaveConnected[2]);
            AppendBoolean(builder, d.PortSlaveConnected[3]);

            AppendBoolean(builder, d.PortConnected[0]);
            AppendBoolean(builder, d.PortConnected[1]);
            AppendBoolean(builder, d.PortConnected[2]);
            AppendBoolean(builder, d.PortConnected[3]);

            AppendBoolean(builder, d.P1ExpectSlaveConnected);
            AppendBoolean(builder, d.P2ExpectSlaveConnected);
            AppendBoolean(builder, d.P3ExpectSlaveConnected);

            AppendBoolean(builder, d.P1ExpectConnected);
            AppendBoolean(builder, d.P2ExpectConnected);
            AppendBoolean(builder, d.P3ExpectConnected);

            builder.Append(d.RedundancyFlag);

            return builder.ToString();

            void AppendNullableString(StringBuilder sb, string value)
            {
                sb.Append(value ?? "").Append(",");
            }

            void AppendBoolean(StringBuilder sb, bool value)
            {
                sb.Append(value ? "1" : "").Append(",");
            }
        }
    }
}
