/*
 * Writes a database with the 4.3 writer and reads it back with the current reader, checking that
 * devices, PDO entries, dictionary objects and non-ASCII string lists come through. Each test
 * instance works in its own temp folder. The constructor puts the sample ESI file there, and a
 * test may overwrite that file before calling Load. Pdos turns both sides into comparable text
 * lines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ESIBase;
using ESIParser;
using RennoLix.Tests;
using Xunit;

namespace ESIBase43.Tests
{
    /// <summary>
    /// A database written in the 4.3 format (5-byte Database.esidb) and read by the current reader
    /// (ESIBase.DBReader), which takes it as version 1 and migrates it.
    /// </summary>
    public class DBWriterTests : IDisposable
    {
        /// <summary>
        /// Two devices: a drive with a two-object dictionary and one PDO each way, and an I/O
        /// device with one fixed output PDO.
        /// </summary>
        private const string Esi = @"<?xml version=""1.0""?>
<EtherCATInfo Version=""1.11"">
  <Vendor><Id>#x00000539</Id><Name>Test Vendor</Name></Vendor>
  <Descriptions>
    <Devices>
      <Device Physics=""YY"">
        <Type ProductCode=""#x00001001"" RevisionNo=""#x00000002"">TD-100</Type>
        <Name>Test Drive 100</Name>
        <GroupType>Drive</GroupType>
        <Profile>
          <ProfileNo>402</ProfileNo>
          <Dictionary>
            <DataTypes><DataType><Name>UINT</Name><BitSize>16</BitSize></DataType></DataTypes>
            <Objects>
              <Object><Index>#x6040</Index><Name>Controlword</Name><Type>UINT</Type><BitSize>16</BitSize></Object>
              <Object><Index>#x6041</Index><Name>Statusword</Name><Type>UINT</Type><BitSize>16</BitSize></Object>
            </Objects>
          </Dictionary>
        </Profile>
        <Sm StartAddress=""#x1100"" ControlByte=""#x64"" Enable=""1"">Outputs</Sm>
        <Sm StartAddress=""#x1400"" ControlByte=""#x20"" Enable=""1"">Inputs</Sm>
        <RxPdo Sm=""0""><Index>#x1600</Index><Name>Outputs</Name>
          <Entry><Index>#x6040</Index><SubIndex>0</SubIndex><BitLen>16</BitLen><Name>Controlword</Name><DataType>UINT</DataType></Entry>
        </RxPdo>
        <TxPdo Sm=""1""><Index>#x1A00</Index><Name>Inputs</Name>
          <Entry><Index>#x6041</Index><SubIndex>0</SubIndex><BitLen>16</BitLen><Name>Statusword</Name><DataType>UINT</DataType></Entry>
        </TxPdo>
      </Device>
      <Device Physics=""YY"">
        <Type ProductCode=""#x00002002"" RevisionNo=""#x00000001"">TIO-8</Type>
        <Name>Test IO 8</Name>
        <Sm StartAddress=""#x0F00"" ControlByte=""#x44"" Enable=""1"">Outputs</Sm>
        <RxPdo Fixed=""true"" Sm=""0""><Index>#x1600</Index><Name>Channel 1</Name>
          <Entry><Index>#x7000</Index><SubIndex>1</SubIndex><BitLen>8</BitLen><Name>Output</Name><DataType>USINT</DataType></Entry>
        </RxPdo>
      </Device>
    </Devices>
  </Descriptions>
</EtherCATInfo>";

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "esidb43-" + Guid.NewGuid().ToString("N"));

        public DBWriterTests()
        {
            Directory.CreateDirectory(_dir);
            File.WriteAllText(Path.Combine(_dir, "Test.xml"), Esi);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        private EtherCATInfo Load() => EsiSample.Load(Path.Combine(_dir, "Test.xml"));

        private static IEnumerable<string> Pdos(EtherCATInfo info)
        {
            // Gives one line per PDO: device name, direction, index in hex and name, then each
            // applied entry. For example, entry 0x6040, subindex 0, 16 bits reads "6040:0/16".
            return info.Devices.SelectMany(d => d.KS.ProcessData.PDOs.Select(p =>
                $"{d.Name} {p.Dir} {p.Index:X} {p.Name} {string.Join(" ", p.AppliedEntries.Select(e => $"{e.Index:X}:{e.SubIndex}/{e.BitLen}"))}"));
        }

        [Fact]
        public void Format43DatabaseIsReadAsVersion1WithTheSameDevicesAndPdos()
        {
            var dbDir = Path.Combine(_dir, "db");
            // The db folder does not exist yet; the assertions below find Database.esidb inside
            // it.
            DBWriter.WriteDB(new List<EtherCATInfo> { Load() }, dbDir);

            var esidbPath = Path.Combine(dbDir, "Database.esidb");
            // Both checks read only the index file, before any device data is read.
            Assert.Equal(5, new FileInfo(esidbPath).Length);
            Assert.Equal(1u, ESIDBIndex.ReadESIDBFile(esidbPath).DBVersion);

            // Single fails if the reader returns more or fewer than the one info that was written.
            var read = ESIBase.DBReader.ReadFullDB(esidbPath).EtherCatInfoList.Single();
            Assert.Equal(1u, read.DBVersion);
            Assert.Equal(Pdos(Load()), Pdos(read));
            // The dictionary objects keep the ESI order and values after the migration.
            Assert.Equal(new uint[] { 0x6040, 0x6041 }, read.Devices.First().FirstDictionary.Objects.Object.Select(o => o.IndexValue));
        }

        [Fact]
        public void Format43DatabaseKeepsNonAsciiNamesInStringLists()
        {
            // Only the drive has a TxPdo, so the SoE mailbox goes to the drive alone, which is
            // Devices.First() when read back.
            File.WriteAllText(Path.Combine(_dir, "Test.xml"),
                Esi.Replace("</TxPdo>", "</TxPdo>\n        <Mailbox><SoE><DiagFile>Störung.xml</DiagFile><DiagFile>Diag.xml</DiagFile></SoE></Mailbox>"));
            var dbDir = Path.Combine(_dir, "db");
            DBWriter.WriteDB(new List<EtherCATInfo> { Load() }, dbDir);

            var read = ESIBase.DBReader.ReadFullDB(Path.Combine(dbDir, "Database.esidb")).EtherCatInfoList.Single();

            // The umlaut shows that string list entries keep non-ASCII characters through the 4.3
            // writer and the current reader.
            Assert.Equal(new[] { "Störung.xml", "Diag.xml" }, read.Devices.First().Mailbox.SoE.DiagFile);
            Assert.Equal(Pdos(Load()), Pdos(read));
        }

        [Fact]
        public void Format43DatabaseFromKesiFilesHoldsEachDeviceOnce()
        {
            var kesiDir = Path.Combine(_dir, "kesi");
            Directory.CreateDirectory(kesiDir);
            // The same ESI is serialised into two KESI files, so every device is given twice.
            KESISerializer.SerializeECATInfoToXml(Load(), Path.Combine(kesiDir, "a.xml"));
            KESISerializer.SerializeECATInfoToXml(Load(), Path.Combine(kesiDir, "b.xml"));
            var dbDir = Path.Combine(_dir, "db");

            DBWriter.CreateDBFromKESIs(kesiDir, dbDir);

            var read = ESIBase.DBReader.ReadFullDB(Path.Combine(dbDir, "Database.esidb")).EtherCatInfoList;
            // Each name appears once, in ESI order, even though both files held both devices.
            Assert.Equal(new[] { "Test Drive 100", "Test IO 8" }, read.SelectMany(i => i.Devices).Select(d => d.Name));
        }
    }
}
