/*
 * Builds, once per instance, a dictionary of network adapters that the RTX64 INF files declare as
 * supported, keyed by each adapter's DeviceModelKey. Adapter lines are read from the INF files in
 * the RTX64 inf folder that are not in the ignored list, and each adapter gets a default driver
 * DLL name derived from its INF file name. Names from the driver list XML then override that
 * default for matching vendor/device keys. Adapters left with no driver DLL name are logged and
 * removed, so SupportedNics keeps only those that have one.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Xml.Linq;
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.RuntimeSettings
{
    public class RtxSupportedNicsCache : IRtxSupportedNicsCache
    {
        private IList<string> _infFiles;
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public RtxSupportedNicsCache()
        {
            SupportedNics = GetSupportedNicsFromInfFiles();
            var driverRtdllNameDic = ReadDriverDllInfo();

            foreach (var supportedNic in SupportedNics)
            {
                if (driverRtdllNameDic.ContainsKey(supportedNic.Key))
                {
                    // The lookup succeeds only when DeviceModelKey has the same form as the keys
                    // built in ReadDriverDllInfo; otherwise the INF-derived default name stays.
                    supportedNic.Value.DriverRtdllName = driverRtdllNameDic[supportedNic.Key];
                }
            }

            // ToList materializes the keys first, because removing from SupportedNics while still
            // enumerating it would throw.
            var notFound = SupportedNics.Where(nic => string.IsNullOrEmpty(nic.Value.DriverRtdllName))
                                        .Select(nic => nic.Key)
                                        .ToList();

            if (notFound.Any())
            {
                _logger.Error($"Cannot find driver rtdlls for the following nics. They do not exist in '{Constants.DriverListFile}'");
            }

            foreach (var key in notFound)
            {
                _logger.Error(SupportedNics[key].ToString());
                SupportedNics.Remove(key);
            }
        }

        public Dictionary<string, RtxSupportedNicInfo> SupportedNics { get; }

        /// <summary>
        /// When two INF files list the same key, the file earlier in InfFiles order keeps the entry
        /// and the later one is only logged.
        /// </summary>
        private Dictionary<string, RtxSupportedNicInfo> GetSupportedNicsFromInfFiles()
        {
            var result = new Dictionary<string, RtxSupportedNicInfo>();
            foreach (var infFile in InfFiles)
            {
                var nicInfos = GetNicInfos(infFile);
                foreach (var nicInfo in nicInfos)
                {
                    if (result.ContainsKey(nicInfo.Key))
                    {
                        _logger.Error($"Nic '{nicInfo.Value}' exists in both '{result[nicInfo.Key].InfFilePath}' and '{infFile}'");
                    }
                    else
                    {
                        result.Add(nicInfo.Key, nicInfo.Value);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Only lines after the "[RennoLix.NTamd64]" section header are read as adapter lines. The
        /// flag is reset at the next section header, so later sections are skipped.
        /// </summary>
        private static Dictionary<string, RtxSupportedNicInfo> GetNicInfos(string infFile)
        {
            var dic = new Dictionary<string, RtxSupportedNicInfo>();
            var driverName = GetDefaultDriverName(infFile);
            var isNtAmd64Arch = false;
            var lines = File.ReadAllLines(infFile);
            foreach (var line in lines)
            {
                // Lines made only of spaces are skipped without changing the section state.
                if (string.IsNullOrEmpty(line.Trim(' ')))
                {
                    continue;
                }

                if (line.StartsWith("[RennoLix.NTamd64]"))
                {
                    isNtAmd64Arch = true;
                }
                else if (line.StartsWith("["))
                {
                    isNtAmd64Arch = false;
                }
                else if (isNtAmd64Arch)
                {
                    // A line that cannot be parsed, or whose key already exists in this file so
                    // that Add throws, shows a message box and is logged, and parsing then
                    // continues with the next line.
                    try
                    {
                        var (name, vendorId, deviceId) = getNicInfo(line);
                        var nicInfo = new RtxSupportedNicInfo(name, vendorId, deviceId, infFile);
                        nicInfo.DriverRtdllName = driverName;

                        dic.Add(nicInfo.DeviceModelKey, nicInfo);
                    }
                    catch (Exception exc)
                    {
                        System.Windows.MessageBox.Show($"'{infFile}' contains invalid data.");
                        _logger.Error($"failed to get nic info from {line}");
                        _logger.Error(exc);
                    }
                }
            }
            return dic;
        }

        /// <summary>
        /// Derives the DLL name from the INF file name, so "RTX64PnpNetRtl8111e.inf" gives
        /// "RtNalRtl8111e.Rtdll". The bare prefix name and any name not starting with RTX64PnpNet
        /// yield null, so those adapters need a driver list entry to stay.
        /// </summary>
        private static string GetDefaultDriverName(string infFile)
        {
            ////RtNalRtl8111e.Rtdll
            var infFileName = Path.GetFileNameWithoutExtension(infFile);
            if (infFileName.CompareIgnoreCase("RTX64PnpNet"))
            {
                return null;
            }

            if (!infFileName.StartsWithIgnoreCase("RTX64PnpNet"))
            {
                return null;
            }

            return "RtNal" + infFileName.Substring("RTX64PnpNet".Length) + ".Rtdll";
        }

        /// <summary>
        /// Takes the first \VEN_ and &amp;DEV_ runs, so the line "X" = Install,
        /// PCI\VEN_1234&amp;DEV_ABCD gives (X, 1234, ABCD). A missing ID stays an empty string, and
        /// lowercase hex letters end the match.
        /// </summary>
        private static (string name, string vendorId, string deviceId) getNicInfo(string line)
        {
            var name = getName(line);
            var vendorId = "";
            foreach (Match match in Regex.Matches(line, @"\\VEN_[\dA-Z]+"))
            {
                vendorId = match.Value.Replace(@"\VEN_", "");
                break;
            }
            var deviceId = "";
            foreach (Match match in Regex.Matches(line, @"&DEV_[\dA-Z]+"))
            {
                deviceId = match.Value.Replace("&DEV_", "");
                break;
            }
            return (name, vendorId, deviceId);
        }

        private static string getName(string line)
        {
            // Takes the text after the first character up to the first '" = ', which is the quoted
            // name. Without that marker IndexOf returns -1 and Substring throws, and GetNicInfos
            // catches the exception.
            return line.Substring(1, line.IndexOf(@""" = ") - 1);
        }

        private static Dictionary<string, string> ReadDriverDllInfo()
        {
            // Each Device element that has VenderID, DeviceID and DriverName children becomes one
            // entry, and elements missing any of them are skipped.
            var xLoadedDocument = XElement.Load(Constants.DriverListFile);
            var allPciDevice = xLoadedDocument.Descendants("Device");

            var venderIdDriverNameDic = new Dictionary<string, string>();
            foreach (var pciDevice in allPciDevice)
            {
                var venderIdElement = pciDevice.Element("VenderID");
                var deviceIdElement = pciDevice.Element("DeviceID");
                var driverNameElement = pciDevice.Element("DriverName");
                if (venderIdElement != null && deviceIdElement != null && driverNameElement != null)
                {
                    var venderId = venderIdElement.Value;
                    var deviceId = deviceIdElement.Value;
                    // Drops the first two characters of each ID and upper-cases the result, so
                    // VenderID 0x1234 and DeviceID 0xabcd give key 1234ABCD. A later duplicate key
                    // is logged, and the first name is kept.
                    var key = (venderId.Substring(2) + deviceId.Substring(2)).ToUpper();
                    if (venderIdDriverNameDic.ContainsKey(key))
                    {
                        _logger.Error($"'{Constants.DriverListFile}' contains duplicate key: {key}");
                    }
                    else
                    {
                        venderIdDriverNameDic.Add(key, driverNameElement.Value);
                    }
                }
            }
            return venderIdDriverNameDic;
        }

        /// <summary>
        /// The list is built on first use and cached in _infFiles, so files added to the folder
        /// later are not seen by this instance. A file is kept when it ends with .inf and with none
        /// of the AppConfig.IgnoredInfFiles entries.
        /// </summary>
        private IList<string> InfFiles
        {
            get
            {
                if (_infFiles == null)
                {
                    _infFiles = Directory.GetFiles(Path.Combine(KsRuntimeConstants.EnvRTX64Dir, "inf"))
                                .Where(f => f.EndsWithIgnoreCase(".inf"))
                                .Where(f => !AppConfig.IgnoredInfFiles.Any(ignored => f.EndsWithIgnoreCase(ignored)))
                                .ToList();
                }
                return _infFiles;
            }
        }
    }

    public class RtxSupportedNicInfo : NicId
    {
        public RtxSupportedNicInfo(string name, string vendorId, string deviceId, string infFilePath)
            : base(vendorId, deviceId)
        {
            Name = name;
            InfFilePath = infFilePath;
        }

        public string Name { get; }

        public string InfFilePath { get; }

        /// <summary>
        /// RtNalRtl8111e.dll
        /// RtNalIgb.dll
        /// </summary>
        public string DriverRtdllName { get; set; }

        public override string ToString()
        {
            return $"Nic {Name} vendor: 0x{VendorID} deviceId: 0x{DeviceID} in: {InfFilePath}";
        }
    }
}
