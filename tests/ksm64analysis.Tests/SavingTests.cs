using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using GalaSoft.MvvmLight.Ioc;
using RennoLix.KINGSTAR.AnalysisConsole;
using Xunit;

namespace ksm64analysis.Tests
{
    /// <summary>
    /// The log files and a pane's export, in the console's log settings pointed at a folder of the test's own. The
    /// export (Exporter.Export) starts with WPF's save dialog, so its steps after the dialog are taken here: the name
    /// it proposes, then the file.
    /// </summary>
    [Collection("console")]
    public class SavingTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ksm64analysis-save-" + Guid.NewGuid().ToString("N"));
        private readonly LogSettings _settings = SimpleIoc.Default.GetInstance<LogSettings>();
        private readonly string _previousFolder;

        public SavingTests()
        {
            _previousFolder = _settings.Directory;
            _settings.Directory = _folder;
        }

        public void Dispose()
        {
            _settings.Directory = _previousFolder;
            _settings.FileSizeLimitInMB = Constants.DEFAULT_LOG_FILE_SIZE_LIMIT_IN_MB;
            _settings.FileCountLimit = Constants.DEFAULT_FILE_COUNT_LIMIT;
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        [Fact]
        public void AFileThatPassesTheSizeLimitIsRolledAndOnlyTheNewestFilesAreKept()
        {
            // 1 KB a file; each line counts 100 bytes, so a file takes 11 lines before it rolls.
            _settings.FileSizeLimitInMB = 1.0 / 1024;
            _settings.FileCountLimit = 2;
            // The standard saver's file, as StdSaveWorker makes it.
            var file = new LogFile(_settings, ".txt", "Standard");

            for (int i = 0; i < 30; i++)
                file.CreateAndWriteLine(i.ToString("D2").PadRight(50, '.'));
            file.Flush();
            file.Close();

            string[] files = Directory.GetFiles(_folder).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
            Assert.Equal(2, files.Length);
            Assert.Equal("Standard.txt", files[1]);
            Assert.Matches(@"^Standard-\d{4}-\d\d-\d\d-\d{4}(\.1)?\.txt$", files[0]);
            Assert.Equal(new[] { "11", "22" }, files.Select(f => File.ReadAllLines(Path.Combine(_folder, f)).First().Substring(0, 2)));
            Assert.Equal("29", File.ReadAllLines(Path.Combine(_folder, "Standard.txt")).Last().Substring(0, 2));
        }

        [Fact]
        public void APaneIsExportedAsItsShownTextUnderTheFirstFreeName()
        {
            var exporter = new Exporter(LogType.Standard, new Pane("first", "second"), null);
            Directory.CreateDirectory(_folder);
            File.WriteAllText(Path.Combine(_folder, "StandardMessages.txt"), "");

            string name = (string)Step(exporter, "GetTargetFileName", _folder);
            Step(exporter, "SaveToFile", Path.Combine(_folder, name));

            Assert.Equal("StandardMessages2.txt", name);
            Assert.Equal(new[] { "first", "second" }, File.ReadAllLines(Path.Combine(_folder, name)));
        }

        [Fact]
        public void ATraceFileFirstWrittenAtTheStopIsFlushedAndClosedWithItsRow()
        {
            var forFile = new TraceEntriesForFile();
            var saver = new TraceSaveWorker(forFile, SimpleIoc.Default.GetInstance<ITraceCsvHeader>(), new RawMessageRows(), _settings, null);
            forFile.Entries.Enqueue(TraceEntry(DbgMsgType.dbgTraceApi, "api"));
            typeof(SaveLogWorker).GetMethod("Background_SaveLoopCore", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(saver, null);
            // Queued after the saver's last cycle, so only the stop's drain opens its file.
            forFile.Entries.Enqueue(TraceEntry(DbgMsgType.dbgTraceInterpolation, "interpolation"));

            saver.StopSaving();

            var (folder, name) = TraceCsvFormatKeyExtensions.GetFileInfo(TraceCsvFormatKey.Interpolation0);
            Assert.Equal("interpolation", File.ReadAllLines(Path.Combine(_folder, folder, name + ".csv")).Last());
        }

        /// <summary>A trace entry of format 0, as the parser fills it.</summary>
        private static LogEntry TraceEntry(DbgMsgType type, string text)
        {
            var entry = new LogEntry { MessageType = type, RawMessage = text };
            entry.UpdateReadonlyProperties();
            return entry;
        }

        private static object Step(Exporter exporter, string step, string path) =>
            typeof(Exporter).GetMethod(step, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(exporter, new object[] { path });

        /// <summary>A trace entry's CSV row: its raw message.</summary>
        private class RawMessageRows : IFullMessageGetter
        {
            public string GetUiMessage(LogType logType, LogEntry entry) => entry.RawMessage;
            public string GetCsvRow(LogEntry entry) => entry.RawMessage;
        }

        /// <summary>A pane showing entries with the given text.</summary>
        private class Pane : IUiEntries
        {
            public Pane(params string[] shown)
            {
                Entries = new ObservableCollection<LogEntry>(shown.Select(text => new LogEntry { UiMessage = text }));
            }

            public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }
            public ObservableCollection<LogEntry> Entries { get; }
            public IEnumerable<LogEntry> VisibleEntries => Entries;
            public ICollectionView EntriesView => null;
            public bool IsRefreshRequested { get; set; }
        }
    }
}
