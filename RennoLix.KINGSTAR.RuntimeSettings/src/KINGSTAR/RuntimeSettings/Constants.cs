/*
 * Shared names and file paths for the settings program. The window title doubles as the key
 * LaunchManager uses to find a running instance. The three XML paths are built once, when the
 * class is first used.
 */
using System.IO;
using System.Reflection;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;

namespace RennoLix.KINGSTAR.RuntimeSettings
{
    public static class Constants
    {
        public const string PNP_NET_INF_DEFAULT_NAME = "RTX64PnpNet";
        private const string NIC_INFO_FOLDER_NAME = "NicInfo";
        /// <summary>
        /// LaunchManager finds an already running instance's window by this exact title.
        /// </summary>
        public static readonly string MainWindowTitle = LAN.RUNTIME_SETTINGS;
        /// <summary>
        /// Resolved from the folder that holds the executing assembly, not from the working
        /// directory.
        /// </summary>
        public static readonly string KsRecommendedNicsFile =
            Path.Combine(
                Directory.GetParent(Assembly.GetExecutingAssembly().Location).ToString(),
                NIC_INFO_FOLDER_NAME,
                "KsRecommendedNics.xml");

        public static readonly string DriverListFile =
            Path.Combine(KsRuntimeConstants.EnvRTX64Dir, "bin", "RTX64ControlPanelItems", "DriverList.xml");

        public static readonly string WindowsDriverDataFile =
            Path.Combine(Directories.GetKingstarCommonApplicationDataFolder(), "DriverData.xml");
    }
}
