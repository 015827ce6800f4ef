using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using GalaSoft.MvvmLight.Ioc;
using RennoLix.KINGSTAR.AnalysisConsole;
using RennoLix.KINGSTAR.Base;
using KsLogSource = RennoLix.KINGSTAR.AnalysisConsole.KsLogSource;
using RennoLix.KINGSTAR.Local.Api;
using RennoLix.Tests;
using Xunit;

namespace ksm64analysis.Tests
{
    /// <summary>
    /// The console against the EtherCAT runtime's stand-in (stubs/KsRuntime), which the local API starts as the
    /// RTSS image %KINGSTARDir%\bin\KSruntime.rtss through the real-time subsystem's stand-in, in a state folder
    /// of the test's own. The runtime writes its events into the log memories that the console opens
    /// (LogMemoryContainer) and reads the way StdReadWorker does, each read turned into its screen text.
    /// </summary>
    [Collection("console")]
    public class RuntimeLogTests : IDisposable
    {
        private readonly RuntimeMachine _machine = new RuntimeMachine("ksm64analysis-tests", "coupler EK1100 vendor=0x2", "axis Drive1 vendor=0x539");
        private readonly Api _api = new Api();
        private readonly Motion _motion;
        private readonly LogMemoryContainer _memories;
        private readonly ILogMemoryParser _statusLog;

        public RuntimeLogTests()
        {
            _motion = new Motion(_api);

            _memories = new LogMemoryContainer();
            _statusLog = new LogMemoryParserFactory().Create(_memories.KsStatusBuffer, LogMemoryType.Status);
        }

        public void Dispose()
        {
            _statusLog.DisableRuntimeLogging();
            _api.Dispose();
            RuntimeMachine.EndRtssProcesses();
            _memories.KsStatusBuffer.Dispose();
            _memories.KsUserBuffer.Dispose();
            _memories.KsTraceBuffer.Dispose();
            _machine.Dispose();
        }

        /// <summary>Starts the runtime and its bus, then makes a command fail: a move of the unpowered axis.</summary>
        private void StartTheBusAndFailACommand()
        {
            Assert.Equal(KsError.errNoError, _api.Create(0, 1));
            Assert.True(_api.WaitForCommand(5, false, _api.Start()).Done);
            Assert.Equal(KsError.errWrongAxisState, _motion.MoveAxisAbsolute(0, 100, 1000, 10000, 10000, 0, McDirection.mcPositiveDirection, McBufferMode.mcAborting).ErrorId);
        }

        /// <summary>Reads as StdReadWorker does each cycle, until the failed command's error entry has come.</summary>
        private List<LogEntry> ReadTheStatusLog()
        {
            var entries = new List<LogEntry>();
            DateTime until = DateTime.Now + RuntimeMachine.Patience;
            while (DateTime.Now < until && !entries.Any(e => e.MessageType == DbgMsgType.dbgError))
            {
                foreach (LogEntry entry in _statusLog.ParseEntries(DateTime.UtcNow - TimeSpan.FromMilliseconds(AppConfig.StandardMessageReadDelayMillisecond)))
                {
                    entry.UiMessage = Locator.FullMessageGetter.GetUiMessage(LogType.Standard, entry);
                    entries.Add(entry);
                }
                Thread.Sleep(AppConfig.StandardReaderCycleTimeMillisecond);
            }
            return entries;
        }

        [Fact]
        public void TheRuntimesEventsAreReadWithTheirText()
        {
            _statusLog.EnableSelectedRuntimeLogging();

            StartTheBusAndFailACommand();
            List<LogEntry> entries = ReadTheStatusLog();

            LogEntry op = entries.Single(e => e.Source == KsLogSource.logEthercat && e.UiMessage.Contains("State: Operational"));
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{6}  Status +EtherCAT 0 +State: Operational", op.UiMessage);
            LogEntry error = entries.Single(e => e.MessageType == DbgMsgType.dbgError);
            Assert.Equal(KsLogSource.logAxis, error.Source);
            Assert.Matches(@"  Error +Axis 0 +Wrong axis state", error.UiMessage);
            Assert.True(entries.Select(e => e.UtcTime).SequenceEqual(entries.Select(e => e.UtcTime).OrderBy(t => t)));
        }

