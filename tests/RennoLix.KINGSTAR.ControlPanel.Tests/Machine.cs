using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using KsLanguage;
using Microsoft.Win32;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.Tests;
using RTX64MessageBusManaged;
using Xunit;

namespace RennoLix.KINGSTAR.ControlPanel.Tests
{
    /// <summary>
    /// The machine the panel runs on: the installation's folders (KINGSTARDir, RTX64Dir, RTX64Common), Mono's HKLM
    /// (MONO_REGISTRY_PATH) with instance 0 on processor 1 and the management service on a free port, the machine's
    /// licence folder, and the real-time subsystem stand-in's state (RTX64_STANDIN_DIR), whose launch.txt runs the
    /// EtherCAT runtime's stand-in for KSruntime.rtss. The panel's objects are joined by its Locator once for the
    /// run, as one running panel, in the language the registry names, with its window hidden. No message box is shown here: the starters and stoppers,
    /// and RealTimeSystem.Stop, answer through IKMessageBoxService, whose methods return WPF's MessageBoxResult, so
    /// they do not load under Mono; the tests drive the systems those call.
    /// </summary>
    public class Machine : IDisposable
    {
        private readonly RuntimeMachine _machine = new RuntimeMachine("controlpanel-tests", "axis Drive1 vendor=0x539");
        private readonly string _licenceFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "RennoLix");
        private readonly bool _createdLicenceFolder;

        public Machine()
        {
            File.WriteAllLines(_machine.PathOf("subsystem.txt"), new[] { "State=STOPPED" });
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", _machine.PathOf("registry"));
            foreach (var name in new[] { "RTX64Dir", "RTX64Common" })
                Environment.SetEnvironmentVariable(name, _machine.Dir);
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\RennoLix\KingStar\Runtime0"))
                key.SetValue("CoreAffinity", 1);
            // The local API registers with the OPC UA server's management service: here none listens, on a free port.
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\RennoLix\KINGSTAR\Configuration"))
                key.SetValue("ManagementServicePort", FreePort());
            if (!Directory.Exists(_licenceFolder))
            {
                Directory.CreateDirectory(_licenceFolder);
                _createdLicenceFolder = true;
            }

            Locator.Register();
            LanManager.Initialize(RegistryHelper.GetLanguageOrDefault());
            SimpleIoc.Default.Unregister<IMainWindowVisibility>();
            SimpleIoc.Default.Register<IMainWindowVisibility>(() => new HiddenWindow());
            SimpleIoc.Default.Unregister<IKMessageBoxService>();
            SimpleIoc.Default.Register<IKMessageBoxService>(() => null);
        }

        public T Get<T>() => SimpleIoc.Default.GetInstance<T>();

        public string PathOf(string file) => _machine.PathOf(file);

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            Messenger.Default.Send(new OnAppClosingMessage());
            MessageBusAPIs.RtmbClose();
            if (_createdLicenceFolder)
                Directory.Delete(_licenceFolder);
            _machine.Dispose();
        }

        private class HiddenWindow : IMainWindowVisibility
        {
            public bool GetIsVisible() => false;
        }
    }

    [CollectionDefinition("machine")]
    public class MachineCollection : ICollectionFixture<Machine>
    {
    }
}
