using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.ProjectLoader;
using RennoLix.KINGSTAR.TuningCore;
using RennoLix.Tests;
using Xunit;

namespace KsTuning.Tests
{
    /// <summary>
    /// The console connected to the runtime, whose bus holds a coupler and the axes Drive1 and Drive2.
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
            var subsystem = await _console.Connect();
            RuntimeMachine.WaitUntil(() => subsystem.Axes.Count == 2);
            return subsystem.Axes.Select(a => (IAxisModel)new AxisModel(a, Program.Get<IApi>())).ToList();
        }

        [Fact]
        public async Task TheConnectedSubsystemListsTheBusAxes()
        {
            var subsystem = await _console.Connect();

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

        /// <summary>
        /// StepMove records the step through the scope (IScopeVM), which declares WPF types, and TuningMoveExecutor, which
        /// runs it, shows a KMessageBox on failure, so neither runs under Mono. This is StepMove's step on the console's
        /// axis model, once TuningMoveExecutor has powered the axis: the set position moved from the actual position by
        /// the amplitude, in direct position mode.
        /// </summary>
        [Fact]
        public async Task AStepMovesTheAxisByItsAmplitudeAndLeavesItStanding()
        {
            var axis = (await BusAxes())[1];
            await axis.SetControlMode(McControlMode.modeDirectPos).WaitAsync((int)RuntimeMachine.Patience.TotalMilliseconds, true);
            await axis.Power(true, true, true).WaitAsync((int)RuntimeMachine.Patience.TotalMilliseconds, true);
            double start = axis.ControlStatus.ActualPosition;

            axis.ControlStatus.SetPosition = axis.ControlStatus.ActualPosition + 10;

            RuntimeMachine.WaitUntil(() => Math.Abs(axis.ControlStatus.ActualPosition - (start + 10)) < 1e-6);
            Assert.False(axis.IsRunning);
        }

        private static AxisData Axis(int index, string customName, uint productCode) => new AxisData
        {
            Index = index, Name = "Drive", CustomName = customName, VendorId = 0x539, ProductCode = productCode,
            InitialControlMode = McControlMode.modeDirectPos
        };
    }
}
