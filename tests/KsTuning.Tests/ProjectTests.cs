using System.Collections.Generic;
using System.Threading.Tasks;
using KsLanguage;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.ProjectLoader;
using RennoLix.KINGSTAR.TuningCore;
using Xunit;

namespace KsTuning.Tests
{
    /// <summary>
    /// The console's projects, offline. The modules hold no axis under Mono: an axis of the console is an AxisCamp, whose
    /// AxisVM and axis pages (AxisUiVMs, with the scope) declare WPF types.
    /// </summary>
    [Collection("machine")]
    public class ProjectTests
    {
        private readonly Machine _machine;

        public ProjectTests(Machine machine)
        {
            _machine = machine;
            Program.Register(false, ioc => { });
        }

        /// <summary>
        /// Saving and opening a .kst project below ProjectSaver and ProjectLoader, each of whose methods also calls the
        /// message box service, whose methods return WPF's MessageBoxResult: the project's snapshot (DataGenerator)
        /// written as ProjectSaver writes it, the file read as FileReader reads it, and loaded as ProjectLoader loads it
        /// (SubsystemDataInteractiveLoadingAndDownloading, with the backup taken first).
        /// </summary>
        [Fact]
        public async Task ASavedProjectReopensWithItsSubsystemSettings()
        {
            string path = _machine.PathOf("Line1.kst");
            var config = Program.Get<ISubsystemConfig>();
            config.Cycle.SetConfigAndInput(0.0005);
            config.HotConnect.SetConfigAndInput(true);

            SubsystemDataSaver.Save(Program.Get<IDataGenerator>().ToSubsystemData(), path);
            config.SetToDefaultValues();
            var backup = Program.Get<IConfigBackupper>().CreateBackup();
            var opened = await Program.Get<ISubsystemDataInteractiveLoadingAndDownloading>().LoadAndDownload(SubsystemDataLoader.Load(path), backup);

            Assert.Equal(CancelAction.False, opened);
            Assert.Equal(0.0005, config.Cycle.ConfigValue);
            Assert.True(config.HotConnect.ConfigValue);
        }

        /// <summary>The start page's New Project: the project is created and the main window's toast says so.</summary>
        [Fact]
        public void ANewProjectIsCreatedAndSaysSo()
        {
            var startPage = Program.Get<StartPageVM>();

            startPage.NewProjectCommand.Execute(null);

            Assert.True(startPage.ProjectState.IsProjectCreated);
            Assert.Equal(new[] { string.Format(LAN.TUNING_CREATED_SUCCESS, LAN.TUNING_CONFIGURATION_DEFAULT_PROJECT_NAME) }, Program.Toasts.Shown);
        }

        /// <summary>
        /// Opening a project while EtherCAT runs matches its devices with the modules, which hold the devices found on
        /// the bus (none here: the modules hold no AxisCamp under Mono). Devices that match go on without the wizard.
        /// </summary>
        [Fact]
        public void AProjectWhoseDevicesMatchTheModulesSkipsTheMatchingWizard()
        {
            var project = new ModulesData(new List<AxisData>(), new List<IoModuleData>());

            var result = Program.Get<IDeviceMatchingTrigger>().MatchingDevices(project);

            Assert.Equal(DeviceMatchingEndedBy.Skipped, result.EndedBy);
            Assert.Same(project, result.ModulesData);
        }
    }
}
