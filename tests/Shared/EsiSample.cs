/*
 * Supplies a test ESI document with one vendor, a DC-capable drive and an I/O device, and turns a
 * parsed ESI file into plain text lines. A test can then compare the vendor, the devices, the
 * file's PDOs, the KS process data and the init commands with one list equality. Xml gives the
 * document text, Load parses a file at a path and post-processes it, and Describe flattens what
 * Load returns.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ESIBase;
using ESIParser;

namespace RennoLix.Tests
{
    /// <summary>
    /// An ESI file of one vendor with a drive (CoE dictionary, PDO configuration) and an I/O device
    /// whose PDOs the runtime assigns and maps through CoE init commands.
    /// </summary>
    internal static class EsiSample
    {
        /// <summary>
        /// These must match the hex values written into the XML below by hand: vendor #x00000539,
        /// drive product code #x00001001 and revision #x00000002. Nothing derives one from the
        /// other.
        /// </summary>
        public const uint VendorId = 0x539;
        public const uint DriveProductCode = 0x1001;
        public const uint DriveRevision = 2;

        /// <summary>
        /// driveProfileContent replaces the drive's whole Dictionary block inside Profile. With
        /// null, the default dictionary declares the four objects that the drive's mandatory PDOs
        /// map, together with their UINT and DINT types: 0x1600 on SM 2 with Controlword and Target
        /// position, and 0x1A00 on SM 3 with Statusword and Position actual value. The I/O device
        /// has no dictionary, optional PDOs with one 8-bit entry each, and an empty CoE element.
        /// The drive carries one init command for the PS transition and a DC op mode.
        /// </summary>
        public static string Xml(string driveProfileContent = null) => @"<?xml version=""1.0"" encoding=""utf-8""?>
<EtherCATInfo Version=""1.11"">
  <Vendor><Id>#x00000539</Id><Name>Test Vendor</Name></Vendor>
  <Descriptions>
    <Groups><Group><Type>Drive</Type><Name>Drives</Name></Group></Groups>
    <Devices>
      <Device Physics=""YY"">
        <Type ProductCode=""#x00001001"" RevisionNo=""#x00000002"">TD-100</Type>
        <Name>Test Drive 100</Name>
        <GroupType>Drive</GroupType>
        <Profile>
          <ProfileNo>402</ProfileNo>
" + (driveProfileContent ?? @"          <Dictionary>
            <DataTypes>
              <DataType><Name>UINT</Name><BitSize>16</BitSize></DataType>
              <DataType><Name>DINT</Name><BitSize>32</BitSize></DataType>
            </DataTypes>
            <Objects>
              <Object><Index>#x6040</Index><Name>Controlword</Name><Type>UINT</Type><BitSize>16</BitSize><Flags><Access>rw</Access></Flags></Object>
              <Object><Index>#x6041</Index><Name>Statusword</Name><Type>UINT</Type><BitSize>16</BitSize><Flags><Access>ro</Access></Flags></Object>
              <Object><Index>#x607A</Index><Name>Target position</Name><Type>DINT</Type><BitSize>32</BitSize><Flags><Access>rw</Access></Flags></Object>
              <Object><Index>#x6064</Index><Name>Position actual value</Name><Type>DINT</Type><BitSize>32</BitSize><Flags><Access>ro</Access></Flags></Object>
            </Objects>
          </Dictionary>
") + @"        </Profile>
        <Fmmu>Outputs</Fmmu>
        <Fmmu>Inputs</Fmmu>
        <Sm StartAddress=""#x1000"" ControlByte=""#x26"" DefaultSize=""128"" Enable=""1"">MBoxOut</Sm>
        <Sm StartAddress=""#x1080"" ControlByte=""#x22"" DefaultSize=""128"" Enable=""1"">MBoxIn</Sm>
        <Sm StartAddress=""#x1100"" ControlByte=""#x64"" Enable=""1"">Outputs</Sm>
        <Sm StartAddress=""#x1400"" ControlByte=""#x20"" Enable=""1"">Inputs</Sm>
        <RxPdo Sm=""2"" Mandatory=""true"">
          <Index>#x1600</Index><Name>Outputs</Name>
          <Entry><Index>#x6040</Index><SubIndex>0</SubIndex><BitLen>16</BitLen><Name>Controlword</Name><DataType>UINT</DataType></Entry>
          <Entry><Index>#x607A</Index><SubIndex>0</SubIndex><BitLen>32</BitLen><Name>Target position</Name><DataType>DINT</DataType></Entry>
        </RxPdo>
        <TxPdo Sm=""3"" Mandatory=""true"">
          <Index>#x1A00</Index><Name>Inputs</Name>
          <Entry><Index>#x6041</Index><SubIndex>0</SubIndex><BitLen>16</BitLen><Name>Statusword</Name><DataType>UINT</DataType></Entry>
          <Entry><Index>#x6064</Index><SubIndex>0</SubIndex><BitLen>32</BitLen><Name>Position actual value</Name><DataType>DINT</DataType></Entry>
        </TxPdo>
        <Mailbox>
          <CoE SdoInfo=""true"" PdoAssign=""true"" PdoConfig=""true"">
            <InitCmd><Transition>PS</Transition><Index>#x6060</Index><SubIndex>0</SubIndex><Data>08</Data><Comment>Op mode</Comment></InitCmd>
          </CoE>
        </Mailbox>
        <Dc><OpMode><Name>DC</Name><Desc>DC-Synchron</Desc><AssignActivate>#x0300</AssignActivate></OpMode></Dc>
      </Device>
      <Device Physics=""YY"">
        <Type ProductCode=""#x00002002"" RevisionNo=""#x00000001"">TIO-8</Type>
        <Name>Test IO 8</Name>
        <GroupType>IO</GroupType>
        <Fmmu>Outputs</Fmmu>
        <Fmmu>Inputs</Fmmu>
        <Sm StartAddress=""#x1000"" ControlByte=""#x26"" DefaultSize=""128"" Enable=""1"">MBoxOut</Sm>
        <Sm StartAddress=""#x1080"" ControlByte=""#x22"" DefaultSize=""128"" Enable=""1"">MBoxIn</Sm>
        <Sm StartAddress=""#x1100"" ControlByte=""#x24"" Enable=""1"">Outputs</Sm>
        <Sm StartAddress=""#x1180"" ControlByte=""#x20"" Enable=""1"">Inputs</Sm>
        <RxPdo Sm=""2"">
          <Index>#x1600</Index><Name>Outputs</Name>
          <Entry><Index>#x7000</Index><SubIndex>1</SubIndex><BitLen>8</BitLen><Name>Output 1</Name><DataType>USINT</DataType></Entry>
        </RxPdo>
        <TxPdo Sm=""3"">
          <Index>#x1A00</Index><Name>Inputs</Name>
          <Entry><Index>#x6000</Index><SubIndex>1</SubIndex><BitLen>8</BitLen><Name>Input 1</Name><DataType>USINT</DataType></Entry>
        </TxPdo>
        <Mailbox><CoE SdoInfo=""true"" PdoAssign=""true"" PdoConfig=""true"" /></Mailbox>
      </Device>
    </Devices>
  </Descriptions>
</EtherCATInfo>";

        /// <summary>
        /// Parses the file and post-processes it for the API, as the loader does with an ESI file.
        /// </summary>
        public static EtherCATInfo Load(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                var info = new EthercatSlaveInformation(stream, path).EtherCATInfomation;
                // PostProcessImport is called for its effect on info, which is then returned as
                // is, so callers get the post-processed object rather than the bare parse.
                PostProcessor.PostProcessImport(info);
                return info;
            }
        }

        /// <summary>
        /// Device name, then each PDO as index, name and its entries (index:subindex/bits), for both
        /// the ESI PDOs and the KS process data.
        /// </summary>
        public static List<string> Describe(EtherCATInfo info)
        {
            // The list starts with the vendor line, its id in hex; for the sample this reads
            // vendor 539 Test Vendor.
            var lines = new List<string> { $"vendor {info.Vendor.Id:X} {info.Vendor.Name}" };
            foreach (var device in info.Devices)
            {
                // Product code in hex and revision in decimal, then the device's KS drive flag and
                // process-data type.
                lines.Add($"device {device.Name} {device.Type.ProductCode:X}/{device.Type.RevisionNo} drive={device.KS.IsDrive} type={device.KS.ProcessData.Type}");
                foreach (var pdo in device.PDOs)
                {
                    // Each ESI entry is written as index in hex, subindex and bit length; for the
                    // drive's 0x1600 PDO this reads 6040:0/16 607A:0/32.
                    var entries = string.Join(" ", pdo.Entry.Get().Select(e => $"{e.IndexValue:X}:{e.SubIndex}/{e.BitLen}"));
                    lines.Add($"  esi pdo {pdo.Index.Index:X} {pdo.Name} sm={pdo.Sm} {entries}");
                }
                foreach (var pdo in device.KS.ProcessData.PDOs)
                {
                    // The KS PDOs list only their AppliedEntries, each with its entry,
                    // index:subindex/bits and offset, so a change in mapping or layout shows up as
                    // a changed line.
                    var entries = string.Join(" ", pdo.AppliedEntries.Select(e => $"{e.Entry} {e.Index:X}:{e.SubIndex}/{e.BitLen}@{e.Offset}"));
                    lines.Add($"  ks pdo {pdo.Dir} {pdo.Index:X} {pdo.Name} sm={pdo.DefaultSm} {entries}");
                }
                // Default and user init commands come before the process-data ones, and each data
                // byte prints as two hex digits, e.g. bytes 8 and 0 give 08 00.
                foreach (var cmd in device.KS.DefaultAndUserInitCmds.Concat(device.KS.ProcessDataInitCmds))
                    lines.Add($"  cmd {cmd.Index:X}:{cmd.SubIndex} {string.Join(" ", cmd.CommandData.Select(b => b.ToString("X2")))}");
            }
            // The order is fixed, vendor first and then, per device, its line, ESI PDOs, KS PDOs
            // and commands, so tests can compare the list element by element.
            return lines;
        }
    }
}
