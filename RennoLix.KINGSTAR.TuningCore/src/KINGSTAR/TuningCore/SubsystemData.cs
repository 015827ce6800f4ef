/*
 * Top-level record for one subsystem, holding the subsystem-wide settings plus the lists of axes,
 * I/O modules and cam tables. DataGenerator sets every scalar setting, the sort flag and the three
 * lists. Version and ToolVersion are never set by DataGenerator, so generated objects carry their
 * initializer values.
 */
using RennoLix.KINGSTAR.Base;
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// Root object that is saved; Axes, GalvoDor and CamTables are null until filled by the generator.
    /// </summary>
    public class SubsystemData
    {
        /// <summary>
        /// Taken from the devices display rather than from the subsystem configuration, unlike the
        /// settings below.
        /// </summary>
        public bool IsSortByAlias { get; set; }

        public int ConnectionTimeoutSecond { get;   set; }
        public double Cycle { get;   set; }
        public bool AutoRepair { get;   set; }
        public bool AutoRestart { get;   set; }
        public bool Dc { get;   set; }
        public bool DcMasterShift { get;   set; }
        public bool DcCheck { get;   set; }
        public bool HotConnect { get;   set; }
        public bool Redundancy { get;   set; }
        public bool ServerLog { get;   set; }
        /// <summary>
        /// Holds 0 cast to KsAccessMode when the configured access setting was null during
        /// generation.
        /// </summary>
        public KsAccessMode Access { get;   set; }
        public bool SynchronizedControlMode { get;   set; }
        public bool AxisInput { get;   set; }
        public bool AxisOutput { get;   set; }
        public bool SecondEncoder { get;   set; }
        public bool ProfilePosition { get;   set; }
        public bool TouchProbe { get;   set; }
        public bool ActualVelocity { get;   set; }
        public bool ActualTorque { get;   set; }
        public bool ActualCurrent { get;   set; }
        public bool FollowingError { get;   set; }
        public bool TorqueOffset { get;   set; }
        public int RequestedAxisCount { get;   set; }
        public int RequestedIoCount { get;   set; }
        public bool Alias { get;   set; }
        public bool SaveAndRestorePositionOffset { get;   set; }
        /// <summary>
        /// Filled from the configuration setting named PositionOffsetFilePath.
        /// </summary>
        public string PositionOffsetSavePath { get;   set; }
        public List<AxisData> Axes { get;   set; }
        /// <summary>
        /// Holds the I/O modules, sorted on Index by DataGenerator.
        /// </summary>
        public List<IoModuleData> GalvoDor { get;   set; }
        public List<CamTableData> CamTables { get;   set; }

        /// <summary>
        /// Both version strings start from the same fixed initializer and are not changed by
        /// DataGenerator; a caller must set them explicitly to record anything else.
        /// </summary>
        public string Version { get;   set; } = "4.5.5.5326";
        public string ToolVersion { get;   set; } = "4.5.5.5326";
    }
}
