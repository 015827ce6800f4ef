using System.IO;
using ESIBase;
using ESIParser;

namespace ESIImport.Tests
{
    /// <summary>
    /// An ESI file of one vendor with a drive (object dictionary, fixed PDOs) and an I/O device
    /// without a dictionary.
    /// </summary>
    internal static class EsiSample
    {
        public const uint VendorId = 0x539;

        public const string Xml = @"<?xml version=""1.0"" encoding=""utf-8""?>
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
          <Dictionary>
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
        </Profile>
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
        <Mailbox><CoE SdoInfo=""true"" PdoAssign=""true"" PdoConfig=""true"" /></Mailbox>
      </Device>
      <Device Physics=""YY"">
        <Type ProductCode=""#x00002002"" RevisionNo=""#x00000001"">TIO-8</Type>
        <Name>Test IO 8</Name>
        <GroupType>IO</GroupType>
        <Sm StartAddress=""#x1100"" ControlByte=""#x24"" Enable=""1"">Outputs</Sm>
        <Sm StartAddress=""#x1180"" ControlByte=""#x20"" Enable=""1"">Inputs</Sm>
        <RxPdo Sm=""0"" Fixed=""true"">
          <Index>#x1600</Index><Name>Outputs</Name>
          <Entry><Index>#x7000</Index><SubIndex>1</SubIndex><BitLen>8</BitLen><Name>Output 1</Name><DataType>USINT</DataType></Entry>
        </RxPdo>
        <TxPdo Sm=""1"" Fixed=""true"">
          <Index>#x1A00</Index><Name>Inputs</Name>
          <Entry><Index>#x6000</Index><SubIndex>1</SubIndex><BitLen>8</BitLen><Name>Input 1</Name><DataType>USINT</DataType></Entry>
        </TxPdo>
      </Device>
    </Devices>
  </Descriptions>
</EtherCATInfo>";

        /// <summary>
        /// Parses and post-processes an ESI file as the tool's loader does.
        /// </summary>
        public static EtherCATInfo Load(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                var info = new EthercatSlaveInformation(stream, path).EtherCATInfomation;
                PostProcessor.PostProcessImport(info);
                return info;
            }
        }
    }
}
