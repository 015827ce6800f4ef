using System.Collections.Generic;
using System.IO;
using System.Linq;
using GDBDEVLib;
using KsLanguage;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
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
            LanManager.Initialize(LanManager.SupportedLanguages.en_us);
        }

        [Fact]
        public void TheLocalLicencesRefuseAProjectWithMotionAndCams()
        {
            var store = new LocalLicenseStore();
            store.StartLicenseAutoUpdate().Wait();
            var dialogue = new RecordingLicenseErrorDialogue();

            Assert.False(LicenseChecker.CheckLicenses(ProjectFileTests.Project(1), store, dialogue, LAN.BELOW_LICENSES_REQURIED, 0));

            Assert.Contains(LAN.FIELDBUS_LICENSE, dialogue.Missing);
            Assert.Contains(string.Format(LAN.MOTION_LICENSE_LV_N, 2) + " " + LAN.FOR_CAM, dialogue.Missing);
        }

        /// <summary>
        /// The plug-in's licences on the PLC target: read from LogicLab's device link (registers
        /// 1002..1006) into a CustomLicenseStore when the host reports the connection.
        /// </summary>
        [Fact]
        public void TheTargetsLicencesReadThroughLogicLabsDeviceLinkRefuseMotionAndHotConnect()
        {
            var alFramework = new AlFramework();
            alFramework.Initialize(new global::LogicLab.Automation(Path.Combine(Path.GetTempPath(), "machine.ppjs"), Path.GetTempPath()));
            var link = (IDeviceLink)alFramework.GetDeviceLink();
            var store = new CustomLicenseStore(new LicenseInfo
            {
                MotionLevel = link[1003, 0],
                AxisCountInAxisPackage = link[1004, 0],
                IsHighSpeedLicensed = link[1002, 0] == 1,
                IsMultiMasterLicensed = true,
                IsFieldBusLicensed = true,
                IsPLCLicensed = true,
                IsHMILicensed = true,
                IsHotConnectLicensed = link[1005, 0] == 1,
                IsCableRedundancyLicensed = link[1006, 0] == 1
            });
            alFramework.UnlockComm();
            var project = ProjectFileTests.Project(0);
            project.HotConnect = true;
            var dialogue = new RecordingLicenseErrorDialogue();

            Assert.False(LicenseChecker.CheckLicenses(project, store, dialogue, LAN.BELOW_LICENSES_REQURIED_ON_TARGET, 0));
            Assert.Equal(new[] { string.Format(LAN.MOTION_LICENSE_LV_N, 1) + " " + LAN.FOR_MOTION_AXIS, LAN.HOT_CONNECT_LICENSE, string.Format(LAN.N_AXES_LICENSE, 8) }, dialogue.Missing);
        }

        [Fact]
        public void MoreMotionAxesThanLicensedAskForTheNextAxisTier()
        {
            var licence = LicenseInfo.GetUnlimitedLicense();
            licence.MotionLevel = 2;
            licence.AxisCountInAxisPackage = LicenseInfo.AXIS_PACKAGE_LV1;
            var project = ProjectFileTests.Project(0);
            project.Axes = Enumerable.Range(0, 9).Select(i => ProjectFileTests.Axis(i, "Drive", 0x539, McControlMode.modeDirectVel)).ToList();
            var dialogue = new RecordingLicenseErrorDialogue();

            Assert.False(LicenseChecker.CheckLicenses(project, new CustomLicenseStore(licence), dialogue, "", 0));
            Assert.Equal(new[] { string.Format(LAN.N_AXES_LICENSE, 16) }, dialogue.Missing);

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
            Assert.False(LicenseChecker.CheckLicenses(ProjectFileTests.Project(0), new CustomLicenseStore(licence), dialogue, "", 1));
            Assert.Equal(new[] { LAN.MULTIPLE_MASTER_LICENSE }, dialogue.Missing);
        }
    }
}
