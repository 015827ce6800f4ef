/*
 * Checks that DeviceMatcher.CheckIfDevicesMatch accepts a bus whose axes carry the project's
 * comparison info in the same order, and rejects one with a changed alias address or a swapped
 * order. The tooltip that CompareDevice gives for the alias case is checked as well.
 */
using System.Collections.Generic;
using System.Linq;
using KsLanguage;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.ProjectLoader;
using Xunit;

namespace RennoLix.KINGSTAR.TuningCore.Tests
{
    /// <summary>
    /// DeviceMatcher comparing a project's axes with the axes found on the bus.
    /// </summary>
    public class DeviceMatcherTests
    {
        static DeviceMatcherTests()
        {
            // The expected tooltip is a LAN string, which needs a language loaded.
            LanManager.Initialize(LanManager.SupportedLanguages.en_us);
        }

        private static List<IModuleComparisonInfo> Bus(params AxisData[] axes) => axes.Cast<IModuleComparisonInfo>().ToList();

        [Fact]
        public void ABusWithTheProjectsDevicesMatches()
        {
            var project = ProjectFileTests.Project(0).Axes;
            // Fresh AxisData objects get only the comparison info, so the match can rest on
            // nothing else.
            var found = project.Select(a => { var d = new AxisData(); d.CopyModuleComparisonInfo(a); return d; }).ToArray();

            Assert.True(DeviceMatcher.CheckIfDevicesMatch(Bus(project.ToArray()), Bus(found)));
        }

        [Fact]
        public void ABusWithAnotherAliasOrOrderDoesNotMatch()
        {
            var project = ProjectFileTests.Project(0).Axes;
            var realiased = ProjectFileTests.Axis(1, "Drive2", 0x539, McControlMode.modeManual);
            realiased.AliasAddress = 7;

            Assert.False(DeviceMatcher.CheckIfDevicesMatch(Bus(project.ToArray()), Bus(project[0], realiased)));
            Assert.Equal(LAN.ALIAS_OR_EXPLICIT_ID_DIFFERENT, DeviceMatcher.CompareDevice(project[1], realiased).Tooltip);
            // The axes are the same but swapped, which shows that order counts.
            Assert.False(DeviceMatcher.CheckIfDevicesMatch(Bus(project.ToArray()), Bus(project[1], project[0])));
        }
    }
}
