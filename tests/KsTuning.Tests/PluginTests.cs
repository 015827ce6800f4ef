using System.Collections.Generic;
using GDBDEVLib;
using KsLanguage;
using KsTuning.RennoTo;
using RennoLix.KINGSTAR.TuningCore;
using Xunit;

namespace KsTuning.Tests
{
    /// <summary>
    /// The LogicLab plug-in's licence check on the target, as the host drives it: Init hands the plug-in LogicLab's
    /// automation object, OnLoadNode reads the project's ST scripts, OnConnected reads the target's licences through
    /// LogicLab's device link and PreDownloadHandler checks the project against them. RennoToMainExtension does not load
    /// under Mono (its static constructor runs App.AppInit on the WPF application, and PreDownloadHandler's refusal shows
    /// a KMessageBox), so the test takes those steps on the plug-in's objects: AlFramework.Initialize,
    /// StProcessor.ReadStScripts (the rest of OnLoadNode's ResetProjectData needs the Modbus dialogue services, which
    /// refuse a missing message box service), RuntimeInfo.UpdateRuntimeInfo and LicenseChecker.CheckLicenses. LogicLab's
    /// automation stand-in has no licence on its target: every register of its device link reads 0.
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
        public void TheDownloadOfAProjectWithHotConnectIsRefusedWithoutItsLicence()
        {
            var alFramework = Program.Get<AlFramework>();
            alFramework.Initialize(new global::LogicLab.Automation(_machine.PathOf("machine.ppjs"), _machine.PathOf("device")));
            Program.Get<IStProcessor>().ReadStScripts();
            var config = Program.Get<ISubsystemConfig>();
            config.HotConnect.SetConfigAndInput(true);
            IDeviceLink link = null;

            RuntimeInfo.UpdateRuntimeInfo(ref link, alFramework);
            bool proceed = LicenseChecker.CheckLicenses(config, Program.Get<IModules>(), Program.Get<ICamObjectRepository>(), RuntimeInfo.LicenseStore,
                _dialogue, LAN.BELOW_LICENSES_REQURIED_ON_TARGET, false, 0);

            Assert.False(proceed);
            Assert.Equal(new[] { LAN.HOT_CONNECT_LICENSE }, _dialogue.Missing);
            Assert.Equal(LAN.BELOW_LICENSES_REQURIED_ON_TARGET, _dialogue.Message);
        }

        private class RecordingLicenseErrorDialogue : ILicenseErrorDialogueService
        {
            public List<string> Missing { get; } = new List<string>();

            public string Message { get; private set; }

            public void ShowDialogue(IEnumerable<string> licensesMissing, string message)
            {
                Missing.AddRange(licensesMissing);
                Message = message;
            }
        }
    }
}
