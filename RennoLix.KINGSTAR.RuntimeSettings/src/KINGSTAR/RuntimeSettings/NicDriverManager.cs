/*
 * Keeps an in-memory list of Windows driver entries for network adapters, each with a PnP device
 * ID, vendor ID, device ID and INF path, and persists it as XML. The constructor fills the cache
 * by reading the XML file and then adding entries parsed from an installer text file.
 * SaveWindowsDriverData rebuilds the list from the current adapters, writes it and then replaces
 * the cache. The two lookups search whatever the cache holds at call time. Read, merge and write
 * failures are logged and fall back to an empty or previous list.
 */
using RennoLix.KINGSTAR.AppCore;
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace RennoLix.KINGSTAR.RuntimeSettings
{
    public class WinNicDriverDataManager : IWinNicDriverDataManager
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Replaced as a whole only after the file write succeeds, so a failed save leaves the
        /// previous contents in place.
        /// </summary>
        public NicDriverDataContainer WindowsDriverDataCache { get; private set; }

        public WinNicDriverDataManager()
        {
            WindowsDriverDataCache = LoadWindowsDriverData();
        }

        /// <summary>
        /// Entries for the given Windows-driver adapters come first, in input order, and cached
        /// entries whose PNPDeviceID is absent from them follow in their cached order. For example,
        /// cache [A, B] and adapters [B'] give [B', A], so B' replaces B.
        /// </summary>
        public void SaveWindowsDriverData(IEnumerable<Nic> nics)
        {
            try
            {
                var newContents = new NicDriverDataContainer()
                {
                    Nics = new List<NicDriverData>()
                };

                foreach (var nic in nics.Where(e => e.DriverType == NicDriverType.Windows))
                {
                    newContents.Nics.Add(new NicDriverData()
                    {
                        PNPDeviceID = nic.PNPDeviceID,
                        VendorID = nic.VendorID,
                        DeviceID = nic.DeviceID,
                        InfPath = nic.DriverInfPath
                    });
                }

                // do not change the sort order of merged items if cached content exists
                foreach (var nic in WindowsDriverDataCache.Nics)
                {
                    if (!newContents.Nics.Any(e => e.PNPDeviceID == nic.PNPDeviceID))
                    {
                        newContents.Nics.Add(new NicDriverData()
                        {
                            PNPDeviceID = nic.PNPDeviceID,
                            VendorID = nic.VendorID,
                            DeviceID = nic.DeviceID,
                            InfPath = nic.InfPath
                        });
                    }
                }

                var path = getXmlPath();
                // Truncates an existing file first, because FileMode.OpenOrCreate does not shorten
                // it and a shorter XML document would otherwise leave trailing bytes of the old
                // one.
                File.WriteAllText(path, string.Empty);
                using (FileStream fileStream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(NicDriverDataContainer));
                    serializer.Serialize(fileStream, newContents);
                }
                WindowsDriverDataCache = newContents;
            }
            catch (Exception exc)
            {
                _logger.Error(exc.ToString());
                KDebugger.ThrowExceptionIfDebugOrUnitTest();
            }
        }

        /// <summary>
        /// If merging the installer entries throws, the partly merged list is discarded and the XML
        /// file is read again, so the cache holds only the saved entries.
        /// </summary>
        private NicDriverDataContainer LoadWindowsDriverData()
        {
            var result = readFromXml();

            try
            {
                mergeWindowsDriverDataFromInstaller(result);
            }
            catch (Exception exc)
            {
                _logger.Error(exc.ToString());
                KDebugger.ThrowExceptionIfDebugOrUnitTest();
                return readFromXml();
            }
            return result;
        }

        /// <summary>
        /// A missing file, or one that cannot be opened or deserialized, yields an empty container
        /// instead of an exception from this method.
        /// </summary>
        private static NicDriverDataContainer readFromXml()
        {
            var result = new NicDriverDataContainer();
            try
            {
                var path = getXmlPath();
                if (File.Exists(path))
                {
                    using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
                    {
                        var serializer = new XmlSerializer(typeof(NicDriverDataContainer));
                        result = serializer.Deserialize(fileStream) as NicDriverDataContainer;
                    }
                }
            }
            catch (Exception exc)
            {
                _logger.Error(exc.ToString());
                KDebugger.ThrowExceptionIfDebugOrUnitTest();
                return new NicDriverDataContainer();
            }
            return result;
        }

        /// <summary>
        /// Creates the common application data folder when it is absent, then returns the constant
        /// WindowsDriverDataFile path, which is not built from dir.
        /// </summary>
        private static string getXmlPath()
        {
            var dir = Directories.GetKingstarCommonApplicationDataFolder();
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            return Constants.WindowsDriverDataFile;
        }

        /// <summary>
        /// Reads saved devcon output, if present, and adds an entry for each PCI device whose
        /// driver is not an RTX64 driver and whose PNPDeviceID is not already listed, so entries
        /// read from XML keep priority.
        /// </summary>
        private static void mergeWindowsDriverDataFromInstaller(NicDriverDataContainer result)
        {
            var driverfile = Path.Combine(Directories.GetKingstarCommonApplicationDataFolder(), @"RuntimeInstallerFiles\driverfile.txt");
            if (File.Exists(driverfile))
            {
                var contents = File.ReadAllText(driverfile);
                var drivers = DevconOutputParser.GetInfPathForPciDevices(contents).Where(e => e.Value != null && !e.Value.IsRtx64Driver);
                foreach (var driver in drivers)
                {
                    if (driver.Value != null)
                    {
                        if (!result.Nics.Any(e => e.PNPDeviceID == driver.Key))
                        {
                            result.Nics.Add(new NicDriverData()
                            {
                                PNPDeviceID = driver.Key,
                                VendorID = Nic.GetVendorIdFromPNPDeviceId(driver.Key),
                                DeviceID = Nic.GetDeviceIdFromPNPDeviceId(driver.Key),
                                InfPath = driver.Value.DriverInfPath
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When several entries share these IDs, the earliest in list order wins, which after a
        /// save is a current adapter's entry; null when none match.
        /// </summary>
        public NicDriverData GetWindowsDriverData(string vendorID, string deviceID)
        {
            return WindowsDriverDataCache.Nics.FirstOrDefault(e => e.VendorID == vendorID && e.DeviceID == deviceID);
        }

        public NicDriverData GetWindowsDriverData(string pnpDeviceID)
        {
            return WindowsDriverDataCache.Nics.FirstOrDefault(e => e.PNPDeviceID == pnpDeviceID);
        }
    }

    /// <summary>
    /// Root type for XmlSerializer; Nics starts non-null so a new container can be searched and
    /// appended to at once.
    /// </summary>
    public class NicDriverDataContainer
    {
        public List<NicDriverData> Nics { get; set; } = new List<NicDriverData>();
    }

    public class NicDriverData
    {
        public string PNPDeviceID { get; set; }

        public string VendorID { get; set; }

        public string DeviceID { get; set; }

        public string InfPath { get; set; }
    }
}
