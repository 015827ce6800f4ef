/*
 * Tests build a SubsystemData in memory with Project and Axis and save it to a .kst file in a
 * temporary folder of each instance's own. They then either load it back with SubsystemDataLoader
 * or open it through a ProjectInitializer wired to a dirty marker. The round-trip tests compare
 * chosen fields of the reopened data with what Project wrote. The last test wires the change
 * detectors over the same Modules and cam repository that the initializer fills. Dispose removes
 * the folder with everything in it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.ProjectLoader;
using Xunit;

namespace RennoLix.KINGSTAR.TuningCore.Tests
{
    /// <summary>
    /// .kst project files as the tuning console saves them (SubsystemDataSaver) and opens them
    /// (SubsystemDataLoader, which FileReader and ProjectLoader.OpenKstFileCore read through), and
    /// the opened project's unsaved state (ProjectInitializer).
    /// </summary>
    public class ProjectFileTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "kst-tests-" + Guid.NewGuid().ToString("N"));

        public void Dispose() => Directory.Delete(_dir, true);

        /// <summary>
        /// Two axes at indexes 0 and 1 with the same vendor, no I/O modules, and camCount
        /// three-point cam tables whose middle Y value is 10 plus the table's index, so table 1
        /// holds 0, 11, 0.
        /// </summary>
        internal static SubsystemData Project(int camCount)
        {
            return new SubsystemData
            {
                Cycle = 0.001,
                Axes = new List<AxisData>
                {
                    Axis(0, "Drive1", 0x539, McControlMode.modeDirectPos),
                    Axis(1, "Drive2", 0x539, McControlMode.modeManual),
                },
                GalvoDor = new List<IoModuleData>(),
                CamTables = Enumerable.Range(0, camCount).Select(i => new CamTableData
                {
                    Name = "Table" + i, Index = i, Length = 3, InterpolationType = McCamInterpolationType.camPoly5,
                    XValues = new[] { 0.0, 1.0, 2.0 }, YValues = new[] { 0.0, 10.0 + i, 0.0 }
                }).ToList()
            };
        }

        /// <summary>
        /// CustomName is Axis plus the index, and the alias address is the index plus one. Each
        /// axis carries one SDO init command, object 0x6060 subindex 0 as the byte array 08, and
        /// empty input and output variable lists.
        /// </summary>
        internal static AxisData Axis(int index, string name, uint vendor, McControlMode mode)
        {
            return new AxisData
            {
                Index = index, Name = name, CustomName = "Axis" + index, VendorId = vendor, ProductCode = 0x2200001, AliasAddress = (ushort)(index + 1),
                InitialControlMode = mode, Unit = new UnitConversion { Numerator = 131072, Denominator = 1 }, SecondEncoder = new UnitConversion { Numerator = 1, Denominator = 1 },
                MotionProfile = new MotionProfileData { MaximumVelocity = 100 }, VelocityPid = new PidData { KP = 2 }, TorquePid = new PidData(),
                SdoInitCommands = new List<SdoInitCommandData> { new SdoInitCommandData { Title = "Mode", ObjectIndex = 0x6060, SubIndex = 0, Type = SdoDataType.ByteArray, InitialValue = "08" } },
                InputVariables = new List<InputOutputVarData>(), OutputVariables = new List<InputOutputVarData>()
            };
        }

        [Fact]
        public void ASavedProjectReopensWithItsAxesAndCamTables()
        {
            var path = Path.Combine(_dir, "machine.kst");
            Project(2).Save(path);

            var reopened = SubsystemDataLoader.Load(path);

            Assert.Equal(new[] { "Axis0", "Axis1" }, reopened.Axes.Select(a => a.CustomName));
            Assert.Equal(McControlMode.modeDirectPos, reopened.Axes[0].InitialControlMode);
            Assert.Equal(131072, reopened.Axes[0].Unit.Numerator);
            Assert.Equal(SdoDataType.ByteArray, reopened.Axes[0].SdoInitCommands.Single().Type);
            // Table 1's Y values come from Project: 10 + 1 gives the middle value 11.
            Assert.Equal(new[] { 0.0, 11.0, 0.0 }, reopened.CamTables.Single(c => c.Index == 1).YValues);
        }

        [Fact]
        public void ACamTableRemovedBeforeTheNextSaveLeavesAProjectThatOpens()
        {
            var path = Path.Combine(_dir, "machine.kst");
            Project(2).Save(path);
            // Saving one table over the two-table file at the same path must leave only Table0
            // when the file is opened.
            Project(1).Save(path);

            var reopened = SubsystemDataLoader.Load(path);

            Assert.Equal("Table0", reopened.CamTables.Single().Name);
        }

        [Fact]
        public void TheFirstProjectOpenedWithChangesAgainstItsFileStaysUnsaved()
        {
            var path = Path.Combine(_dir, "machine.kst");
            Project(1).Save(path);
            var subsystem = new OfflineSubsystemModel();
            var settings = new ConfigToolSettings();
            var modules = new Modules();
            var cams = new CamObjectRepository();
            var slavesDetector = new SlavesConfigChangeDetector(modules, new AxisConfigs(modules), new IoConfigs(modules));
            var subsystemConfig = new SubsystemConfig(new SubsystemConfigValidator(), subsystem, subsystem, settings);
            // The marker reads changes from cam profiles, cam points, slaves, the subsystem config
            // and the devices display, all over the same objects the initializer fills.
            var dirtyMarker = new ProjectDirtyMarker(new TuningConsoleProjectChangeDetector(new CamProfileChangeDetector(cams),
                new CamTablePointsChangeDetector(cams), slavesDetector, new SubsystemConfigChangeDetector(subsystemConfig), new DevicesDisplay(settings)));
            // FunctionSelection, ProjectState and SwitchChangeHandler share the subsystem and
            // modules with the detectors above.
            var initializer = new ProjectInitializer(new FunctionSelection(subsystem, modules), new ProjectState(subsystem, new ProjectSettings()),
                dirtyMarker, modules, new SwitchChangeHandler(slavesDetector, modules));

            // ProjectLoader.OpenKstFileCore passes true when the loaded project no longer saves as
            // its file, as with a file of an older version.
            initializer.InitProject(path, true);

            Assert.True(dirtyMarker.IsDirty);
        }

        private class ConfigToolSettings : IConfigToolSettings
        {
            public bool IsAliasSupportEnabledProcessCache { get; set; }
            public bool IsSaveAndRestorePositionOffsetEnabledProcessCache { get; set; }
        }

        private class ProjectSettings : IProjectSettings
        {
            /// <summary>
            /// Not in debug mode, with an empty recent-files list.
            /// </summary>
            public bool IsDebugMode => false;
            public IEnumerable<string> RecentFilesData => new string[0];
        }
    }
}
