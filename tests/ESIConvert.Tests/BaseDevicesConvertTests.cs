/*
 * Runs ConvertBaseDevicesXmls over a temp tree with an ESI folder and an output folder, capturing
 * console output to see what it reports. One test converts the 4.2 sample and checks that an older
 * XML in the output tree is gone and that the KESI written holds the derived drive and I/O
 * settings. The other puts a malformed file beside the sample and checks that it is reported while
 * the sample is still converted.
 */
using System;
using System.IO;
using System.Linq;
using ESIParser;
using Xunit;

namespace ESIConvert.Tests
{
    /// <summary>
    /// The -BaseDevicesConvert command line: App.Application_Startup hands its two arguments to
    /// ConvertBaseDevicesXmls.
    /// </summary>
    public class BaseDevicesConvertTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "esiconvert-" + Guid.NewGuid().ToString("N"));
        private string EsiDir => Path.Combine(root, "esi");
        private string OutDir => Path.Combine(root, "out");

        public BaseDevicesConvertTests()
        {
            Directory.CreateDirectory(Path.Combine(EsiDir, "vendor"));
            // The "old" subfolder holds a stale XML to show that the converter clears XML files
            // below the output folder.
            Directory.CreateDirectory(Path.Combine(OutDir, "old"));
        }

        public void Dispose() => Directory.Delete(root, true);

        /// <summary>
        /// Console output is redirected to a StringWriter and put back in finally, so a throw from
        /// the converter still leaves stdout intact for later tests.
        /// </summary>
        private string Convert()
        {
            var console = new StringWriter();
            var stdout = Console.Out;
            Console.SetOut(console);
            try
            {
                BaseDeviceXmlConverter.ConvertBaseDevicesXmls(EsiDir, OutDir);
            }
            finally
            {
                Console.SetOut(stdout);
            }
            return console.ToString();
        }

        [Fact]
        public void Converts42XmlToCurrentKesiAndRemovesOldXmls()
        {
            File.WriteAllText(Path.Combine(EsiDir, "vendor", "TestVendor.xml"), Esi42Sample.Xml);
            File.WriteAllText(Path.Combine(OutDir, "old", "Stale.xml"), "<x/>");

            // An empty console means no file failed to convert.
            Assert.Equal("", Convert());

            Assert.False(File.Exists(Path.Combine(OutDir, "old", "Stale.xml")));
            var info = ESIBase.KESIDeserializer.DeserializeXml(Path.Combine(OutDir, "TestVendor.xml"));
            Assert.Equal(0x539u, info.VendorId);
            var drive = info.Devices.Single(d => d.Type.ProductCode == 0x1001);
            var io = info.Devices.Single(d => d.Type.ProductCode == 0x2002);

            Assert.True(drive.KS.IsDrive);
            // The display name is the vendor name and the device name joined by a space.
            Assert.Equal("Test Vendor Test Drive 100", drive.KS.DisplayName);
            Assert.Equal(MotionProtocol.CANopenDS402, drive.KS.MotionProtocol);
            // Each entry reads as name, hex index, bit length and bit offset: the 16-bit control
            // word at 0, then the 32-bit target position at 16.
            Assert.Equal(new[] { "O_ControlWord 6040/16@0", "O_TargetPosition 607A/32@16" }, Applied(drive.KS.ProcessData.RxPdo.Single()));
            Assert.Equal(new[] { "I_StatusWord 6041/16@0", "I_ActualPosition 6064/32@16" }, Applied(drive.KS.ProcessData.TxPdo.Single()));
            // Both timeouts are the values in the sample's Info section.
            Assert.Equal(2000, drive.Info.Mailbox.Timeout.ResponseTimeout);
            Assert.Equal(3000, drive.Info.StateMachine.Timeout.PreopTimeout);

            Assert.False(io.KS.IsDrive);
            Assert.Equal(new[] { "I_NotSupported 6000/8@0" }, Applied(io.KS.ProcessData.TxPdo.Single()));
            Assert.Contains(io.KS.ProcessDataInitCmds, c => c.Index == 0x1C13);
        }

        [Fact]
        public void MalformedXmlIsReportedAndTheOthersAreStillConverted()
        {
            var bad = Path.Combine(EsiDir, "Broken.xml");
            // The XML is cut off after the vendor Id, so it does not parse.
            File.WriteAllText(bad, "<EtherCATInfo><Vendor><Id>#x539</Id>");
            File.WriteAllText(Path.Combine(EsiDir, "vendor", "TestVendor.xml"), Esi42Sample.Xml);

            var output = Convert();

            // The report names the full path of the broken file and comes first in the output.
            Assert.StartsWith("Convert " + bad + " failed!", output);
            // The search covers all subfolders: only the sample's output remains, with nothing
            // written for the broken file and the stale file removed.
            Assert.Equal(new[] { "TestVendor.xml" }, Directory.GetFiles(OutDir, "*.xml", SearchOption.AllDirectories).Select(Path.GetFileName));
        }

        private static string[] Applied(KSPdo pdo) =>
            pdo.AppliedEntries.Select(e => $"{e.Entry} {e.Index:X}/{e.BitLen}@{e.Offset}").ToArray();
    }
}
