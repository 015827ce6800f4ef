/*
 * Checks that LicenseChecker.CheckLicenses refuses a project whose motion axes exceed the axis
 * package, and an instance other than 0 when multi-master is not licensed. Each refusal is checked
 * through the message it passes to the recording dialogue.
 */
using System.Collections.Generic;
using System.Linq;
using KsLanguage;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.Tests;
using Xunit;

namespace RennoLix.KINGSTAR.TuningCore.Tests
{
    /// <summary>
    /// LicenseChecker, which PreConnectProcessor runs on the project before connecting.
    /// </summary>
    public class LicenseCheckerTests
    {
        static LicenseCheckerTests()
        {
            // The expected messages are LAN strings, which need a language loaded.
            LanManager.Initialize(LanManager.SupportedLanguages.en_us);
        }

        [Fact]
        public void MoreMotionAxesThanLicensedAskForTheNextAxisTier()
        {
            var licence = LicenseInfo.GetUnlimitedLicense();
            licence.MotionLevel = 2;
            licence.AxisCountInAxisPackage = LicenseInfo.AXIS_PACKAGE_LV1;
            var project = ProjectFileTests.Project(0);
            // Nine axes in direct velocity mode, against a level-1 package.
            project.Axes = Enumerable.Range(0, 9).Select(i => ProjectFileTests.Axis(i, "Drive", 0x539, McControlMode.modeDirectVel)).ToList();
            var dialogue = new RecordingLicenseErrorDialogue();

            Assert.False(LicenseChecker.CheckLicenses(project, new CustomLicenseStore(licence), dialogue, "", 0));
            // The message asks for the 16-axis tier.
            Assert.Equal(new[] { string.Format(LAN.N_AXES_LICENSE, 16) }, dialogue.Missing);

            // With the ninth axis manual, eight motion axes remain and the check passes, so manual
            // axes are not counted.
            project.Axes[8].InitialControlMode = McControlMode.modeManual;
            Assert.True(LicenseChecker.CheckLicenses(project, new CustomLicenseStore(licence), dialogue, "", 0));
        }

        [Fact]
        public void AnotherInstanceThanTheFirstNeedsTheMultiMasterLicence()
        {
            var licence = LicenseInfo.GetUnlimitedLicense();
            licence.IsMultiMasterLicensed = false;
            var dialogue = new RecordingLicenseErrorDialogue();

            Assert.True(LicenseChecker.CheckLicenses(ProjectFileTests.Project(0), new CustomLicenseStore(licence), dialogue, "", 0));
            // The last argument is the instance index: 0 passes without multi-master, 1 does not.
            Assert.False(LicenseChecker.CheckLicenses(ProjectFileTests.Project(0), new CustomLicenseStore(licence), dialogue, "", 1));
            Assert.Equal(new[] { LAN.MULTIPLE_MASTER_LICENSE }, dialogue.Missing);
        }
    }
}
