/*
 * Builds old binary databases in memory with OldDat, writes them to a temp folder, runs them
 * through DatConverter and the 4.3 and current ESIDB writers, and reads the result back with the
 * current reader. The main test follows the window's order: old data to a 4.3 data file, a 4.3
 * index, an upgrade of the data file, then the 4.3 index replaced by a current one. A file that
 * does not open with the header record is refused.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using T = ESI42.ESIDataDefinitions.DataType;

namespace ESIConvert.Tests
{
    /// <summary>
    /// The window's conversion of an old binary database (MainWindow.ConvertButton_Click): the
    /// old data file to the 4.3 format, then to the latest format with its index.
    /// </summary>
    public class DatConvertTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "esiconvert-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Every test writes its outputs into UserDevices, so the folder must exist first.
        /// </summary>
        public DatConvertTests() => Directory.CreateDirectory(Path.Combine(root, "UserDevices"));

        public void Dispose() => Directory.Delete(root, true);

        /// <summary>
        /// One vendor with an I/O device: its KS settings, sync managers and one PDO each way, and
        /// the device records that deviceRecords adds after its type.
        /// </summary>
        private static byte[] OldDatabase(Func<OldDat, OldDat> deviceRecords = null) => (deviceRecords ?? (d => d))(new OldDat()
            .Record(T.dataKSHeader, 0, 1u, 1, 0)
            .Record(T.dataEtherCATInfoArray, 0)
            .Record(T.dataEtherCATInfo, 1, "1.2", "")
            .Record(T.dataVendorType, 2, 0, "", "", "", 0x539u, "", "", "", "Test Vendor", "")
            .Record(T.dataDescription, 2)
            .Record(T.dataDevices, 3)
            .Record(T.dataDeviceTypeArray, 3)
            .Record(T.dataDeviceType, 4, "My IO", 1000, 1000, 0, -1, -1, false, 10000, 1, 0u, false, "", "IO", "", "", "", "Test IO 8", "")
            .Record(T.dataDeviceTypeType, 5, "", "", "", false, 0, 0x2002u, 1u, 0u, false, "", true, "TIO-8"))
            .Record(T.dataDeviceTypeSmArray, 4)
            .Record(T.dataDeviceTypeSm, 5, 0x24u, 8u, false, 1u, false, false, 0u, 0u, 0u, false, false, false, 0x1100u, false, false, "Outputs")
            .Record(T.dataDeviceTypeSm, 5, 0x20u, 8u, false, 1u, false, false, 0u, 0u, 0u, false, false, false, 0x1180u, false, false, "Inputs")
            .Record(T.dataKSPdoTypeArray, 4)
            .Record(T.dataKSPdoType, 5, 8, 0, 0, "Outputs", false, false)
            .Record(T.dataPdoTypeIndex, 6, false, false, 0x1600u)
            .Record(T.dataPdoTypeEntryArray, 5)
            .Record(T.dataPdoTypeEntry, 6, 8, "", "Output 1", 1u)
            .Record(T.dataPdoTypeIndex, 7, false, false, 0x7000u)
            .Record(T.dataKSPdoTypeArray, 4)
            .Record(T.dataKSPdoType, 5, 8, 0, 1, "Inputs", false, false)
            .Record(T.dataPdoTypeIndex, 6, false, false, 0x1A00u)
            .Record(T.dataPdoTypeEntryArray, 5)
            .Record(T.dataPdoTypeEntry, 6, 8, "", "Input 1", 1u)
            .Record(T.dataPdoTypeIndex, 7, false, false, 0x6000u)
            .ToArray();

        [Fact]
        public void ConvertsOldDatabaseToTheLatestFormat()
        {
            var source = Path.Combine(root, "ExtraDevices.dat");
            File.WriteAllBytes(source, OldDatabase());
            var destDatFile = Path.Combine(root, "UserDevices", "AutoConfig.dat");
            var esidbFile = Path.Combine(root, "UserDevices", "Database.esidb");

            // Converts the old data to a 4.3 data file inside UserDevices.
            DatConverter.DatTov43Dat(source, destDatFile);
            // The 4.3 index is written before ToLatestDat runs, as in the window's order.
            ESIBase43.DBWriter.WriteESIDBFile(esidbFile);
            DatConverter.ToLatestDat(destDatFile);
            // The 4.3 index is replaced by a current one, so ReadFullDB reads the upgraded data
            // through a current index.
            File.Delete(esidbFile);
            new ESIBase.ESIDBIndex().WriteESIDBFile(esidbFile);

            var info = ESIBase.DBReader.ReadFullDB(esidbFile).EtherCatInfoList.Single();
            Assert.Equal("Test Vendor", info.VendorName);
            var device = info.Devices.Single();
            Assert.Equal(0x2002u, device.Type.ProductCode);
            // The display name comes from the device type record's "My IO", not from the device
            // name "Test IO 8".
            Assert.Equal("My IO", device.KS.DisplayName);
            // Each direction's one PDO keeps its single entry, whose index comes from the level 7
            // record under it.
            Assert.Equal(new uint[] { 0x7000 }, device.KS.ProcessData.RxPdo.Single().AppliedEntries.Select(e => e.Index));
            Assert.Equal(new uint[] { 0x6000 }, device.KS.ProcessData.TxPdo.Single().AppliedEntries.Select(e => e.Index));
        }

        [Fact]
        public void SoeDiagFilesAreConverted()
        {
            var source = Path.Combine(root, "ExtraDevices.dat");
            // Adds a mailbox with SoE and a one-entry string list under the device.
            File.WriteAllBytes(source, OldDatabase(d => d
                .Record(T.dataDeviceTypeMailbox, 5, false)
                .Record(T.dataSoE, 6, 1, false)
                .Record(T.dataStringArray, 6)
                .Record(T.dataString, 7, "Diag.xml")));
            var destDatFile = Path.Combine(root, "UserDevices", "AutoConfig.dat");

            DatConverter.DatTov43Dat(source, destDatFile);
            // Only the 4.3 steps are run here; the current reader takes a 4.3 database and
            // migrates it when reading.
            ESIBase43.DBWriter.WriteESIDBFile(Path.Combine(root, "UserDevices", "Database.esidb"));

            var device = ESIBase.DBReader.ReadFullDB(Path.Combine(root, "UserDevices", "Database.esidb")).EtherCatInfoList.Single().Devices.Single();
            Assert.Equal(new[] { "Diag.xml" }, device.Mailbox.SoE.DiagFile);
        }

        [Fact]
        public void DataNotStartingWithTheHeaderIsRejected()
        {
            var source = Path.Combine(root, "BaseDevices.dat");
            // The first record is the info array, not the header.
            File.WriteAllBytes(source, new OldDat().Record(T.dataEtherCATInfoArray, 0).ToArray());

            // Assert.Throws needs the exact type, so the converter must throw a plain Exception
            // with this message.
            var error = Assert.Throws<Exception>(() => DatConverter.DatTov43Dat(source, Path.Combine(root, "UserDevices", "AutoConfig.dat")));
            Assert.Equal("File content is incorrect", error.Message);
        }
    }
}
