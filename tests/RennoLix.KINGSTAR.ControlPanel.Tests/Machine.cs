using System;
using System.IO;
using System.Linq;
using System.Threading;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.RTX64.RTAPI.Diagnostics;
using RTX64MessageBusManaged;
using Xunit;

namespace RennoLix.KINGSTAR.ControlPanel.Tests
{
    /// <summary>
    /// The machine the panel runs on: the installation's folders (KINGSTARDir, RTX64Dir, RTX64Common), Mono's HKLM
    /// (MONO_REGISTRY_PATH) with instance 0 on processor 1, the machine's licence folder, and the real-time
    /// subsystem stand-in's state (RTX64_STANDIN_DIR), whose launch.txt runs the EtherCAT runtime's stand-in for
    /// KSruntime.rtss. The panel's objects are joined by its Locator once for the run, as one running panel, with
    /// its window hidden; no message box is shown here, and a job that would show one fails the test.
    /// </summary>
    public class Machine : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "controlpanel-tests-" + Guid.NewGuid().ToString("N"));
        private readonly string _licenceFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "RennoLix");
        private readonly bool _createdLicenceFolder;

        public Machine()
        {
            Directory.CreateDirectory(Path.Combine(Dir, "bin"));
            File.WriteAllText(Path.Combine(Dir, "bin", "KSruntime.rtss"), "");
            File.WriteAllLines(Path.Combine(Dir, "subsystem.txt"), new[] { "State=STOPPED" });
            File.WriteAllText(Path.Combine(Dir, "launch.txt"), "KSruntime.rtss=" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "KSruntime.exe"));
            File.WriteAllText(Path.Combine(Dir, "ksbus.txt"), "axis Drive1 vendor=0x539");
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Dir, "registry"));
            foreach (var name in new[] { "RTX64_STANDIN_DIR", "KINGSTARDir", "RTX64Dir", "RTX64Common" })
                Environment.SetEnvironmentVariable(name, Dir);
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\RennoLix\KingStar\Runtime0"))
                key.SetValue("CoreAffinity", 1);
            if (!Directory.Exists(_licenceFolder))
            {
                Directory.CreateDirectory(_licenceFolder);
                _createdLicenceFolder = true;
            }

            Locator.Register();
            SimpleIoc.Default.Unregister<IMainWindowVisibility>();
            SimpleIoc.Default.Register<IMainWindowVisibility>(() => new HiddenWindow());
            SimpleIoc.Default.Unregister<IKMessageBoxService>();
            SimpleIoc.Default.Register<IKMessageBoxService>(() => null);
        }

        public T Get<T>() => SimpleIoc.Default.GetInstance<T>();

        public static void WaitUntil(Func<bool> condition)
        {
            for (var i = 0; i < 200 && !condition(); i++)
                Thread.Sleep(50);
            Assert.True(condition());
        }

        public void Dispose()
        {
            Messenger.Default.Send(new OnAppClosingMessage());
            MessageBusAPIs.RtmbClose();
            foreach (RTProcess process in RTProcess.EnumerateProcesses().Where(p => p != null))
                process.Kill();
            Environment.SetEnvironmentVariable("RTX64_STANDIN_DIR", null);
            if (_createdLicenceFolder)
                Directory.Delete(_licenceFolder);
            Directory.Delete(Dir, true);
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
