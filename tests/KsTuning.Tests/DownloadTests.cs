using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.TuningCore;
using RennoLix.Tests;
using Xunit;

namespace KsTuning.Tests
{
    /// <summary>
    /// The axis downloads (AxisDownloader, as the axis pages start it; a motion axis's from its writes to the axis model,
    /// since it needs the main window, whose IWindow takes WPF's Window) and the connection page's save of position offsets
    /// (PositionOffsetReadWrite, below ConnectionSettingsVM, whose message box service returns WPF's MessageBoxResult), with
    /// the console connected to the runtime's bus of Drive1 and Drive2. The modules hold the bus's axes as
    /// ModulesResetter adds them, each camp without its view model (AxisVM), which needs WPF.
    /// </summary>
    [Collection("machine")]
    public class DownloadTests : IClassFixture<ConnectedConsole>
    {
        private readonly ConnectedConsole _console;
        private readonly Machine _machine;

        public DownloadTests(ConnectedConsole console, Machine machine)
        {
            _console = console;
            _machine = machine;
        }

        private async Task<AxisCamp[]> BusAxes()
        {
            var subsystem = await _console.Start();
            RuntimeMachine.WaitUntil(() => subsystem.Axes.Count == 2);
            var axes = Program.Get<IModulesInternalAccess>().AxesInternal;
            if (axes.Count == 0)
                foreach (var axis in subsystem.Axes.Select(a => new AxisModel(a, Program.Get<IApi>())))
                {
                    var config = new AxisConfig(axis.Name + axis.Index, axis, new AxisConfigValidatorFactory(),
                        new ModuleConfigValidatorFactory(Program.Get<IModules>()), Program.Get<IConfigToolSettings>());
                    axes.Add(new AxisCamp(axis, config, null, new AxisUI(config), null, null, null));
                }
            return axes.ToArray();
        }

        /// <summary>The connection page's Save offsets, for an axis whose position was offset: the file holds that offset.</summary>
        [Fact]
        public async Task SavedOffsetsHoldTheOffsetSetOnTheAxis()
        {
            var drive2 = (await BusAxes())[1];
            drive2.AxisConfig.SaveAndRestoreActualPositionOffset.ConfigValue = true;

            drive2.Axis.SetPositionOffset(250, true);
            RuntimeMachine.WaitUntil(() => drive2.Axis.ControlStatus.ActualPosition == 250);
            string path = _machine.PathOf("offsets.csv");
            Program.Get<IPositionOffsetReadWrite>().SavePositionOffsetData(path);

            string[] fields = File.ReadAllLines(path).Single().Split(',');
            Assert.Equal("1", fields[10]);
            Assert.Equal(250, double.Parse(fields[15], CultureInfo.InvariantCulture));
        }

        /// <summary>A powered motion axis downloaded as a manual axis: powered off through its control word, then in manual mode.</summary>
        [Fact]
        public async Task AManualAxissDownloadPowersItOffByItsControlWord()
        {
            var drive2 = (await BusAxes())[1];
            await drive2.Axis.SetControlMode(McControlMode.modeMasterIntPos).WaitAsync();
            await drive2.Axis.PowerAsync(true, true, true);
            RuntimeMachine.WaitUntil(() => drive2.Axis.PowerOn);
            drive2.AxisConfig.SetAxisModeConfigValue(AxisMode.Manual);

            var downloader = new AxisDownloader(drive2.AxisConfig, drive2.Axis, null, Program.Get<IModules>(), null, null, Program.Get<ISubsystemModel>(),
                Program.Get<IConfigToolSettings>(), Program.Get<ISubsystemConfig>());
            Assert.True(await downloader.DownloadSettings(DialogueOption.DoNotPopupErrors));

            RuntimeMachine.WaitUntil(() => !drive2.Axis.PowerOn);
            drive2.Axis.UpdateConfiguration();
            Assert.Equal(McControlMode.modeManual, drive2.Axis.ControlMode);
        }

        /// <summary>The download's write of the feedback page's "Reverse torque" (AxisDownloader.writeToAxis), then the next read of the axis.</summary>
        [Fact]
        public async Task ReverseTorqueIsKeptPastTheNextUpdate()
        {
            var drive1 = (await BusAxes())[0];

            drive1.Axis.TorqueReverse = McPolarity.mcNegative;

            drive1.Axis.UpdateConfiguration();
            Assert.Equal(McPolarity.mcNegative, drive1.Axis.TorqueReverse);
        }

        /// <summary>
        /// The download's write of an enabled home switch on the IO module's input, then on another axis's
        /// (AxisDownloader.writeToAxis: the switch disabled, its module, offset and inversion set, then enabled), each
        /// followed by the next read of the axis.
        /// </summary>
        [Fact]
        public async Task TheHomeSwitchIsEnabledOnTheModuleDownloaded()
        {
            var axes = await BusAxes();
            var io = (await _console.Start()).IoModules.Single();
            var homeSwitch = axes[0].Axis.HomeSwitch;

            homeSwitch.Enable = false;
            homeSwitch.Module = io;
            homeSwitch.Offset = 3;
            homeSwitch.Invert = true;
            homeSwitch.Enable = true;

            axes[0].Axis.UpdateConfiguration();
            Assert.Equal(ModuleType.IO, homeSwitch.Module.Type);
            Assert.Equal(io.Index, homeSwitch.Module.Index);
            Assert.Equal(3, homeSwitch.Offset);
            Assert.True(homeSwitch.Invert);

            homeSwitch.Enable = false;
            homeSwitch.Module = axes[1].Module;
            homeSwitch.Enable = true;

            axes[0].Axis.UpdateConfiguration();
            Assert.Equal(ModuleType.Axis, homeSwitch.Module.Type);
            Assert.Equal(1, homeSwitch.Module.Index);
        }
    }
}
