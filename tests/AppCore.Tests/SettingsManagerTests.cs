/*
 * Checks the order in which SettingsManager loads: the defaults file while no user file exists,
 * the user file once it has been saved, and new settings when the user file does not parse. Each
 * test instance gets its own app name and its own temporary defaults file, and Dispose removes
 * both.
 */
using System;
using System.IO;
using RennoLix.KINGSTAR.AppCore;
using Xunit;

namespace AppCore.Tests
{
    public class SettingsManagerTests : IDisposable
    {
        public class Settings : ISettings
        {
            public string Host { get; set; } = "none";
        }

        /// <summary>
        /// A unique app name keeps this user folder apart from any real one and from other runs.
        /// </summary>
        private readonly string _app = "appcore-tests-" + Guid.NewGuid().ToString("N");
        private readonly string _defaults = Path.GetTempFileName();

        /// <summary>
        /// The test expects the saved user file in this folder and writes the broken file into it.
        /// </summary>
        private string UserDir => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RennoLix", "KINGSTAR", _app);

        public void Dispose()
        {
            File.Delete(_defaults);
            if (Directory.Exists(UserDir))
                Directory.Delete(UserDir, true);
        }

        [Fact]
        public void DefaultsLoadUntilUserSettingsAreSavedAndABrokenUserFileGivesFreshSettings()
        {
            File.WriteAllText(_defaults, "<?xml version=\"1.0\"?><Settings><Host>from-defaults</Host></Settings>");
            var manager = new SettingsManager<Settings>(_defaults, _app, "user.xml");
            Assert.Equal("from-defaults", manager.Settings.Host);

            manager.Settings.Host = "saved";
            manager.SaveUserSettings();
            Assert.Equal("saved", new SettingsManager<Settings>(_defaults, _app, "user.xml").Settings.Host);

            // An unclosed root element makes the user file unreadable; the result is the
            // initializer's "none", so neither the user file nor the defaults file was used.
            File.WriteAllText(Path.Combine(UserDir, "user.xml"), "<Settings>");
            Assert.Equal("none", new SettingsManager<Settings>(_defaults, _app, "user.xml").Settings.Host);
        }
    }
}
