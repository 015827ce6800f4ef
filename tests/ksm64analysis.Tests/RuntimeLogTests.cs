using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Ioc;
using RennoLix.KINGSTAR.AnalysisConsole;
using RennoLix.KINGSTAR.AppCore;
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
    /// (LogMemoryContainer); each log's controller, reader, saver and entry processor are joined as
    /// LogControllerContainer and the container join them, the files going to a folder of the test's own.
    /// The saver's start (SaveLogWorker.StartSaving) reports its failures through IKMessageBoxService, whose
    /// members return WPF's MessageBoxResult, so it does not compile here: the tests queue the entries for the
    /// file as the controller does once the saver runs (PushToQueueForSaving), then run the saver's cycle and
    /// its stop.
    /// </summary>
    [Collection("console")]
    public class RuntimeLogTests : IDisposable
    {
        private readonly RuntimeMachine _machine = new RuntimeMachine("ksm64analysis-tests",
            "coupler EK1100 vendor=0x2", "axis Drive1 vendor=0x539", "axis Drive2 vendor=0x539");
        private readonly Api _api = new Api();
        private readonly Motion _motion;
        private readonly LogMemoryContainer _memories;
        private readonly LogSettings _settings;
        private readonly UiThread _ui = new UiThread();
        private readonly SaveToFileInfoContainer _saving = new SaveToFileInfoContainer();
        private readonly List<LogController> _controllers = new List<LogController>();

        public RuntimeLogTests()
        {
            _motion = new Motion(_api);
            _memories = new LogMemoryContainer();
            _settings = new LogSettings(new LogSettingsData
            {
                Directory = _machine.PathOf("logs"),
                FileSizeLimitInMB = Constants.DEFAULT_LOG_FILE_SIZE_LIMIT_IN_MB,
                FileCountLimit = Constants.DEFAULT_FILE_COUNT_LIMIT,
            });
        }

        public void Dispose()
        {
            foreach (LogController controller in _controllers)
                controller.IsLoggingMsg = false;
            _api.Dispose();
            RuntimeMachine.EndRtssProcesses();
            _memories.KsStatusBuffer.Dispose();
            _memories.KsUserBuffer.Dispose();
            _memories.KsTraceBuffer.Dispose();
            _machine.Dispose();
        }

        private static T Get<T>() => SimpleIoc.Default.GetInstance<T>();

        /// <summary>The message boxes, which the controller and savers show only on a failure, are WPF windows: none.</summary>
        private static readonly IKMessageBoxService NoMessageBox = null;

        /// <summary>The standard log's controller, as LogControllerContainer makes it; screen is the pane's list.</summary>
        private LogController Standard(out StandardUiEntries screen, out SaveLogWorker saver)
        {
            screen = Pane<StandardUiEntries>();
            var forFile = new StandardEntriesForFile();
            var reader = new StdReadWorker(_ui, Get<ILogMemoryParserFactory>(), Locator.FullMessageGetter, _memories,
                new StdEntriesProcessor(_saving, forFile, screen, _settings), Get<IStdErrorsUpdater>());
            saver = new StdSaveWorker(forFile, _settings, NoMessageBox);
            var controller = new LogController(reader, saver, _saving.StdSaveToFileInfo, NoMessageBox);
            _controllers.Add(controller);
            return controller;
        }

        /// <summary>The trace log's controller, as LogControllerContainer makes it; screen is the pane's list.</summary>
        private LogController Trace(out TraceUiEntries screen, out SaveLogWorker saver)
        {
            screen = Pane<TraceUiEntries>();
            var forFile = new TraceEntriesForFile();
            var reader = new TraceReadWorker(_ui, Get<ILogMemoryParserFactory>(), Get<ITraceErrorsUpdater>(), _memories,
                new TraceEntriesProcessor(_saving, Locator.FullMessageGetter, forFile, screen, _settings));
            saver = new TraceSaveWorker(forFile, Get<ITraceCsvHeader>(), Locator.FullMessageGetter, _settings, NoMessageBox);
            var controller = new LogController(reader, saver, _saving.TraceSaveToFileInfo, NoMessageBox);
            _controllers.Add(controller);
            return controller;
        }

        /// <summary>A pane's list of entries, without the WPF collection view that its constructor makes.</summary>
        private static T Pane<T>() where T : UiEntries
        {
            var pane = (T)FormatterServices.GetUninitializedObject(typeof(T));
            typeof(UiEntries).GetField("<Entries>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(pane, new ObservableCollection<LogEntry>());
            return pane;
        }

        /// <summary>One cycle of the saver's loop (it writes what is queued), then its stop (the rest, flushed and closed).</summary>
        private static void SaveAndStop(SaveLogWorker saver)
        {
            typeof(SaveLogWorker).GetMethod("Background_SaveLoopCore", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(saver, null);
            saver.StopSaving();
        }

        /// <summary>Starts the runtime and its bus, then makes a command fail: a move of the unpowered axis.</summary>
        private void StartTheBusAndFailACommand()
        {
            Assert.Equal(KsError.errNoError, _api.Create(0, 1));
            Assert.True(_api.WaitForCommand(5, false, _api.Start()).Done);
            Assert.Equal(KsError.errWrongAxisState, _motion.MoveAxisAbsolute(0, 100, 1000, 10000, 10000, 0, McDirection.mcPositiveDirection, McBufferMode.mcAborting).ErrorId);
        }

        /// <summary>What the pane shows once the failed command's error entry has come.</summary>
        private List<LogEntry> ShownUntilTheError(UiEntries screen)
        {
            RuntimeMachine.WaitUntil(() => _ui.Read(() => screen.Entries.Any(e => e.MessageType == DbgMsgType.dbgError)));
            return _ui.Read(() => screen.Entries.ToList());
        }

        /// <summary>Selects every trace message type in the log selection's trace tab, and the axes given (none: all).</summary>
        private void SelectTheTrace(LogController trace, params short[] axes)
        {
            var tab = new TraceLogSelectTabVM(Get<ILogSelectionContainer>().TraceLogSelection, _memories.KsTraceBuffer, trace, LogType.Trace.GetMessageTypes(false));
            tab.MessageTypes.ForEach(t => t.IsSelected = true);
            tab.AxisIndexesEditor.IsAllIndexes = axes.Length == 0;
            tab.AxisIndexesEditor.IndexesInput = string.Join(",", axes);
            tab.ApplyChanges();
        }

        /// <summary>Runs the test with the console's log selections as they were before it.</summary>
        private static void KeepingTheSelections(Action test)
        {
            var selections = Get<ILogSelectionContainer>();
            uint status = selections.StatusLogSelection.MessageTypeMap, trace = selections.TraceLogSelection.MessageTypeMap;
            var axes = selections.TraceLogSelection.GetAxisIndexes();
            try
            {
                test();
            }
            finally
            {
                selections.StatusLogSelection.MessageTypeMap = status;
                selections.TraceLogSelection.MessageTypeMap = trace;
                selections.TraceLogSelection.SetAxisIndexes(axes.allSelected, axes.indexes);
            }
        }

        [Fact]
        public void TheRuntimesEventsAreReadWithTheirText()
        {
            Standard(out StandardUiEntries screen, out _).IsLoggingMsg = true;

            StartTheBusAndFailACommand();
            List<LogEntry> entries = ShownUntilTheError(screen);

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
            LogController standard = Standard(out StandardUiEntries screen, out _);
            var selections = Get<ILogSelectionContainer>();
            var tab = new StdLogSelectTabVM(selections.StatusLogSelection, selections.UserLogSelection, _memories.KsStatusBuffer, _memories.KsUserBuffer,
                standard, LogType.Standard.GetMessageTypes(false), Get<ICategoryMemory>());
            KeepingTheSelections(() =>
            {
                standard.IsLoggingMsg = true;
                tab.MessageTypes.Single(t => t.Value == DbgMsgType.dbgStatus).IsSelected = false;
                tab.ApplyChanges();

                StartTheBusAndFailACommand();
                List<LogEntry> entries = ShownUntilTheError(screen);

                Assert.All(entries, e => Assert.Equal(DbgMsgType.dbgError, e.MessageType));
            });
        }

        [Fact]
        public void AFilterKeepsOnlyTheEntriesItMatches()
        {
            Standard(out StandardUiEntries screen, out _).IsLoggingMsg = true;
            StartTheBusAndFailACommand();
            List<LogEntry> entries = ShownUntilTheError(screen);
            StdFilterWindowVM filter = Get<IFilterContainer>().StandardFilterVM;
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
            LogController standard = Standard(out StandardUiEntries screen, out SaveLogWorker saver);
            standard.IsLoggingMsg = true;
            _saving.StdSaveToFileInfo.PushToQueueForSaving = true;
            StartTheBusAndFailACommand();
            ShownUntilTheError(screen);

            // Stopping the log reads what is left.
            standard.IsLoggingMsg = false;
            SaveAndStop(saver);

            Assert.Equal(screen.Entries.Select(e => e.UiMessage), File.ReadAllLines(Path.Combine(_settings.Directory, "Standard.txt")));
        }

        [Fact]
        public void TheTraceShowsEachCommandTheRuntimeServedOnceTheLogStops()
        {
            LogController trace = Trace(out TraceUiEntries screen, out _);
            KeepingTheSelections(() =>
            {
                trace.IsLoggingMsg = true;
                SelectTheTrace(trace);
                StartTheBusAndFailACommand();

                trace.IsLoggingMsg = false;

                LogEntry move = screen.Entries.Single(e => e.RawMessage == "MoveAxisAbsolute");
                Assert.Equal(KsLogSource.logAxis, move.Source);
                Assert.Matches(@"Axis 0 +MoveAxisAbsolute", move.UiMessage);
                Assert.Contains(screen.Entries, e => e.RawMessage == "Start");
            });
        }

        [Fact]
        public void TheTraceIsSavedAsCsvRowsUnderItsHeader()
        {
            LogController trace = Trace(out TraceUiEntries screen, out SaveLogWorker saver);
            KeepingTheSelections(() =>
            {
                trace.IsLoggingMsg = true;
                SelectTheTrace(trace);
                _saving.TraceSaveToFileInfo.PushToQueueForSaving = true;
                StartTheBusAndFailACommand();

                trace.IsLoggingMsg = false;
                SaveAndStop(saver);

                string[] lines = File.ReadAllLines(Path.Combine(_settings.Directory, "Trace", "Trace.csv"));
                Assert.Equal(Get<ITraceCsvHeader>().GetColumnHeaders(TraceCsvFormatKey.General), lines[0]);
                Assert.Equal(screen.Entries.Select(Locator.FullMessageGetter.GetCsvRow), lines.Skip(1));
                Assert.Contains(lines, l => l.EndsWith(",MoveAxisAbsolute"));
            });
        }

        [Fact]
        public void TheTraceHoldsOnlyTheAxesOfItsIndexFilter()
        {
            LogController trace = Trace(out TraceUiEntries screen, out _);
            KeepingTheSelections(() =>
            {
                trace.IsLoggingMsg = true;
                SelectTheTrace(trace, 1);
                StartTheBusAndFailACommand();
                _motion.MoveAxisAbsolute(1, 100, 1000, 10000, 10000, 0, McDirection.mcPositiveDirection, McBufferMode.mcAborting);

                trace.IsLoggingMsg = false;

                List<LogEntry> axes = screen.Entries.Where(e => e.Source == KsLogSource.logAxis).ToList();
                Assert.NotEmpty(axes);
                Assert.All(axes, e => Assert.Equal(1, e.SourceIndex));
            });
        }

        /// <summary>The window's dispatcher: each update runs at once, on the worker's thread, one at a time.</summary>
        private class UiThread : IDispatcherInvoker
        {
            public Task InvokeAsync(Action callback)
            {
                lock (this)
                    callback();
                return Task.CompletedTask;
            }

            public T Read<T>(Func<T> read)
            {
                lock (this)
                    return read();
            }
        }
    }
}
