using System;
using System.IO;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Local.Api;
using Xunit;

namespace RennoLix.KINGSTAR.Local.Tests
{
    /// <summary>
    /// The local API on a machine where the real-time subsystem's stand-in, in a state folder of its own,
    /// has not been started: no runtime can run there.
    /// </summary>
    [Collection("RTX64 stand-in")]
    public class CreateTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ks-local-" + Guid.NewGuid().ToString("N"));
        private readonly string _previous = Environment.GetEnvironmentVariable("RTX64_STANDIN_DIR");

        public CreateTests()
        {
            Environment.SetEnvironmentVariable("RTX64_STANDIN_DIR", _folder);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("RTX64_STANDIN_DIR", _previous);
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        [Fact]
        public void CreateFailsAndCommandsAreRefusedWhileTheSubsystemIsStopped()
        {
            Api.Api api = new Api.Api();

            Assert.Equal(KsError.errSubsystemNotRunning, api.Create(0, 0));
            Assert.False(api.SubsystemIsRunning().Value);
            Assert.Equal(KsError.errSubsystemNotRunning, api.SetCycleTime(0.001));
            Assert.True(api.Start().Error);
        }
    }
}
