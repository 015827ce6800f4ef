using System.IO;
using System.Threading;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.TuningCore;
using RennoLix.Tests;
using Xunit;

namespace KsTuning.Tests
{
    /// <summary>
    /// An axis's digital inputs and outputs and a device's files (FoE), with the console connected to the runtime and
    /// EtherCAT started as after a licensed connect: the drives' digital I/O enabled, as a new project has them.
    /// </summary>
    [Collection("machine")]
    public class AxisIoAndFoeTests : IClassFixture<ConnectedConsole>
    {
        private readonly ConnectedConsole _console;
        private readonly Machine _machine;

        public AxisIoAndFoeTests(ConnectedConsole console, Machine machine)
        {
            _console = console;
            _machine = machine;
        }

        /// <summary>A bus axis as the console's axis model (AxisModel), as ModulesResetter makes it.</summary>
        private async Task<IAxisModel> Drive(int index)
        {
            var subsystem = await _console.Start();
            RuntimeMachine.WaitUntil(() => subsystem.Axes.Count == 2);
            return new AxisModel(subsystem.Axes[index], Program.Get<IApi>());
        }

        /// <summary>
        /// An output bit clicked on the Axis I/O tab: the view (AxisIoView) hands the bit to its view model's
        /// WriteOutput, which writes it through the axis model (AxisIoVM.WriteOutput shows its failures in a WPF
        /// message box, so Mono does not compile it: the axis model's write is its step), and the tab's refresh shows
        /// the outputs the runtime then reports in the axis's status.
        /// </summary>
        [Fact]
        public async Task AnOutputBitClickedOnTheAxisIoTabIsWrittenAndShown()
        {
            var axis = await Drive(1);
            var tab = new AxisIoVM(axis, null, Program.Get<ISubsystemModel>(), Program.Get<IUiUpdatablesRepository>());
            tab.SetIsVisible(true);

            axis.WriteDigitalOutput(3, true);

            RuntimeMachine.WaitUntil(() =>
            {
                tab.UpdateUiValuesAsync(CancellationToken.None).Wait();
                return tab.OutputData[3];
            });
            Assert.Equal(8u, axis.IoStatus.DigitalOutputs);
        }

        /// <summary>
        /// A limit switch on a drive's digital input: the safety page's description of it (SensorDescriptionGetter)
        /// shows the input's current value, which the axis model reads from the runtime, and the input is valid. The
        /// drive's camp is made as AxisCampFactory makes it but for its view model (AxisVM), whose base declares WPF types.
        /// </summary>
        [Fact]
        public async Task ALimitSwitchOnADrivesInputShowsItsValue()
        {
            var axis = await Drive(0);
            var config = new AxisConfig(axis.Name, axis, new AxisConfigValidatorFactory(), new ModuleConfigValidatorFactory(Program.Get<IModules>()),
                Program.Get<IConfigToolSettings>());
            Program.Get<IModulesInternalAccess>().AxesInternal.Add(new AxisCamp(axis, config, null, new AxisUI(config), null, null, null));
            var limit = config.NegativeLimit;
            limit.ModuleType.ConfigValue = new ModuleTypeWrapper(ModuleType.Axis);
            limit.Index.ConfigValue = 0;
            limit.BitOffset.ConfigValue = 2;

            string description = Program.Get<ISensorDescriptionGetter>().GetDesc(limit);

            Assert.EndsWith("(" + KsLanguage.LAN.CURRENT_VALUE + " 1)", description);
            Assert.Equal("", axis.CheckDigitalInputAgainstLimit(2));
        }

        /// <summary>
        /// The hardware tree's Download file and Upload file on a drive: ModuleVM's commands open the FoE windows, whose
        /// view models (FoeDownloadVM, FoeUploadVM) transfer through the module's slave; their transfers show failures in
        /// WPF message boxes (and the upload asks for its file in a WPF dialog), so Mono does not compile them: the
        /// slave's FoE calls, as they make them, are their steps. A file downloaded under a name comes back by that name;
        /// a name the device does not hold is refused.
        /// </summary>
        [Fact]
        public async Task AFileDownloadedToADeviceUploadsBackByItsName()
        {
            var slave = (await Drive(0)).Slave;
            string local = _machine.PathOf("drive.efw"), uploaded = _machine.PathOf("uploaded.efw");
            File.WriteAllBytes(local, new byte[] { 0x46, 0x6F, 0x45, 0x00, 0xFF });

            await slave.FoeWriteFile(false, "drive.efw", 0, local).WaitAsync();
            await slave.FoeReadFile(false, "drive.efw", 0, uploaded).WaitAsync();

            Assert.Equal(File.ReadAllBytes(local), File.ReadAllBytes(uploaded));
            Assert.Equal(FoeError.errFoeNotFound, Assert.Throws<FoeException>(() => slave.FoeReadFile(false, "other.efw", 0, uploaded)).Error);
        }
    }
}
