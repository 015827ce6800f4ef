/*
 * Builds the diagnostic tool's main view model over a running bus of a coupler and one drive with
 * preset error counters, then polls until its tables show what a test expects. The constructor
 * creates and starts the subsystem through a separate Api. Dispose requests shutdown before
 * disposing that Api and the RuntimeMachine. Updates run inline and the tree draws nothing, so the
 * tables can be read as soon as the poll has stopped. A third test saves one diagnostic read as
 * XML and checks that the replaying API reads the same values back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using DiagnosticTool;
using KsLanguage;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Local.Api;
using RennoLix.Tests;
using Xunit;

namespace KSDiagnosticTool.Tests
{
    /// <summary>
    /// The diagnostic tool's poll, put together as App.Application_Startup does, against the EtherCAT runtime's
    /// stand-in (stubs/KsRuntime), which another program has started and brought to Op. The topology is not drawn:
    /// it is made of WPF types.
    /// </summary>
    [Collection("RTX64 stand-in")]
    public class DiagnosticPollTests : IDisposable
    {
        private readonly RuntimeMachine _machine;
        private readonly Api _starter = new Api();
        private readonly NotifyAppShutdown _shutdown = new NotifyAppShutdown();

        public DiagnosticPollTests()
        {
            LanManager.Initialize(default(LanManager.SupportedLanguages));
            // The drive has 3 working counter errors, 2 abnormal state changes and CRC counts 0
            // and 4 on its ports; the first test expects one row for each nonzero counter.
            _machine = new RuntimeMachine("ksdiag-tests",
                "coupler EK1100 vendor=0x2 product=0x044c2c52",
                "axis Drive1 vendor=0x539 product=0x2200001 wc=3 abnormal=2 crc=0,4");
            // If the start fails, Dispose runs here, because xUnit does not call Dispose on an
            // instance whose constructor threw.
            try
            {
                Assert.Equal(KsError.errNoError, _starter.Create(0, 1));
                Assert.True(_starter.WaitForCommand(5, false, _starter.Start()).Done);
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public void Dispose()
        {
            // Set before the Api and the bus are disposed.
            _shutdown.IsShutdownRequested = true;
            _starter.Dispose();
            _machine.Dispose();
        }

        private MainWindowVM Compose(IKSApi ksApi, out UIManager ui)
        {
            var nodeSelector = new NodeSelection();
            var dispatcher = new InlineDispatcher();
            ui = new UIManager(
                nodeSelector,
                new DeviceManager(dispatcher, nodeSelector),
                new UndrawnTree(),
                new ErrorCounterManager(dispatcher),
                new ErrorCodeManager(dispatcher),
                new StateMismatchManager(dispatcher),
                new OfflineRowManager(dispatcher),
                new PortDisconnectedRowManager(dispatcher));
            return new MainWindowVM(0, 20, ksApi, ui, _shutdown);
        }

        /// <summary>Polls until the condition holds (or 10 s pass), then stops the poll as closing the window does.</summary>
        private async Task PollUntil(MainWindowVM vm, Func<bool> condition, Action then = null, Func<bool> thenCondition = null)
        {
            // Both the token and the shutdown flag stop the poll, and the poll is awaited, so no
            // update runs once the asserts begin.
            var cancel = new CancellationTokenSource();
            Task poll = vm.StartGettingDiagnosticData(cancel.Token);
            await WaitFor(condition);
            if (then != null)
            {
                then();
                // thenCondition must be given whenever then is, since it is called here.
                await WaitFor(thenCondition);
            }
            cancel.Cancel();
            _shutdown.IsShutdownRequested = true;
            await poll;
        }

        private static async Task WaitFor(Func<bool> condition)
        {
            // Checks every 50 ms until the condition holds or RuntimeMachine.Patience passes. It
            // then asserts once more, so a timeout fails the test.
            for (DateTime until = DateTime.UtcNow + RuntimeMachine.Patience; !condition() && DateTime.UtcNow < until; )
                await Task.Delay(50);
            Assert.True(condition());
        }

        [Fact]
        public async Task PollShowsTheSlavesAndOneRowPerErrorCounter()
        {
            MainWindowVM vm = Compose(new KSApi(0, _shutdown), out UIManager ui);

            // Waits for three rows, one for each counter set on the drive.
            await PollUntil(vm, () => ui.ErrorCounterManager.Rows.Count >= 3);

            Assert.Equal(new[] { "EK1100", "Drive1" }, ui.DeviceManager.SlaveDeviceDetailsList.Select(d => d.Name));
            Assert.Equal(EthercatState.ecatOP, ui.DeviceManager.MasterInfo.State);
            Assert.True(vm.IsResetEnabled);
            Assert.Equal("", vm.BackgroundMessage);
            // Sorted by counter type so the order does not depend on when the poll added each row.
            var rows = ui.ErrorCounterManager.Rows.OrderBy(r => r.CounterType).ToList();
            Assert.All(rows, r => Assert.Equal("Drive1", r.DeviceName));
            Assert.Equal(
                new[] { ErrorCounterType.WorkingCounterError, ErrorCounterType.AbnormalStateChange, ErrorCounterType.PortFrameError },
                rows.Select(r => r.CounterType).ToArray());
            // Counts appear as text, and the CRC row names its port: port 1 with 4.
            Assert.Equal(new[] { "3", "2", $"{LAN.PORT} 1: 4   " }, rows.Select(r => r.CountDescription).ToArray());
            // The tab title carries the number of rows, 3.
            Assert.Equal($"{LAN.ERROR_COUNTER_TAB} (3)", ui.ErrorCounterTitle);
            Assert.Empty(ui.StateMismatchManager.Rows);
        }

        [Fact]
        public async Task StoppedBusClearsTheTablesAndAsksToStartEtherCat()
        {
            MainWindowVM vm = Compose(new KSApi(0, _shutdown), out UIManager ui);

            // After rows appear, the bus is stopped through the starter Api and polling continues
            // until no slave is listed.
            await PollUntil(vm, () => ui.ErrorCounterManager.Rows.Count > 0,
                () => Assert.True(_starter.Stop().Done), () => ui.DeviceManager.SlaveDeviceDetailsList.Count == 0);

            Assert.Empty(ui.DeviceManager.SlaveDeviceDetailsList);
            Assert.Empty(ui.ErrorCounterManager.Rows);
            Assert.Equal(LAN.START_ECAT_TO_SHOW_DEVICES, vm.BackgroundMessage);
            Assert.False(vm.IsResetEnabled);
        }

        [Fact]
        public async Task SavedDiagnosticsReplayAsTheyWereRead()
        {
            var ksApi = new KSApi(0, _shutdown);
            ksApi.WaitForSubsystemCreatedThenInitializeApi();
            SubsystemDiagnostics2 read = await ksApi.GetDiagnosticData();
            // Written as Ctrl+Shift+S writes it (MainWindow.Serialize).
            string file = _machine.PathOf("subsystemDiagnostic.xml");
            using (var writer = new StreamWriter(file))
                new XmlSerializer(typeof(SubsystemDiagnostics2)).Serialize(writer, read);

            // Reads the saved file back through the replaying API.
            SubsystemDiagnostics2 replayed = await new FakeFixedKSApi(file).GetDiagnosticData();

            Assert.Equal(read.SubsystemState, replayed.SubsystemState);
            Assert.Equal(read.Slaves.Length, replayed.Slaves.Length);
            // Slaves are compared in order, pair by pair. Port addresses and CRC counts are
            // compared by their own asserts.
            foreach (var (a, b) in read.Slaves.Zip(replayed.Slaves, (a, b) => (a, b)))
            {
                Assert.Equal(
                    new object[] { a.Name, a.FixedAddress, a.VendorId, a.ProductCode, a.AlStatus, a.DlStatus, a.LinkConnStatus, a.CyclicWc, a.AbnormalState },
                    new object[] { b.Name, b.FixedAddress, b.VendorId, b.ProductCode, b.AlStatus, b.DlStatus, b.LinkConnStatus, b.CyclicWc, b.AbnormalState });
                Assert.Equal(a.PortAddress, b.PortAddress);
                Assert.Equal(a.FrameCrc, b.FrameCrc);
            }
        }

        /// <summary>Runs each update at once, on the polling thread, where the window runs it on its dispatcher.</summary>
        private class InlineDispatcher : IDispatcherInvoker
        {
            public Task InvokeAsync(Action callback)
            {
                // Runs the callback synchronously, so its exceptions reach the caller directly and
                // the returned task is already complete.
                callback();
                return Task.CompletedTask;
            }
        }

        /// <summary>The topology's model and drawing are WPF types, which do not load here: nothing is drawn.</summary>
        private class UndrawnTree : ITreeManager
        {
            /// <summary>
            /// Declared for the interface and never raised.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;
            public event Action<List<NodeDrawingInfo>> NodeRedrawNeeded;
            /// <summary>
            /// Returns null for the master node and the text infos; updates and removal do nothing.
            /// </summary>
            public MasterNode MasterNode => null;
            public int SelectedIndex { get; set; }
            public List<NodeTextInfo> NodeTextInfos => null;
            public void UpdateTree(DeviceUpdateSummary deviceUpdateSummary, IList<IDeviceInfo> slaveDevices, MasterInfo masterInfo) { }
            public void RemoveTree() { }
        }
    }
}
