/*
 * Round-trips a sample EtherCAT slave description through the parser, the database writer and the
 * readers. Each test has a temporary folder holding Test.xml, written from EsiSample.Xml(); a test
 * that needs a variant rewrites that file with string replacements on the sample text before
 * loading it. EsiSample.Load parses and post-processes the file, and DBSaver writes a database
 * into a db subfolder. DBReader then reads the database back whole, without auxiliary data, or one
 * device dictionary at a time, and the results are compared through EsiSample.Describe. The sample
 * holds two devices, Test Drive 100 and Test IO 8.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using ESIBase;
using ESIParser;
using RennoLix.Tests;
using Xunit;

namespace RennoLix.KINGSTAR.ESIBase.Tests
{
    /// <summary>
    /// An ESI file parsed and post-processed, saved as a device database (AutoConfig.dat, the JSON
    /// Database.esidb, AuxiliaryData) or as KESI XML, and read back.
    /// </summary>
    public class EsiDatabaseTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new class instance for every test, so the Guid gives each test its own
        /// folder, and Dispose deletes that folder with everything in it.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "esidb-" + Guid.NewGuid().ToString("N"));
        private readonly string _esiPath;

        public EsiDatabaseTests()
        {
            Directory.CreateDirectory(_dir);
            _esiPath = Path.Combine(_dir, "Test.xml");
            File.WriteAllText(_esiPath, EsiSample.Xml());
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void SavedDatabaseReadsBackWithTheSameDevicesPdosAndDictionary()
        {
            var dbDir = Path.Combine(_dir, "db");
            DBSaver.SaveDBAndRemoveDeviceAuxData(new List<EtherCATInfo> { EsiSample.Load(_esiPath) }, dbDir);

            var esidbPath = DBPaths.GetESIDBFilePath(dbDir);
            // The index file, read on its own, reports database version 3.
            Assert.Equal(3u, ESIDBIndex.ReadESIDBFile(esidbPath).DBVersion);
            var header = DBReader.ReadFullDB(esidbPath);

            var read = Assert.Single(header.EtherCatInfoList);
            Assert.Equal(2, header.NumDevices);
            // Load is called again, so the comparison does not use the instance that was handed to
            // the save.
            Assert.Equal(EsiSample.Describe(EsiSample.Load(_esiPath)), EsiSample.Describe(read));
            var drive = read.Devices.First();
            // A full read brings the auxiliary data back, so the dictionary below is filled and
            // keeps the sample's order.
            Assert.False(drive.IsAuxDataRemoved);
            Assert.Equal(new uint[] { 0x6040, 0x6041, 0x607A, 0x6064 }, drive.FirstDictionary.Objects.Object.Select(o => o.IndexValue));
        }

        [Fact]
        public void SoeDiagFilesAndModuleSafetyMappingReadBackFromTheDatabase()
        {
            // string.Replace changes nothing when its text is absent, so a change to the sample's
            // layout would leave the plain sample here, and the assertions would fail instead of
            // the setup. This puts an SoE element with two DiagFile names, one of them non-ASCII,
            // after CoE, and puts a module with Rx, safety and Tx PDOs after Devices.
            File.WriteAllText(_esiPath, EsiSample.Xml()
                .Replace("</CoE>", "</CoE>\n          <SoE ChannelCount=\"1\"><DiagFile>Störung.xml</DiagFile><DiagFile>Diag.xml</DiagFile></SoE>")
                .Replace("</Devices>", @"</Devices>
    <Modules>
      <Module>
        <Type ModuleIdent=""#x00000101"">SM-1</Type>
        <Name>Safety Module</Name>
        <RxPdo><Index>#x1601</Index><Name>Rx</Name></RxPdo>
        <SafetyParaMapping><Index>#x1602</Index><Name>Safety</Name></SafetyParaMapping>
        <TxPdo><Index>#x1A01</Index><Name>Tx</Name></TxPdo>
      </Module>
    </Modules>"));
            var dbDir = Path.Combine(_dir, "db");
            DBSaver.SaveDBAndRemoveDeviceAuxData(new List<EtherCATInfo> { EsiSample.Load(_esiPath) }, dbDir);

            var read = DBReader.ReadFullDB(DBPaths.GetESIDBFilePath(dbDir)).EtherCatInfoList.Single();

            // The names come back in file order, with the non-ASCII character intact.
            Assert.Equal(new[] { "Störung.xml", "Diag.xml" }, read.Devices.First().Mailbox.SoE.DiagFile);
            var module = read.Modules.Single();
            Assert.Equal(new[] { "Rx" }, module.RxPdo.Select(p => p.Name));
            Assert.Equal(new[] { "Safety" }, module.SafetyParaMapping.Select(p => p.Name));
            Assert.Equal(new[] { "Tx" }, module.TxPdo.Select(p => p.Name));
        }

        [Fact]
        public void DatabaseReadWithoutAuxDataKeepsTheDictionaryInTheAuxFiles()
        {
            var dbDir = Path.Combine(_dir, "db");
            DBSaver.SaveDBAndRemoveDeviceAuxData(new List<EtherCATInfo> { EsiSample.Load(_esiPath) }, dbDir);

            // Read without auxiliary data, the device is marked as such and has no dictionary
            // objects; the null-conditional also covers a FirstDictionary that is missing
            // altogether.
            var drive = DBReader.ReadDBWithoutAux(DBPaths.GetESIDBFilePath(dbDir)).EtherCatInfoList[0].Devices.First();

            Assert.True(drive.IsAuxDataRemoved);
            Assert.Null(drive.FirstDictionary?.Objects);
            // The dictionary is looked up in the auxiliary files by vendor, product code and
            // revision; a revision one higher yields null rather than an exception.
            var dictionary = DBReader.ReadDeviceDictionary(dbDir, EsiSample.VendorId, EsiSample.DriveProductCode, EsiSample.DriveRevision);
            Assert.Equal(4, dictionary.Objects.Object.Count);
            Assert.Null(DBReader.ReadDeviceDictionary(dbDir, EsiSample.VendorId, EsiSample.DriveProductCode, EsiSample.DriveRevision + 1));
        }

        [Fact]
        public void KesiFileReadsBackWithTheSameDevicesAndPdos()
        {
            var kesiPath = Path.Combine(_dir, "Test.kesi.xml");
            KESISerializer.SerializeECATInfoToXml(EsiSample.Load(_esiPath), kesiPath);

            var read = KESIDeserializer.DeserializeAndPostProcessKesi(kesiPath);

            // Only the first 300 characters are searched, so the marker must appear near the start
            // of the file.
            Assert.Contains("IsKESI=\"true\"", new string(File.ReadAllText(kesiPath).Take(300).ToArray()));
            Assert.Equal(EsiSample.Describe(EsiSample.Load(_esiPath)), EsiSample.Describe(read));
        }

        [Fact]
        public void DatabaseFromKesiFilesHoldsEachDeviceOnce()
        {
            var kesiDir = Path.Combine(_dir, "kesi");
            // The second file goes into a subfolder, so the build has to search nested folders to
            // find it.
            Directory.CreateDirectory(Path.Combine(kesiDir, "sub"));
            KESISerializer.SerializeECATInfoToXml(EsiSample.Load(_esiPath), Path.Combine(kesiDir, "a.xml"));
            KESISerializer.SerializeECATInfoToXml(EsiSample.Load(_esiPath), Path.Combine(kesiDir, "sub", "b.xml"));
            var dbDir = Path.Combine(_dir, "db");

            DBSaver.CreateDBFromKESIs(kesiDir, dbDir);

            var infos = DBReader.ReadFullDB(DBPaths.GetESIDBFilePath(dbDir)).EtherCatInfoList;
            // Both files describe the same two devices, yet each name appears only once, in sample
            // order.
            Assert.Equal(new[] { "Test Drive 100", "Test IO 8" }, infos.SelectMany(i => i.Devices).Select(d => d.Name));
        }

        [Fact]
        public void IoDeviceGetsPdoMappingAndAssignmentCommands()
        {
            var io = EsiSample.Load(_esiPath).Devices.Single(d => d.Name == "Test IO 8");

            // Each init command becomes the index as four hex digits, the subindex, and the data
            // bytes in hex; for example, index 0x1600, subindex 0 and data 0 give "1600:0 00".
            var cmds = io.KS.ProcessDataInitCmds.Select(c => $"{c.Index:X4}:{c.SubIndex} {string.Join(" ", c.CommandData.Select(b => b.ToString("X2")))}");

            Assert.Equal(PdoConfigType.Default, io.KS.ProcessData.Type);
            // For each object, the count at subindex 0 is cleared, entry 1 is written, and then
            // the count is set to 1. The assignment objects 1C12 and 1C13 carry 0x1600 and 0x1A00
            // as the bytes 00 16 and 00 1A, low byte first.
            Assert.Equal(new[]
            {
                "1600:0 00", "1600:1 08 01 00 70", "1600:0 01",
                "1A00:0 00", "1A00:1 08 01 00 60", "1A00:0 01",
                "1C12:0 00", "1C12:1 00 16", "1C12:0 01",
                "1C13:0 00", "1C13:1 00 1A", "1C13:0 01"
            }, cmds);
        }

        [Fact]
        public void StateMachineTimeoutsAreReadFromTheEsiFile()
        {
            // The Info block goes in just ahead of the matched Fmmu and Sm lines, which must
            // belong to the device that Devices.First() returns below; the four values are
            // asserted in the order they are written.
            File.WriteAllText(_esiPath, EsiSample.Xml().Replace("<Fmmu>Outputs</Fmmu>\n        <Fmmu>Inputs</Fmmu>\n        <Sm StartAddress=\"#x1000\" ControlByte=\"#x26\"",
                "<Info><StateMachine><Timeout><PreopTimeout>3000</PreopTimeout><SafeopOpTimeout>9000</SafeopOpTimeout><BackToInitTimeout>5000</BackToInitTimeout><BackToSafeopTimeout>200</BackToSafeopTimeout></Timeout></StateMachine></Info>\n" +
                "        <Fmmu>Outputs</Fmmu>\n        <Fmmu>Inputs</Fmmu>\n        <Sm StartAddress=\"#x1000\" ControlByte=\"#x26\""));

            var timeout = EsiSample.Load(_esiPath).Devices.First().Info.StateMachine.Timeout;

            Assert.Equal(new[] { 3000, 9000, 5000, 200 }, new[] { timeout.PreopTimeout, timeout.SafeopOpTimout, timeout.BackToInitTimeout, timeout.BackToSafeopTimeout });
        }

        [Fact]
        public void UnmappedEntriesGetTheNotSupportedEntryOfTheirDirection()
        {
            var io = EsiSample.Load(_esiPath).Devices.Single(d => d.Name == "Test IO 8");

            // The IO device's single Rx PDO and single Tx PDO each get one applied entry: the
            // not-supported value for outputs and for inputs respectively.
            Assert.Equal(KSSupportedEntry.O_NotSupported, io.KS.ProcessData.RxPdo.Single().AppliedEntries.Single().Entry);
            Assert.Equal(KSSupportedEntry.I_NotSupported, io.KS.ProcessData.TxPdo.Single().AppliedEntries.Single().Entry);
        }

        [Fact]
        public void MalformedOrForeignXmlIsReportedByTheParser()
        {
            // Dropping the closing tag leaves malformed XML, which the constructor reports as an
            // XmlException.
            File.WriteAllText(_esiPath, EsiSample.Xml().Replace("</Descriptions>", ""));
            using (var stream = File.OpenRead(_esiPath))
                Assert.Throws<XmlException>(() => new EthercatSlaveInformation(stream, _esiPath));

            // Well-formed XML without EtherCAT information gives a plain Exception with this
            // message instead.
            File.WriteAllText(_esiPath, "<Project><Device /></Project>");
            using (var stream = File.OpenRead(_esiPath))
                Assert.Equal("No ethercat information provided.", Assert.Throws<Exception>(() => new EthercatSlaveInformation(stream, _esiPath)).Message);
        }

        [Fact]
        public void ExternalDictionaryIsLoadedAndAMissingOneReported()
        {
            // TestDict.xml is written next to Test.xml, where the load finds the file that the
            // DictionaryFile element names.
            File.WriteAllText(_esiPath, EsiSample.Xml("          <DictionaryFile>TestDict.xml</DictionaryFile>\n"));
            File.WriteAllText(Path.Combine(_dir, "TestDict.xml"),
                "<EtherCATDict><Dictionary><DataTypes><DataType><Name>UINT</Name><BitSize>16</BitSize></DataType></DataTypes>" +
                "<Objects><Object><Index>#x6040</Index><Name>Controlword</Name><Type>UINT</Type><BitSize>16</BitSize></Object></Objects></Dictionary></EtherCATDict>");

            var drive = EsiSample.Load(_esiPath).Devices.First();
            Assert.Equal("Controlword", drive.FirstDictionary.Objects.Object.Single().Name);

            File.Delete(Path.Combine(_dir, "TestDict.xml"));
            // Once the file is gone, the whole load throws, with a message that begins with the
            // read-failure text.
            Assert.StartsWith("Read dictionary file failed.", Assert.Throws<Exception>(() => EsiSample.Load(_esiPath)).Message);
        }
    }
}
