using System.IO;
using GDBDEVLib;
using KsLanguage;
using KsTuning.RennoTo;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;
using RennoLix.Tests;
using Xunit;

namespace KsTuning.Tests
{
    /// <summary>
    /// The LogicLab plug-in as LogicLab drives RennoToMainExtension: Init hands it LogicLab's automation object,
    /// OnLoadNode reads the project (its cam files, from the target when the project lacks them, and its ST scripts),
    /// CustomBuild's save phase arranges the I/O modules' data blocks and writes the cam files, OnConnected reads the
    /// target's licences through LogicLab's device link and PreDownloadHandler checks the project against them before
    /// anything is sent. RennoToMainExtension does not load under Mono (its static constructor starts the WPF
    /// application, and a refused download shows a KMessageBox), so the test takes its steps, in its order, on the
    /// objects it resolves from RennoToLocator and Locator. Under Mono the modules hold no axis or I/O module (their view
    /// models declare WPF types), and OnLoadNode's ResetProjectData and CustomBuild's Modbus sync need the Modbus
    /// dialogue services, which refuse the missing message box service: those steps are followed through the code.
    /// LogicLab's target holds no licence: every register of its device link reads 0.
    /// </summary>
    [Collection("machine")]
    public class PluginTests
    {
        private readonly Machine _machine;
        private readonly RecordingLicenseErrorDialogue _dialogue = new RecordingLicenseErrorDialogue();

        public PluginTests(Machine machine)
        {
            _machine = machine;
            Program.Register(true, ioc => ioc.Register<ILicenseErrorDialogueService>(() => _dialogue));
        }

        [Fact]
        public void AProjectWithHotConnectIsSavedAndItsDownloadRefusedWithoutTheLicence()
        {
            var device = Directory.CreateDirectory(_machine.PathOf("plugin/device")).FullName;
            var logicLab = new global::LogicLab.Automation(_machine.PathOf("plugin/machine.ppjs"), device);
            var camFiles = RennoToLocator.CamTableDataSerializer;

            // Init
            var alFramework = RennoToLocator.AlFramework;
            alFramework.Initialize(logicLab);
            Directory.CreateDirectory(camFiles.GetCamFilesFolder());
            // OnLoadNode
            IDeviceLink link = null;
            RennoToLocator.CamTableDataTransfer.UploadCamTableFilesIfNeeded(ref link);
            RennoToLocator.StProcessor.ReadStScripts();
            // The connection settings page: hot connect on.
            var config = Locator.SubsystemConfig;
            config.HotConnect.SetConfigAndInput(true);
            // CustomBuild, the save phase
            RennoToLocator.ApplicationDatablockArranger.ArrangeApplicationDatablockForIoDevices();
            camFiles.DeleteCamTableBinFiles();
            camFiles.SaveCamTableBinFiles();
            camFiles.SaveCamFileList();
            // OnConnected
            RuntimeInfo.UpdateRuntimeInfo(ref link, alFramework);
            LicenseChecker.CheckLicenses(config, Locator.Modules, Locator.CamObjectRepository, RuntimeInfo.LicenseStore, Locator.LicenseErrorDialogueService,
                LAN.BELOW_LICENSES_REQURIED_ON_TARGET, false, 0);
            // PreDownloadHandler
            bool proceed = LicenseChecker.CheckLicenses(config, Locator.Modules, Locator.CamObjectRepository, RuntimeInfo.LicenseStore,
                Locator.LicenseErrorDialogueService, LAN.BELOW_LICENSES_REQURIED_ON_TARGET, false, 0);

            Assert.True(File.Exists(Path.Combine(camFiles.GetCamFilesFolder(), AppConstants.CAMTABLE_POSITION_FILE_LIST_FILE)));
            Assert.False(proceed);
            Assert.Equal(new[] { LAN.HOT_CONNECT_LICENSE, LAN.HOT_CONNECT_LICENSE }, _dialogue.Missing);
        }
    }
}
