using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
    /// objects it resolves from RennoToLocator and Locator. Under Mono the program's camp factories do not load (an axis's
    /// or I/O module's view model declares WPF types): the modules hold no axis, and an I/O module is made as the
    /// program's IoCampFactory makes it, without its view model. OnLoadNode's ResetProjectData and CustomBuild's Modbus
    /// sync need the Modbus dialogue services, which refuse the missing message box service: those steps are followed
    /// through the code. The I/O variables' factory refuses it too, so the wizard's creation of an I/O module's
    /// variables is taken with one that makes the program's IoVar as it does.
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
            Program.Register(true, ioc =>
            {
                ioc.Register<ILicenseErrorDialogueService>(() => _dialogue);
                ioc.Register<IIoCampFactory>(() => new OfflineIoCampFactory(RennoToLocator.AlFramework, Locator.Modules, Program.Get<IConfigToolSettings>()),
                    SimpleInjector.Lifestyle.Singleton);
            });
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

        /// <summary>
        /// The add-slave wizard in its add-all mode, as the scan-bus page's "add all" opens it (AddSlaveWizard, then its
        /// ConfigSlave step) once a scan has found two I/O modules, at indices 0 and 1, on a project that holds one I/O
        /// module at index 0. The found module at 0 updates the project's module, which keeps its name; the one at 1
        /// becomes a new module, and only its name is offered for editing. Finish saves both.
        /// </summary>
        [Fact]
        public void TheAddSlaveWizardNamesOnlyTheModulesItCreates()
        {
            var device = Directory.CreateDirectory(_machine.PathOf("plugin/device")).FullName;
            var logicLab = new global::LogicLab.Automation(_machine.PathOf("plugin/wizard.ppjs"), device);
            RennoToLocator.AlFramework.Initialize(logicLab);
            var modules = Locator.Modules;
            var existing = Locator.SlavesAdder.AddOfflineIO(0x2, 0x3ec3052, 0x110000, 21, "EL1008", false, "Inputs");
            existing.IoConfig.InputLength.SetConfigAndInput(8);

            // The scan (ScanBusVM.Scan, with ScanBus.exe's result).
            var scanBus = RennoToLocator.ScanBusVM;
            var nameValidator = Program.Get<IVariableNameValidator>();
            scanBus.ConnectedAxes = new List<BusSlave>();
            scanBus.FoundIoModules = new[]
            {
                new ConnectedIO { Index = 0, Name = "EL1008", VendorId = 0x2, ProductCode = 0x3ec3052, RevisionNumber = 0x110000, SerialNumber = 31, InputLength = 8 },
                new ConnectedIO { Index = 1, Name = "EL2008", VendorId = 0x2, ProductCode = 0x7d83052, RevisionNumber = 0x110000, SerialNumber = 32, OutputLength = 8 },
            }.Select(io => new BusSlave(io, nameValidator, scanBus)).ToList();
            // The scan-bus page's "add all", then the wizard's window and its ConfigSlave step.
            var wizard = RennoToLocator.AddSlaveWizardVM;
            var configSlave = RennoToLocator.ConfigSlaveVM;
            wizard.AddAllDevicesMode = true;
            configSlave.PrepareAddAllDevices();
            wizard.Start();
            Assert.True(wizard.IsConfigSlaveVisible);
            configSlave.OnEntering();

            var pairs = configSlave.IoPairs;
            Assert.Equal(new[] { "Inputs", "EL2008" }, pairs.Select(p => p.Saved.CustomName));
            Assert.Equal(new[] { false, true }, pairs.Select(p => p.Saved.IsNewlyCreated));
            Assert.Equal(new[] { false, true }, pairs.Select(p => p.Saved.IsCustomNameEditable));

            pairs[1].Saved.CustomNameInput = "Valves";
            configSlave.FinishCommand.Execute(null);

            Assert.Equal(new[] { "Inputs", "Valves" }, modules.IoModules.Select(m => m.ModuleConfig.CustomNameConfigVal));
            Assert.Equal(new[] { 0, 1 }, modules.IoModules.Select(m => m.Index));
            Assert.Equal(31u, existing.IoConfig.SerialNumber.ConfigValue);
        }

        /// <summary>
        /// An I/O module's variables as the add-slave wizard and the add-I/O dialogue create them (IoVariableCreator), on
        /// a project that already holds a global named as the module's second output: the first try fails there, and the
        /// creator starts again with a postfix, so the module lists only the variables of the second try.
        /// </summary>
        [Fact]
        public void AModulesVariablesOfAFailedTryLeaveItsList()
        {
            var device = Directory.CreateDirectory(_machine.PathOf("plugin/device")).FullName;
            var alFramework = RennoToLocator.AlFramework;
            alFramework.Initialize(new global::LogicLab.Automation(_machine.PathOf("plugin/variables.ppjs"), device));
            alFramework.AddGlobalVariable("Valves_output_1", IEC_Type.BOOL, "", "", new PlcArrayInfo(), "", PlcVarAttribute.None, "");
            var manager = Locator.SlavesAdder.AddOfflineIO(0x2, 0x7d83052, 0x110000, 32, "EL2008", false, "Valves").IoVarManager;

            // Under the unit-test switch AlFramework finds no global variable, and the module's list takes each one by it.
            KDebugger.IsUnitTesting = false;
            try
            {
                IoVariableCreator.CreateIoVariables(alFramework, null, IEC_Type.BOOL, 0, 8, "Valves", 0, manager, IoType.Output,
                    new IoVars());
            }
            finally
            {
                KDebugger.IsUnitTesting = true;
            }

            Assert.Equal(Enumerable.Range(0, 8).Select(i => "Valves_output_0_" + i), manager.DoVariables.Select(v => v.VarName));
        }

        /// <summary>
        /// The program's IoVarFactory, but for the message box service it resolves, which Mono cannot answer.
        /// </summary>
        private sealed class IoVars : IIoVarFactory
        {
            public IoVar CreateIoVar(IPlcVar plcVar, string bitRange) =>
                new IoVar(plcVar, bitRange, Program.Get<IVariableNameValidator>(), null, null, RennoToLocator.AlFramework);

            public IoVar CreateIoVar(IPlcVar plcVar, uint ioLength) => throw new NotSupportedException();

            public IoVar CreateIoVar(string name, string type, int? arrayLenght, string bitRange, string desc, string address, string group) =>
                throw new NotSupportedException();
        }

        /// <summary>
        /// The scan-bus page before any scan has completed: showing its vendor/product column sets the flag on every list
        /// the page holds, the found axes and modules among them, which are still empty.
        /// </summary>
        [Fact]
        public void TheScanBusPageShowsAColumnBeforeAnyScan()
        {
            var scanBus = RennoToLocator.ScanBusVM;

            scanBus.IsVendorProductVisible = true;

            Assert.True(scanBus.IsVendorProductVisible);
            Assert.Empty(scanBus.ConnectedAxes);
            Assert.Empty(scanBus.FoundIoModules);
        }
    }
}
