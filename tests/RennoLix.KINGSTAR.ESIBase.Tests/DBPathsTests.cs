/*
 * Checks where the ESI databases folder is found when KINGSTARDir points to a temporary install.
 * The saved variable is put back in Dispose.
 */
using System;
using System.IO;
using ESIBase;
using Xunit;

namespace RennoLix.KINGSTAR.ESIBase.Tests
{
    public class DBPathsTests : IDisposable
    {
        private readonly string _kingstarDir = Path.Combine(Path.GetTempPath(), "kingstar-" + Guid.NewGuid().ToString("N"));
        private readonly string _saved = Environment.GetEnvironmentVariable("KINGSTARDir");

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("KINGSTARDir", _saved);
            if (Directory.Exists(_kingstarDir))
                Directory.Delete(_kingstarDir, true);
        }

        [Fact]
        public void DatabasesLieUnderTheInstallBinFolderElseOnTheDesktop()
        {
            Environment.SetEnvironmentVariable("KINGSTARDir", _kingstarDir);
            // The bin\ESI Database folder does not exist yet, so the desktop is used.
            Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), DBPaths.DEFAULT_ESI_DATABASES_DIR);

            var databases = Path.Combine(_kingstarDir, "bin", "ESI Database");
            Directory.CreateDirectory(databases);
            // The same member returns a different value once the folder exists, so it is worked
            // out on every read.
            Assert.Equal(databases, DBPaths.DEFAULT_ESI_DATABASES_DIR);
            // GetDBDir adds the device subfolder and a trailing backslash to the folder it is
            // given.
            Assert.Equal(databases + @"\RennoLixDevices\", DBPaths.GetDBDir(DBType.IZDevices, databases));
            Assert.Equal(databases + @"\UserDevices\", DBPaths.GetDBDir(DBType.UserDevices, databases));
        }
    }
}
