/*
 * Checks SubsystemDataLoader.Load on a project file that each test writes to a fresh temporary
 * folder. WriteProject writes XML with one axis, one IO module and one cam table of index 3. It
 * can leave out the Version element, and it writes a binary cam-positions file for the index it is
 * given, or no CamTables folder when that index is null. The tests cover reading every kind of
 * section, refusing another major version, the default connection timeout for older files, a
 * missing cam folder, and two malformed projects that must raise KsException with
 * errIncorrectFormat.
 */
using System;
using System.IO;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.ProjectLoader;
using Xunit;

namespace RennoLix.KINGSTAR.Base.Tests
{
    /// <summary>
    /// SubsystemDataLoader.Load on project files written here as the XmlSerializer lays out SubsystemData,
    /// with cam positions in CamTables/KS_CamPositions_[n].dat (Int32 count, X doubles, Y doubles).
    /// </summary>
    public class SubsystemDataLoaderTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own folder and no
        /// project files are shared.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "ksproj-" + Guid.NewGuid().ToString("N"));

        public SubsystemDataLoaderTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            // The recursive delete also removes the CamTables subfolder.
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// A null version leaves out the Version element. A null camFileIndex writes no CamTables
        /// folder. The default of 3 matches the Index of the cam table in the XML.
        /// </summary>
        private string WriteProject(string version, int? camFileIndex = 3)
        {
            var path = Path.Combine(_dir, "Project.xml");
            File.WriteAllText(path, $@"<?xml version=""1.0"" encoding=""utf-8""?>
<SubsystemData xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"">
  {(version == null ? "" : $"<Version>{version}</Version>")}
  <ToolVersion>4.5.5.5326</ToolVersion>
  <ConnectionTimeoutSecond>10</ConnectionTimeoutSecond>
  <Cycle>1</Cycle>
  <Access>accessPosVel</Access>
  <RequestedAxisCount>1</RequestedAxisCount>
  <RequestedIoCount>1</RequestedIoCount>
  <Axes>
    <AxisData Index=""0"" Name=""Drive A"" VendorId=""1"" ProductCode=""2"" SlaveId=""0"">
      <InitialControlMode>modeDirectPos</InitialControlMode>
      <Unit><Numerator>10000</Numerator><Denominator>2</Denominator><Invert>true</Invert></Unit>
      <HomeSwitch><BitOffset>4</BitOffset><Enabled>true</Enabled><Module Index=""0"" ModuleType=""IO"" /></HomeSwitch>
      <MotionProfile><Acceleration>500</Acceleration><ProfileType>profileDelayInSecond</ProfileType></MotionProfile>
    </AxisData>
  </Axes>
  <GalvoDor>
    <IoModuleData Index=""0"" Name=""IO 8DI"" SlaveId=""1"">
      <InputVariables><InputOutputVarData><Name>DI 1</Name><Type>Boolean</Type><Offset>0</Offset></InputOutputVarData></InputVariables>
      <InputLength>1</InputLength>
      <OutputLength>0</OutputLength>
    </IoModuleData>
  </GalvoDor>
  <CamTables>
    <CamTableData><Name>Cam 3</Name><Index>3</Index><Periodic>true</Periodic><InterpolationType>camPoly5</InterpolationType></CamTableData>
  </CamTables>
</SubsystemData>");
            if (camFileIndex != null)
            {
                Directory.CreateDirectory(Path.Combine(_dir, "CamTables"));
                // The index goes inside brackets in the file name, for example
                // KS_CamPositions_[3].dat.
                using (var w = new BinaryWriter(File.Create(Path.Combine(_dir, "CamTables", $"KS_CamPositions_[{camFileIndex}].dat"))))
                {
                    // The file holds the count as an Int32, then the two X doubles, then the two Y
                    // doubles: 4 + 4×8 = 36 bytes.
                    w.Write(2);
                    w.Write(0.0); w.Write(90.0);
                    w.Write(1.5); w.Write(-2.5);
                }
            }
            return path;
        }

        [Fact]
        public void Load_ReadsProjectAndCamPositions()
        {
            // 4.5.5.5326 has major version 4, the same as the ToolVersion the file carries.
            var data = SubsystemDataLoader.Load(WriteProject("4.5.5.5326"));

            Assert.Equal(KsAccessMode.accessPosVel, data.Access);
            Assert.Equal(10, data.ConnectionTimeoutSecond);
            var axis = Assert.Single(data.Axes);
            Assert.Equal("Drive A", axis.Name);
            Assert.Equal(McControlMode.modeDirectPos, axis.InitialControlMode);
            Assert.Equal(10000, axis.Unit.Numerator);
            Assert.True(axis.Unit.Invert);
            Assert.Equal(ModuleType.IO, axis.HomeSwitch.Module.ModuleType);
            Assert.Equal(McProfileType.profileDelayInSecond, axis.MotionProfile.ProfileType);
            var io = Assert.Single(data.GalvoDor);
            Assert.Equal(1, io.SlaveId);
            // InputLength is compared with an unsigned literal.
            Assert.Equal(1u, io.InputLength);
            Assert.Equal("DI 1", Assert.Single(io.InputVariables).Name);
            var cam = Assert.Single(data.CamTables);
            Assert.Equal(McCamInterpolationType.camPoly5, cam.InterpolationType);
            // X values come from the first block of doubles and Y values from the second, as
            // written above.
            Assert.Equal(new[] { 0.0, 90.0 }, cam.XValues);
            Assert.Equal(new[] { 1.5, -2.5 }, cam.YValues);
        }

        [Fact]
        public void Load_RefusesOtherMajorVersion()
        {
            // A major version of 3 is refused as errFileVersionNotSupported.
            var e = Assert.Throws<KsException>(() => SubsystemDataLoader.Load(WriteProject("3.8.2.5114")));
            Assert.Equal(KsError.errFileVersionNotSupported, e.Error);
        }

        [Fact]
        public void Load_FileBefore41_GetsDefaultConnectionTimeout()
        {
            Assert.Equal(SubsystemDataLoader.DEFAULT_CONNECTION_TIMEOUT_VALUE, SubsystemDataLoader.Load(WriteProject("4.0.1.0")).ConnectionTimeoutSecond);
        }

        [Fact]
        public void Load_WithoutCamTablesFolder_LeavesPositionsUnset()
        {
            // With no cam folder, the cam table is still loaded but its XValues stay null.
            Assert.Null(Assert.Single(SubsystemDataLoader.Load(WriteProject("4.5.5.5326", null)).CamTables).XValues);
        }

        [Theory]
        [InlineData(null, 3)]          // no Version element
        [InlineData("4.5.5.5326", 7)]  // a cam file whose index names no cam table
        public void Load_MalformedProject_IsIncorrectFormat(string version, int camFileIndex)
        {
            // Both a missing Version element and a cam file whose index matches no table (7
            // against table 3) are expected to give errIncorrectFormat.
            var e = Assert.Throws<KsException>(() => SubsystemDataLoader.Load(WriteProject(version, camFileIndex)));
            Assert.Equal(KsError.errIncorrectFormat, e.Error);
        }
    }
}
