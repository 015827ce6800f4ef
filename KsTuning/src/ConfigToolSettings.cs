/*
 * Holds the tool's user settings as plain auto-properties, most with initial values that stand
 * until something assigns them. XmlSerializer, whose attribute the class uses, writes and reads
 * the public properties except the two marked XmlIgnore.
 */
namespace KsTuning {
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Threading;
    using System.Xml.Serialization;

    using RennoLix.KINGSTAR.AppCore;
    using RennoLix.KINGSTAR.TuningCore;

    using KsLanguage;

    public class ConfigToolSettings : ISettings, IConfigToolSettings {
        public WindowState MainWindowState { get; set; }
        public bool ExecutePreviousActionAfterValueChanged { get; set; }
        /// <summary>
        /// RecentFilesData and RecentRuntimeHosts have no initializer, so they start out null
        /// rather than empty.
        /// </summary>
        public List<string> RecentFilesData { get; set; }
        public List<string> RecentRuntimeHosts { get; set; }
        public bool HwListPinned { get; set; } = true;
        public double HwListWidth { get; set; } = 210;
        public bool HwListExpanded { get; set; } = true;
        public bool IsAliasSupportEnabled { get; set; }
        public double PosIncrement { get; set; } = 1;
        public double VelIncrement { get; set; } = 1;
        public double TorIncrement { get; set; } = 1;

        /// <summary>
        /// XmlIgnore keeps this and the next property out of the serialized XML, so their values
        /// exist only on the object in memory.
        /// </summary>
        [XmlIgnore]
        public bool IsAliasSupportEnabledProcessCache { get; set; }

        [XmlIgnore]
        public bool IsSaveAndRestorePositionOffsetEnabledProcessCache { get; set; }

        public string LastSaveAsDir { get; set; } = string.Empty;
        /// <summary>
        /// Default main window geometry is 1295 wide by 772 high, placed 20 from the top and 20
        /// from the left.
        /// </summary>
        public double MainWindowHeight { get; set; } = 772;
        public double MainWindowWidth { get; set; } = 1295;
        public double MainWindowTop { get; set; } = 20;
        public double MainWindowLeft { get; set; } = 20;
        public bool AddOfflineAxisAsMotionAxisByDefault { get; set; } = true;
        public bool IsConnectToLocalByDefault { get; set; } = true;
        public int DefaultLocalRuntimeInstance { get; set; }
        public int DefaultRemoteRuntimeInstance { get; set; }
        public string DefaultUserRole { get; set; } = "Api";
        public string Language { get; set; } = string.Empty;

        public bool IsDebugMode { get; set; }
    }
}
