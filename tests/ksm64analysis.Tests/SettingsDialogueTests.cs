using System;
using System.ComponentModel;
using System.IO;
using GalaSoft.MvvmLight.Ioc;
using RennoLix.KINGSTAR.AnalysisConsole;
using RennoLix.KINGSTAR.AppCore;
using Xunit;

namespace ksm64analysis.Tests
{
    /// <summary>
    /// The settings dialogue's view model as the toolbar opens it (MainToolbar's btnSettings_Click), initialised,
    /// its inputs typed as the window's text boxes write them, OK and Apply run as its buttons run them (a button
    /// bound to a command asks CanExecute again when CanExecuteChanged is raised, and is disabled while it answers
    /// false). It is made from the container's services (Locator.Register) but for the two log controllers, which
    /// the container makes with the panes' WPF lists (StandardUiEntries) that Mono cannot load: two idle ones. The
    /// log settings point at a folder of the test's own; what Apply saves to the user's settings file is put back
    /// afterwards, as are the settings themselves.
    /// </summary>
    [Collection("console")]
    public class SettingsDialogueTests : IDisposable
    {
        private static readonly string SettingsFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "RennoLix", "KINGSTAR", "KingStarAnalysisConsole", "KingStarAnalysisConsoleSettings.xml");

        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ksm64analysis-settings-" + Guid.NewGuid().ToString("N"));
        private readonly LogSettings _settings = SimpleIoc.Default.GetInstance<LogSettings>();
        private readonly ILogFormatManager _format = SimpleIoc.Default.GetInstance<ILogFormatManager>();
        private readonly string _previousFolder;
        private readonly double _previousSizeLimit;
        private readonly int? _previousCountLimit;
        private readonly int _previousDecimalPlaces;
        private readonly byte[] _previousSettingsFile;
        /// <summary>The outermost of the settings file's folders that Apply's save makes, or null.</summary>
        private readonly string _madeFolder = OutermostMissingFolder(Path.GetDirectoryName(SettingsFile));
        private readonly SettingsDialogueVM _dialogue;

        public SettingsDialogueTests()
        {
            _previousFolder = _settings.Directory;
            _previousSizeLimit = _settings.FileSizeLimitInMB;
            _previousCountLimit = _settings.FileCountLimit;
            _previousDecimalPlaces = _format.DecimalPlaces;
            _previousSettingsFile = File.Exists(SettingsFile) ? File.ReadAllBytes(SettingsFile) : null;

            Directory.CreateDirectory(_folder);
            _settings.Directory = _folder;
            _settings.FileSizeLimitInMB = 10;
            _settings.FileCountLimit = 5;
            _format.DecimalPlaces = 3;

            _dialogue = new SettingsDialogueVM(_format, _settings, new IdleLogs(),
                SimpleIoc.Default.GetInstance<ISettingsManager<KingStarAnalysisConsoleSettings>>());
            _dialogue.Initialize();
        }

        public void Dispose()
        {
            _settings.Directory = _previousFolder;
            _settings.FileSizeLimitInMB = _previousSizeLimit;
            _settings.FileCountLimit = _previousCountLimit;
            _format.DecimalPlaces = _previousDecimalPlaces;
            if (_previousSettingsFile != null)
                File.WriteAllBytes(SettingsFile, _previousSettingsFile);
            else if (File.Exists(SettingsFile))
                File.Delete(SettingsFile);
            if (_madeFolder != null && Directory.Exists(_madeFolder))
                Directory.Delete(_madeFolder, true);
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        private static string OutermostMissingFolder(string folder)
        {
            string missing = null;
            for (; folder != null && !Directory.Exists(folder); folder = Path.GetDirectoryName(folder))
                missing = folder;
            return missing;
        }

        /// <summary>The standard and the trace log, neither reading nor saving.</summary>
        private sealed class IdleLogs : ILogControllerContainer
        {
            public ILogController StandardLogController { get; } = new Idle();
            public ILogController TraceLogController { get; } = new Idle();

            private sealed class Idle : ILogController
            {
                public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }
                public bool IsLoggingMsg { get; set; }
                public bool IsSavingMsg { get; set; }
                public bool IsLogMsgBtnEnabled => true;
                public bool IsSaveMsgBtnEnabled => true;
                public bool IsStoppingLog => false;
            }
        }

        /// <summary>How often each button was told to ask CanExecute again.</summary>
        private sealed class Requeries
        {
            public int Ok;
            public int Apply;

            public Requeries(SettingsDialogueVM dialogue)
            {
                dialogue.OkCommand.CanExecuteChanged += (s, e) => Ok++;
                dialogue.ApplyCommand.CanExecuteChanged += (s, e) => Apply++;
            }
        }

        private bool OkEnabled => _dialogue.OkCommand.CanExecute(null);
        private bool ApplyEnabled => _dialogue.ApplyCommand.CanExecute(null);

        [Fact]
        public void AFileSizeThatIsNoNumberDisablesOkAndApplyAndNeitherAppliesNorThrows()
        {
            var requeries = new Requeries(_dialogue);

            _dialogue.FileSizeLimitInMbInput = "abc";

            Assert.True(requeries.Ok > 0);
            Assert.True(requeries.Apply > 0);
            Assert.True(_dialogue.HasErrors);
            Assert.True(_dialogue.HasError(nameof(SettingsDialogueVM.FileSizeLimitInMbInput)));
            Assert.False(OkEnabled);
            Assert.False(ApplyEnabled);

            // The buttons are disabled; a command run regardless changes nothing.
            _dialogue.LocationInput = _folder;
            _dialogue.ApplyCommand.Execute(null);
            _dialogue.OkCommand.Execute(null);
            Assert.Equal(10, _settings.FileSizeLimitInMB);

            // Mended, the input enables both again, and Apply stores it.
            requeries.Ok = requeries.Apply = 0;
            _dialogue.FileSizeLimitInMbInput = "2.5";
            Assert.True(requeries.Ok > 0);
            Assert.True(requeries.Apply > 0);
            Assert.False(_dialogue.HasErrors);
            Assert.True(OkEnabled);
            Assert.True(ApplyEnabled);
            _dialogue.ApplyCommand.Execute(null);
            Assert.Equal(2.5, _settings.FileSizeLimitInMB);
        }
    }
}
