/*
 * Tests the runtime settings against the registry and folders that the shared Machine fixture
 * prepares. The startup switches are checked through the HKLM Run key and the KingStar key. A
 * real-time NIC is handed to instance 0 and taken back, the redundant NIC role follows the
 * licence, and OPC UA users written through the view model are checked by logging in to a running
 * server. Helpers read values straight from the registry, so each assertion sees what the code
 * under test wrote, not the view models' own state.
 */
using System.Collections.Generic;
using Microsoft.Win32;
using Opc.Ua;
using Opc.Ua.Client;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.RTX64.Config;
using RennoLix.Tests;
using Xunit;

namespace RennoLix.KINGSTAR.RuntimeSettings.Tests
{
    /// <summary>
    /// Joining MachineCollection makes Machine's constructor run once before these tests. It points
    /// MONO_REGISTRY_PATH at a temporary folder and creates the Configuration, Run and TCPIP00 keys
    /// this class reads. xUnit runs tests of one collection one after another, so they never race
    /// on that registry.
    /// </summary>
    [Collection("machine")]
    public class RuntimeSettingsTests
    {
        /// <summary>
        /// The same PnP device ID both creates the real-time interface and goes on the Nic, so the
        /// conversion code can pair the two.
        /// </summary>
        private const string I210 = @"PCI\VEN_8086&DEV_1533&SUBSYS_00008086&REV_03\4&2F1F5E7D&0&00E0";

        [Fact]
        public void StartupVM_writes_and_removes_the_run_key_entries()
        {
            // No save call follows the setters, so each setter must write to the registry on its
            // own.
            var startup = new StartupVM();

            startup.ControlPanelAutoStart = true;
            startup.PlcAutoStart = true;
            startup.OpcUaAutoStartWithPlc = true;

            using (var run = Registry.LocalMachine.OpenSubKey(RegistryHelper.RUN_REG_KEY))
            {
                // The control panel entry is the bare path, while the PLC entry is the KINGSTAR
                // executable followed by " start-plcprocess".
                Assert.Equal(KsRuntimeConstants.CONTROL_PANEL_PATH, run.GetValue("KINGSTAR_ControlPanel"));
                Assert.Equal(KsRuntimeConstants.KINGSTAR_PATH + " start-plcprocess", run.GetValue("KINGSTAR_PlcRuntime"));
            }
            // This switch is not a Run entry but a value name directly under
            // SOFTWARE\RennoLix\KingStar.
            Assert.Contains("OpcUaAutoStartWithPlc", KingstarValueNames());
            Assert.True(startup.ControlPanelAutoStart && startup.PlcAutoStart && startup.OpcUaAutoStartWithPlc);

            startup.ControlPanelAutoStart = false;
            startup.PlcAutoStart = false;
            startup.OpcUaAutoStartWithPlc = false;

            using (var run = Registry.LocalMachine.OpenSubKey(RegistryHelper.RUN_REG_KEY))
            {
                // Turning a switch off removes the value, since GetValue gives null only for a
                // missing value.
                Assert.Null(run.GetValue("KINGSTAR_ControlPanel"));
                Assert.Null(run.GetValue("KINGSTAR_PlcRuntime"));
            }
            Assert.DoesNotContain("OpcUaAutoStartWithPlc", KingstarValueNames());
        }

