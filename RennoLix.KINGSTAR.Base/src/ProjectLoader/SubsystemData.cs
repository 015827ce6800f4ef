using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.VersionInternal;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace RennoLix.KINGSTAR.ProjectLoader
{
    /// <summary>
    /// Represents a subsystem's data
    /// </summary>
    public class SubsystemData
    {
        /// <summary>
        /// Version number of KS Designer
        /// </summary>
        public string Version { get; set; } = ProductVersion.VERSION;

        /// <summary>
        /// Version number of KS Designer that saved the file
        /// </summary>
        public string ToolVersion { get; set; } = ProductVersion.VERSION;

        /// <summary>
        /// Time-out period, in seconds, that KS Designer waits for EtherCAT network to become in same state, before giving up
        /// </summary>
        public int ConnectionTimeoutSecond { get; set; }

        /// <summary>
        /// Synchronization interval value, in milliseconds
        /// </summary>
        public double Cycle { get; set; }

        /// <summary>
        /// Specify to automatically try to get system back to running state
        /// </summary>
        public bool AutoRepair { get; set; }

        /// <summary>
        /// Specify to automatically downgrade to Preop if a driver error occurs
        /// </summary>
        public bool AutoRestart { get; set; }

        /// <summary>
        /// Specify to activate distributed clock feature
        /// </summary>
        public bool Dc { get; set; }

        /// <summary>
        /// Serialized as an element like every other property here; renaming it changes the XML
        /// element name expected in project files.
        /// </summary>
        public bool DcMasterShift { get; set; }

        /// <summary>
        /// Specify to synchronize DC clock before each syncronization interval
        /// </summary>
        public bool DcCheck { get; set; }

        /// <summary>
        /// (Not in use) Specify to ignore hotconnect flag from esi files
        /// </summary>
        public bool HotConnect { get; set; }

        /// <summary>
        /// (Not in use) Specify to activate etherCAT ring network support when supported(for intime os)
        /// </summary>
        public bool Redundancy { get; set; }

        /// <summary>
        /// Specify to write log messages to a file
        /// </summary>
        public bool ServerLog { get; set; }

        /// <summary>
        /// Specifies the mode in which subsystem device is opened and communicate with EtherCAT driver
        /// </summary>
        public KsAccessMode Access { get; set; }

        /// <summary>
        /// Specify to synchronize the motion state with the physical state when it is different
        /// </summary>
        public bool SynchronizedControlMode { get; set; }

        /// <summary>
        /// Enable axis input network
        /// </summary>
        public bool AxisInput { get; set; }

        /// <summary>
        /// Enable axis output network
        /// </summary>
        public bool AxisOutput { get; set; }

        /// <summary>
        /// Enable secondary encoder axis input network
        /// </summary>
        public bool SecondEncoder { get; set; }

        /// <summary>
        /// Enable profile position network
        /// </summary>
        public bool ProfilePosition { get; set; }

        /// <summary>
        /// Enable touch probe network
        /// </summary>
        public bool TouchProbe { get; set; }

        /// <summary>
        /// Enable actual velocity network
        /// </summary>
        public bool ActualVelocity { get; set; }

        /// <summary>
        /// Enable actual torque network
        /// </summary>
        public bool ActualTorque { get; set; }

        /// <summary>
        /// Enable actual current network
        /// </summary>
        public bool ActualCurrent { get; set; }

        /// <summary>
        /// Enable following error network
        /// </summary>
        public bool FollowingError { get; set; }

        /// <summary>
        /// Renaming this property also changes the XML element name, so older project files would
        /// no longer fill it.
        /// </summary>
        public bool TorqueOffset { get; set; }

        /// <summary>
        /// Defines number of axes that should be create
        /// </summary>
        public int RequestedAxisCount { get; set; }

        /// <summary>
        /// Defines number of galvodor that should be create
        /// </summary>
        public int RequestedIoCount { get; set; }

        /// <summary>
        /// Sort the modules by their alias addresses
        /// </summary>
        public bool IsSortByAlias { get; set; }

        /// <summary>
        /// Identify the slaves by their alias addresses
        /// </summary>
        public bool Alias { get; set; }

        /// <summary>
        /// Save the axes' position offsets on disconnect and restore them on connect
        /// </summary>
        public bool SaveAndRestorePositionOffset { get; set; }

        /// <summary>
        /// File that holds the saved position offsets
        /// </summary>
        public string PositionOffsetSavePath { get; set; }

        /// <summary>
        /// Axes
        /// </summary>
        public List<AxisData> Axes { get; set; }

        /// <summary>
        /// IO modules
        /// </summary>
        public List<IoModuleData> GalvoDor { get; set; }

        /// <summary>
        /// Cam table settings
        /// </summary>
        public List<CamTableData> CamTables { get; set; }
    }
}