        [Fact]
        public void TheRuntimeWritesOnlyTheSelectedMessageTypes()
        {
            var selections = SimpleIoc.Default.GetInstance<ILogSelectionContainer>();
            var tab = new StdLogSelectTabVM(selections.StatusLogSelection, selections.UserLogSelection, _memories.KsStatusBuffer, _memories.KsUserBuffer,
                new Logging(), LogType.Standard.GetMessageTypes(false), SimpleIoc.Default.GetInstance<ICategoryMemory>());
            uint previous = selections.StatusLogSelection.MessageTypeMap;
            tab.MessageTypes.Single(t => t.Value == DbgMsgType.dbgStatus).IsSelected = false;
            try
            {
                tab.ApplyChanges();

                StartTheBusAndFailACommand();
                List<LogEntry> entries = ReadTheStatusLog();

                Assert.NotEmpty(entries);
                Assert.All(entries, e => Assert.Equal(DbgMsgType.dbgError, e.MessageType));
            }
            finally
            {
                selections.StatusLogSelection.MessageTypeMap = previous;
            }
        }

        [Fact]
        public void AFilterKeepsOnlyTheEntriesItMatches()
        {
            _statusLog.EnableSelectedRuntimeLogging();
            StartTheBusAndFailACommand();
            List<LogEntry> entries = ReadTheStatusLog();
            StdFilterWindowVM filter = SimpleIoc.Default.GetInstance<IFilterContainer>().StandardFilterVM;
            filter.UpdateUiByModel();
            bool changed = false;
            filter.FilterConditionChanged += (s, e) => changed = true;

            filter.CommonFilterVM.MessageTypes.Single(t => t.Value == DbgMsgType.dbgError).IsSelected = false;
            filter.TextFilterVM.MustIncludeTextInput = "operational";
            filter.ApplyCommand.Execute(null);
            try
            {
                Assert.True(changed);
                List<LogEntry> shown = entries.Where(filter.FilterCallback).ToList();
                Assert.NotEmpty(shown);
                Assert.Equal(entries.Where(e => e.MessageType == DbgMsgType.dbgStatus && e.UiMessage.IndexOf("operational", StringComparison.OrdinalIgnoreCase) >= 0), shown);
            }
            finally
            {
                filter.CommonFilterVM.MessageTypes.ForEach(t => t.IsSelected = true);
                filter.TextFilterVM.MustIncludeTextInput = "";
                filter.ApplyCommand.Execute(null);
            }
        }

        [Fact]
        public void TheEntriesAreSavedAsTheirText()
        {
            _statusLog.EnableSelectedRuntimeLogging();
            StartTheBusAndFailACommand();
            List<LogEntry> entries = ReadTheStatusLog();
            Assert.NotEmpty(entries);
            var settings = SimpleIoc.Default.GetInstance<LogSettings>();
            string previous = settings.Directory;
            settings.Directory = _machine.PathOf("logs");
            try
            {
                // The standard saver's file, written line by line as StdSaveWorker writes its queue.
                var file = new LogFile(settings, ".txt", "Standard");
                foreach (LogEntry entry in entries)
                    file.CreateAndWriteLine(entry.UiMessage);
                file.Flush();
                file.Close();

                Assert.Equal(entries.Select(e => e.UiMessage), File.ReadAllLines(Path.Combine(_machine.Dir, "logs", "Standard.txt")));
            }
            finally
            {
                settings.Directory = previous;
            }
        }

        /// <summary>The state of a log that is running, as the log controller reports it to the selection tab.</summary>
        private class Logging : ILogState
        {
            public bool IsLoggingMsg => true;
            public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }
        }
    }
}