        [Fact]
        public void A_nic_of_the_real_time_set_is_given_to_an_instance_and_taken_back()
        {
            // Instance 0's CoreAffinity of 3 is what shows up as both ideal processors at 109 and
            // 110.
            using (var runtime = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\RennoLix\KingStar\Runtime0"))
                runtime.SetValue("CoreAffinity", 3);
            var network = new Network();
            var configurator = new RtxConfigurator(new Subsystem(), new ServerConsole(), network);
            // Registers the interface under the name "RtNalIgb", which the Nic's RtxFriendlyName
            // and the later lookups use.
            configurator.CreateNetworkInterface("RtNalIgb", "RtNalIgb.rtdll", I210, "3;0;0");
            var nic = new Nic(new LicenseStatus()) { PNPDeviceID = I210, DriverType = NicDriverType.Rtx64, RtxFriendlyName = "RtNalIgb" };

            // Targets instance 0 in the Primary role, with I210Supported as the only list of
            // supported adapters.
            var error = new NicToKs(configurator, network, new I210Supported()).ConvertToKingstar(nic, 0, NicRole.Primary);

            Assert.Equal(NicConversionError.None, error);
            Assert.Equal("RtNalIgb", Runtime0Value("PrimaryNIC"));
            Assert.Equal(3u, network.GetNetworkInterfaceByName("RtNalIgb").ReceiveIdealProcessor);
            Assert.Equal(3u, network.GetNetworkInterfaceByName("RtNalIgb").InterruptIdealProcessor);

            // Records instance 0 and the Primary role on the nic, so ConvertToWindows knows which
            // Runtime0 entry to clear.
            nic.SetKsNicInfo(0, NicRole.Primary);
            error = new NicToWindows(configurator, new NoSavedWindowsDrivers()).ConvertToWindows(nic);

            // The instance and the real-time set let go of it; no Windows driver was saved for it, so its driver stays.
            Assert.Equal(NicConversionError.DriverUpdateError, error);
            Assert.Null(Runtime0Value("PrimaryNIC"));
            Assert.Null(network.GetNetworkInterfaceByName("RtNalIgb"));
        }

        [Fact]
        public void The_redundant_role_needs_the_licence_the_control_panel_passes()
        {
            // With no licence entries, the dialogue keeps the Primary role even though Secondary
            // is requested.
            var licence = new LicenseStatus { IsCableRedundancyLicensed = LicenseStatus.IsCableRedundancyLicensedIn(new string[0]) };
            // SelectedRole is checked again after each licence change without touching
            // IsSecondary, so the view model reads the licence object it was given each time.
            var selection = new NicPropertiesSelectionDialogueVM(new[] { 0 }, licence) { IsSecondary = true };

            Assert.Equal(NicRole.Primary, selection.SelectedRole);

            licence.IsCableRedundancyLicensed = LicenseStatus.IsCableRedundancyLicensedIn(new[] { "False" });
            Assert.Equal(NicRole.Primary, selection.SelectedRole);

            licence.IsCableRedundancyLicensed = LicenseStatus.IsCableRedundancyLicensedIn(new[] { "True" });
            Assert.Equal(NicRole.Secondary, selection.SelectedRole);
        }

        [Fact]
        public void The_opc_ua_users_written_here_are_the_ones_the_server_lets_in()
        {
            var users = new OpcUaVM { IsAnonymousEnabled = false, IsApiEnabled = true };
            // Only the API role is enabled and anonymous access is off, so logins must carry this
            // user and password.
            users.SetPassword(OpcUaVM.ROLE_API, "apipw");

            using (var server = new OpcUaServer())
            {
                using (Session session = Login(server, "api", "apipw"))
                    Assert.True(session.Connected);
                // Session.Create reports the refused identity as a ServiceResultException carrying
                // the server's status code.
                Assert.Equal(StatusCodes.BadIdentityTokenRejected, Assert.Throws<ServiceResultException>(() => Login(server, "api", "wrong")).StatusCode);

                // The server is already running here, so the next refusal shows it checks the
                // current settings at each login.
                users.IsApiEnabled = false;

                Assert.Equal(StatusCodes.BadIdentityTokenRejected, Assert.Throws<ServiceResultException>(() => Login(server, "api", "apipw")).StatusCode);
            }
        }

        /// <summary>A session with 017 as the user; a refused login throws the server's status.</summary>
        private static Session Login(OpcUaServer server, string user, string password)
        {
            var endpoint = new ConfiguredEndpoint(null, new EndpointDescription { EndpointUrl = "opc.tcp://localhost:" + server.Port + "/RennoLix/KINGSTAR/OpcUa/Server" }, null);
            // GetAwaiter().GetResult() blocks and rethrows the task's own exception instead of an
            // AggregateException, which is what lets Assert.Throws<ServiceResultException> match.
            // The call passes the session name "test" and a 60000 ms timeout.
            return Session.Create(new ApplicationConfiguration(), endpoint, false, false, "test", 60000, new UserIdentity(user, password), null).GetAwaiter().GetResult();
        }

        private static string[] KingstarValueNames()
        {
            using (var kingstar = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\RennoLix\KingStar"))
                return kingstar.GetValueNames();
        }

        private static object Runtime0Value(string name)
        {
            // Runtime0 exists only after the NIC test creates it; GetValue returns null for a
            // value that is not there.
            using (var runtime = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\RennoLix\KingStar\Runtime0"))
                return runtime.GetValue(name);
        }

        /// <summary>The adapter models the real-time drivers support, as the .inf files of %RTX64Dir%\inf list them.</summary>
        private class I210Supported : IRtxSupportedNicsCache
        {
            /// <summary>
            /// The one supported entry names the same rtdll that is passed to
            /// CreateNetworkInterface.
            /// </summary>
            public Dictionary<string, RtxSupportedNicInfo> SupportedNics { get; } = new Dictionary<string, RtxSupportedNicInfo>
            {
                ["80861533"] = new RtxSupportedNicInfo("Intel(R) I210 Gigabit Network Connection", "8086", "1533", "RTX64PnpNetIgb.inf") { DriverRtdllName = "RtNalIgb.rtdll" },
            };
        }

        /// <summary>
        /// Every lookup returns null and saving does nothing, so ConvertToWindows finds no Windows
        /// driver and reports DriverUpdateError.
        /// </summary>
        private class NoSavedWindowsDrivers : IWinNicDriverDataManager
        {
            public NicDriverDataContainer WindowsDriverDataCache { get; } = new NicDriverDataContainer();
            public void SaveWindowsDriverData(IEnumerable<Nic> nics) { }
            public NicDriverData GetWindowsDriverData(string vendorID, string deviceID) => null;
            public NicDriverData GetWindowsDriverData(string pnpDeviceID) => null;
        }
    }
}
