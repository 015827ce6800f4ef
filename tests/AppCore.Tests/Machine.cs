using System;
using System.IO;
using Xunit;

namespace AppCore.Tests
{
    /// <summary>
    /// The test run's own machine state: Mono's HKLM (MONO_REGISTRY_PATH, read once a process) and the
    /// real-time subsystem stand-in's folder (RTX64_STANDIN_DIR), both in one temp folder that the run deletes.
    /// Tests that use them share this collection, so they do not run side by side.
    /// </summary>
    public class Machine : IDisposable
    {
        public static readonly string Dir = Path.Combine(Path.GetTempPath(), "appcore-tests-" + Guid.NewGuid().ToString("N"));

        public Machine()
        {
            Directory.CreateDirectory(Path.Combine(Dir, "rtx64"));
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Dir, "registry"));
            Environment.SetEnvironmentVariable("RTX64_STANDIN_DIR", Path.Combine(Dir, "rtx64"));
            foreach (var name in new[] { "RTX64Dir", "KINGSTARDir", "RTX64Common" })
                Environment.SetEnvironmentVariable(name, Dir);
            KsLanguage.LanManager.Initialize(KsLanguage.LanManager.SupportedLanguages.en_us);
        }

        /// <summary>Writes the stand-in's subsystem state.</summary>
        public void Subsystem(params string[] lines) => RennoLix.Tests.RuntimeMachine.Write(Path.Combine(Dir, "rtx64", "subsystem.txt"), lines);

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("RTX64_STANDIN_DIR", null);
            Directory.Delete(Dir, true);
        }
    }

    [CollectionDefinition("machine")]
    public class MachineCollection : ICollectionFixture<Machine>
    {
    }
}
