using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using KsLanguage;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.ProjectLoader;
using RennoLix.KINGSTAR.TuningCore;
using RennoLix.Tests;
using Xunit;

namespace KsTuning.Tests
{
    /// <summary>
    /// The console connected to the runtime, whose bus holds a coupler and the axes Drive1 and Drive2, and EtherCAT
    /// started as after a licensed connect.
    /// </summary>
    [Collection("machine")]
    public class ConnectionTests : IClassFixture<ConnectedConsole>
    {
        private readonly ConnectedConsole _console;

        public ConnectionTests(ConnectedConsole console)
        {
            _console = console;
        }

        /// <summary>The bus's axes as the console's axis models (AxisModel), as ModulesResetter makes them.</summary>
        private async Task<List<IAxisModel>> BusAxes()
        {
            var subsystem = await _console.Start();
            RuntimeMachine.WaitUntil(() => subsystem.Axes.Count == 2);
            return subsystem.Axes.Select(a => (IAxisModel)new AxisModel(a, Program.Get<IApi>())).ToList();
        }

        [Fact]
        public async Task TheConnectedSubsystemListsTheBusAxes()
        {
            var subsystem = await _console.Start();

            RuntimeMachine.WaitUntil(() => subsystem.Axes.Count == 2);
            Assert.Equal(new[] { "Drive1", "Drive2" }, subsystem.Axes.Select(a => a.Name));
        }

        /// <summary>
        /// A project whose axes stand on the bus in the other order opens DeviceMatchingTrigger's wizard, whose window
        /// needs WPF. The wizard's view models take it from there, set up as DeviceMatchingTrigger sets them up (the
        /// project's and the bus's slaves paired by index), and the user matches by device, keeping the bus's order.
        /// </summary>
        [Fact]
        public async Task MatchingByDeviceMovesTheProjectsAxesToTheirDevicesOnTheBus()
        {
            var found = await BusAxes();
            var project = new ModulesData(new List<AxisData> { Axis(0, "Spindle", 0x2200002), Axis(1, "Feeder", 0x2200001) }, new List<IoModuleData>());
            var wizard = new DeviceMatchingVM();
            var names = Program.Get<IVariableNameValidator>();
            wizard.Initialize(PairMatcher<DevPair, DevSlave>.MatchByIndex(found.Select(a => new DevSlave(a, wizard, names)).ToList(),
                project.Axes.Select(a => new DevSlave(a, wizard, names)).ToList()), new List<DevPair>(), project);

            wizard.StartMatchingVM.NextStepCommand.Execute(null);
            var axesPage = wizard.UserMatchingAxesVM;
            axesPage.AutoMatchingCommand.Execute(null);
            axesPage.DevAutoMatchingVM.IsMatchByDeviceKeepFoundSlaveIndex = true;
            axesPage.DevAutoMatchingVM.OkCommand.Execute(null);
            axesPage.FinishCommand.Execute(null);

            var matched = wizard.MatchingResult.Axes.OrderBy(a => a.Index).ToList();
            Assert.Equal(new[] { "Feeder", "Spindle" }, matched.Select(a => a.CustomName));
            Assert.Equal(new[] { 0x2200001u, 0x2200002u }, matched.Select(a => a.ProductCode));
        }

        /// <summary>The SDO page's read of a device's object dictionary (SdoVM.LoadSdoItems), over the SDO information service.</summary>
        [Fact]
        public async Task TheSdoPageReadsTheDrivesObjectDictionary()
        {
            var drive = (await BusAxes())[0];

            var lists = await Program.Get<IESIInfoProvider>().GetDeviceDictionaryObjectListsFromSdoInfo(drive.SlaveId, drive.VendorId,
                drive.ProductCode, drive.RevisionNumber);

            var objects = lists.SelectMany(l => l).ToList();
            Assert.Contains(objects, o => o.Index == 0x6060 && o.SubIndex == 0);
            Assert.Equal(new uint[] { 1, 2, 3, 4 }, objects.Where(o => o.Index == 0x1018 && o.SubIndex > 0).Select(o => o.SubIndex));
        }

        private static AxisData Axis(int index, string customName, uint productCode) => new AxisData
        {
            Index = index, Name = "Drive", CustomName = customName, VendorId = 0x539, ProductCode = productCode,
            InitialControlMode = McControlMode.modeDirectPos
        };
    }

    /// <summary>
    /// The licences the connection page's connect checks (PreConnectProcessor, whose refusals go through the message box
    /// service, whose ShowDialogue returns WPF's MessageBoxResult, so it does not run under Mono: this is its check, on its
    /// backup) once the console has connected to the runtime, whose stand-in publishes no licence.
    /// </summary>
    [Collection("machine")]
    public class LicenceTests : IClassFixture<ConnectedConsole>
    {
        private readonly ConnectedConsole _console;

        public LicenceTests(ConnectedConsole console)
        {
            _console = console;
        }

        [Fact]
        public async Task TheConnectIsRefusedWithoutTheFieldbusLicence()
        {
            await _console.Launch();
            var backup = Program.Get<IConfigBackupper>().CreateBackup();

            bool connectable = LicenseChecker.CheckLicenses(backup.SubsystemData, Program.Get<ILicenseStore>(), _console.Licences,
                LAN.BELOW_LICENSES_REQURIED, Program.Get<IRuntimeConnectionInstanceInfo>().KingStarInstance);

            Assert.False(connectable);
            Assert.Equal(new[] { LAN.FIELDBUS_LICENSE }, _console.Licences.Missing);
        }
    }
}
