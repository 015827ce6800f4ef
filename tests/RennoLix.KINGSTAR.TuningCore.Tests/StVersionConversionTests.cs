using Xunit;

namespace RennoLix.KINGSTAR.TuningCore.Tests
{
    /// <summary>
    /// Opening a version 3 project: MainScript.ReadKsMain and AxisScript read KsMain and KsAxes only after
    /// StVersionConversion has brought them to version 4.
    /// </summary>
    public class StVersionConversionTests
    {
        [Fact]
        public void AVersion3KsMainWithTorqueControlGetsTheVersion4AccessModeAndDistributedClocks()
        {
            var ksMain = StVersionConversion.KsMainFromV3toV4("ksTorqueControl:=True;\nksAccessMode:=0;\nksDcMasterShift:=False;\n");

            Assert.Contains("\nksAccessMode:=5;\n", ksMain);
            Assert.Contains("\nksDc:=True;\n", ksMain);
            Assert.Contains("\nksDcMasterShift:=False;\n", ksMain);
        }

        [Fact]
        public void EachVersion3ControlModeOfKsAxesIsMappedOnce()
        {
            var ksAxes = StVersionConversion.KsAxesFromV3toV4("AxisConfig0.ControlMode:=0;\nAxisConfig1.ControlMode:=1;\n");

            Assert.Equal("AxisConfig0.ControlMode:=2;\nAxisConfig1.ControlMode:=7;\n", ksAxes);
        }
    }
}
