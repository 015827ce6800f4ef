using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using KsTuning;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Local.Api;
using RennoLix.Tests;
using Xunit;

namespace ScanBus.Tests
{
    /// <summary>
    /// ScanBus.exe run as a child process, as 025's ScanBusVM runs it (ProcessHelper.RunProcessAsync), against the
    /// EtherCAT runtime's stand-in (started through the real-time subsystem's stand-in, as in
    /// RennoLix.KINGSTAR.Local.Tests); its output is parsed back as ScanBusVM parses it. Each test has a state
    /// folder and a bus of its own.
    /// </summary>
    public class ScanBusTests : IDisposable
    {
        private const string BEGIN = "-----SCANBUS_RESULT_BEGIN-----", END = "</ScanResult>";
        private readonly RuntimeMachine _machine = new RuntimeMachine("scanbus-tests",
            "coupler EK1100 vendor=0x2",
            "io EL1008 vendor=0x2 in=1",
            "io EL2008 vendor=0x2 out=1",
            "axis Drive1 vendor=0x539 resolution=131072");
        private readonly Api _api = new Api();

        public void Dispose()
        {
            _api.Dispose();
            _machine.Dispose();
        }

        /// <summary>
        /// Runs ScanBus.exe until it has ended, reading all its output, and parses the document that follows the
        /// marker, up to its end element: the API prints an exception that a command meets to the same output, as
        /// the subsystem's tick thread may while the process ends.
        /// </summary>
        private static ScanResult Scan()
        {
            Task<string> run = ProcessHelper.RunProcessAsync(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ScanBus.exe"));
            Assert.True(run.Wait(RuntimeMachine.Patience));
            int start = run.Result.IndexOf(BEGIN) + BEGIN.Length, end = run.Result.IndexOf(END, start) + END.Length;
            string xml = run.Result.Substring(start, end - start).Trim();
            return (ScanResult)new XmlSerializer(typeof(ScanResult)).Deserialize(new StringReader(xml));
        }

        private SubsystemStatus Status()
        {
            Assert.Equal(KsError.errNoError, _api.Create(0, 0));
            var status = new SubsystemStatus();
            Assert.Equal(KsError.errNoError, _api.GetStatus(status, null));
            return status;
        }

        [Fact]
        public void ScanStartsTheBusWithDcAndStopsItAgain()
        {
            ScanResult result = Scan();

            Assert.True(result.Exception == null, result.Exception);
            // The bus's axis and IO modules, as the subsystem listed them while the bus was up.
            ConnectedAxis axis = Assert.Single(result.Axes);
            Assert.Equal(("Drive1", 0x539u, 131072.0, (int?)3), (axis.Name, axis.VendorId, axis.Resolution, axis.SlaveId));
            Assert.Equal(new[] { ("EL1008", 1u, 0u, (int?)1), ("EL2008", 0u, 1u, (int?)2) },
                result.GalvoDor.Select(io => (io.Name, io.InputLength, io.OutputLength, io.SlaveId)));
            SubsystemStatus status = Status();
            Assert.Equal(EthercatState.ecatOffline, status.State);
            Assert.Equal(4, status.SlaveCount);
            Assert.Equal(1, _api.GetFeatureStatus(KsFeature.featureDc).Value);
            Assert.Equal(1, _api.GetFeatureStatus(KsFeature.featureDcMasterShift).Value);
            Assert.Equal(0, _api.GetFeatureStatus(KsFeature.featureDcCheck).Value);
        }

        [Fact]
        public void ABusStartedBeforeStaysStarted()
        {
            Status();
            Assert.True(_api.WaitForCommand(5, false, _api.Start()).Done);

            ScanResult result = Scan();

            Assert.True(result.Exception == null, result.Exception);
            Assert.Single(result.Axes);

            Assert.Equal(EthercatState.ecatOP, Status().State);
        }

        [Fact]
        public void ABusThatCannotStartGivesAnEmptyResult()
        {
            File.Delete(_machine.PathOf("ksbus.txt"));

            ScanResult result = Scan();

            Assert.Contains("The file can't be found", result.Exception);
            Assert.Empty(result.Axes);
            Assert.Empty(result.GalvoDor);
        }
    }
}
