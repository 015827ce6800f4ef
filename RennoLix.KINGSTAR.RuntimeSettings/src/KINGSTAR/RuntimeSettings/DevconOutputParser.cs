using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace RennoLix.KINGSTAR.RuntimeSettings
{
    /// <summary>
    /// Reads the text devcon prints: one block per device, the device instance id on an unindented
    /// line, then indented lines such as "Name: ...", "Hardware IDs:" with one id a line, or
    /// "Driver installed from C:\Windows\INF\oem5.inf [Section]. 2 file(s) used by driver:" with
    /// one file a line. Only PCI devices are kept.
    /// </summary>
    public static class DevconOutputParser
    {
        private static readonly Regex DriverInstalledFrom = new Regex(@"Driver installed from (?<inf>.+?) \[(?<section>[^\]]*)\]", RegexOptions.IgnoreCase);

        /// <summary>
        /// The driver of each device in "devcon driverfiles" output, by device instance id. A
        /// device without driver information is left out. The driver is the real-time one when
        /// its .inf, its install section or one of its files bears the real-time .inf's name.
        /// </summary>
        public static Dictionary<string, DevInstDriverInfo> GetInfPathForPciDevices(string contents)
        {
            var result = new Dictionary<string, DevInstDriverInfo>(StringComparer.OrdinalIgnoreCase);
            foreach (var block in getPciDeviceBlocks(contents))
            {
                foreach (var line in block.Lines)
                {
                    var match = DriverInstalledFrom.Match(line);
                    if (match.Success)
                    {
                        var inf = match.Groups["inf"].Value.Trim();
                        var isRtx64 = block.Lines.Any(l => l.IndexOf(Constants.PNP_NET_INF_DEFAULT_NAME, StringComparison.OrdinalIgnoreCase) >= 0);
                        result[block.DeviceInstanceId] = new DevInstDriverInfo(inf, isRtx64);
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The first hardware id and the name of each device in "devcon hwids" output, by device
        /// instance id.
        /// </summary>
        public static Dictionary<string, DevInstHardwareInfo> GetHardwareIdsForPciDevices(string contents)
        {
            var result = new Dictionary<string, DevInstHardwareInfo>(StringComparer.OrdinalIgnoreCase);
            foreach (var block in getPciDeviceBlocks(contents))
            {
                string name = null;
                string hardwareId = null;
                for (int i = 0; i < block.Lines.Count; i++)
                {
                    var line = block.Lines[i].Trim();
                    if (name == null && line.StartsWith("Name:", StringComparison.OrdinalIgnoreCase))
                    {
                        name = line.Substring("Name:".Length).Trim();
                    }
                    else if (hardwareId == null && line.StartsWith("Hardware IDs:", StringComparison.OrdinalIgnoreCase) && i + 1 < block.Lines.Count)
                    {
                        hardwareId = block.Lines[i + 1].Trim();
                    }
                }
                result[block.DeviceInstanceId] = new DevInstHardwareInfo(hardwareId, name);
            }
            return result;
        }

        private static IEnumerable<DeviceBlock> getPciDeviceBlocks(string contents)
        {
            DeviceBlock current = null;
            using (var reader = new StringReader(contents ?? string.Empty))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Length == 0)
                    {
                        continue;
                    }
                    if (!char.IsWhiteSpace(line[0]))
                    {
                        // An unindented line starts the next device, or is the closing count line.
                        if (current != null)
                        {
                            yield return current;
                        }
                        current = line.StartsWith(@"PCI\", StringComparison.OrdinalIgnoreCase) ? new DeviceBlock(line.Trim()) : null;
                    }
                    else
                    {
                        current?.Lines.Add(line);
                    }
                }
            }
            if (current != null)
            {
                yield return current;
            }
        }

        private class DeviceBlock
        {
            public DeviceBlock(string deviceInstanceId)
            {
                DeviceInstanceId = deviceInstanceId;
            }

            public string DeviceInstanceId { get; }
            public List<string> Lines { get; } = new List<string>();
        }
    }

    public class DevInstDriverInfo
    {
        public DevInstDriverInfo(string driverInfPath, bool isRtx64Driver)
        {
            DriverInfPath = driverInfPath;
            IsRtx64Driver = isRtx64Driver;
        }

        public string DriverInfPath { get; }
        public bool IsRtx64Driver { get; }
    }

    public class DevInstHardwareInfo
    {
        public DevInstHardwareInfo(string hardwareId, string name)
        {
            HardwareId = hardwareId;
            Name = name;
        }

        public string HardwareId { get; }
        public string Name { get; }
    }
}
