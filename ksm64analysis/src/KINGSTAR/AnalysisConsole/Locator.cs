/*
 * Static service locator over the shared SimpleIoc.Default container. Register must run before any
 * of the static accessors resolve a type, and the container then builds view models by resolving
 * their constructor parameters from these registrations. Settings-backed objects are created by
 * factories that read the settings manager only when they are first resolved. Several interfaces
 * are mapped to one cached concrete instance, so writers and readers of the same settings see the
 * same object.
 */
using GalaSoft.MvvmLight.Ioc;
using RennoLix.KINGSTAR.AppCore;
using System.Diagnostics.CodeAnalysis;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public static class Locator //https://github.com/MvvmLight/MvvmLightLibsStd10/wiki/Using-SimpleIoc
    {
        private static readonly SimpleIoc _ioc = SimpleIoc.Default;

        /// <summary>
        /// Guards Register so a second call does nothing and no type is registered twice in the
        /// shared container.
        /// </summary>
        private static bool _registered = false;

        public static void Register()
        {
            if (_registered)
            {
                return;
            }

            // Set before any registration runs, so a call made while registering also returns
            // early.
            _registered = true;

            _ioc.Register<ILogSelectionContainer, LogSelectionContainer>();
            _ioc.Register<ILogControllerContainer, LogControllerContainer>();
            _ioc.Register<IFilterContainer, FilterContainer>();
            _ioc.Register<ILogMemoryContainer, LogMemoryContainer>();
            _ioc.Register<ISaveToFileInfoContainer, SaveToFileInfoContainer>();
            _ioc.Register<ILogMemoryParserFactory, LogMemoryParserFactory>();


            //view managers
            _ioc.Register<MainWindowVM>();
            _ioc.Register<ILogViewManager, LogViewManager>();
            _ioc.Register<MainToolbarVM>();

            //settings
            _ioc.Register<LogFormat>(() =>
            {
                return new LogFormat(SettingsManager.Settings.LogFormatData);
            });
            // Both format interfaces resolve to the container's cached LogFormat instance, so a
            // change made through ILogFormatManager is visible through ILogFormatGetter.
            _ioc.Register<ILogFormatGetter>(() =>
            {
                return _ioc.GetInstance<LogFormat>();
            });
            _ioc.Register<ILogFormatManager>(() =>
            {
                return _ioc.GetInstance<LogFormat>();
            });

            _ioc.Register<StdSaveWorker>();
            _ioc.Register<TraceSaveWorker>();
            _ioc.Register<StandardEntriesForFile>();
            _ioc.Register<TraceEntriesForFile>();

            // Same pattern as LogFormat: LogSettings is built from stored settings on first
            // resolution, and both interfaces below return that one cached instance.
            _ioc.Register<LogSettings>(() =>
            {
                return new LogSettings(SettingsManager.Settings.LogSettingsData);
            });
            _ioc.Register<ILogRollingInfo>(() =>
            {
                return _ioc.GetInstance<LogSettings>();
            });
            _ioc.Register<IEntryBufferInfo>(() =>
            {
                return _ioc.GetInstance<LogSettings>();
            });


            _ioc.Register<IKMessageBoxService, DefaultKMessageBoxService>();

            _ioc.Register<StandardUiEntries>();
            _ioc.Register<TraceUiEntries>();

            _ioc.Register<IFullMessageGetter, FullMessageGetter>();
            _ioc.Register<IDispatcherInvoker, DispatcherInvoker>();

            _ioc.Register<IStdEntriesProcessor, StdEntriesProcessor>();
            _ioc.Register<IStdErrorsUpdater, StdErrorsUpdater>();
            _ioc.Register<ITraceEntriesProcessor, TraceEntriesProcessor>();
            _ioc.Register<ITraceErrorsUpdater, TraceErrorsUpdater>();

            _ioc.Register<StdReadWorker>();
            _ioc.Register<TraceReadWorker>();

            _ioc.Register<IFieldSetDataParser, FieldSetDataParser>();
            _ioc.Register<IStdEntryParser, StdEntryParser>();
            _ioc.Register<IFieldSetCollection, FieldSetCollection>();
            _ioc.Register<ITraceCsvHeader, TraceCsvHeader>();

            _ioc.Register<LogSelectWindowVM>();

            _ioc.Register<ICategoryMemory, CategoryMemory>();
            _ioc.Register<StdErrorCounter>();
            _ioc.Register<ErrorCounterTooltipVM>();

            _ioc.Register<BufferErrorCounters>();

            _ioc.Register<SettingsDialogueVM>();
            // Registered last, but this only matters when a factory above is first run, which
            // happens after Register has completed.
            _ioc.Register<ISettingsManager<KingStarAnalysisConsoleSettings>>(() => new SettingsManager<KingStarAnalysisConsoleSettings>(null, "KingStarAnalysisConsole", "KingStarAnalysisConsoleSettings.xml"));
        }



        /// <summary>
        /// Each accessor resolves from the container on every call and returns its cached default
        /// instance; all of them depend on Register having run first.
        /// </summary>
        public static MainWindowVM MainWindowVM => _ioc.GetInstance<MainWindowVM>();

        public static MainToolbarVM MainToolbarVM => _ioc.GetInstance<MainToolbarVM>();

        public static LogSelectWindowVM LogSelectWindowVM => _ioc.GetInstance<LogSelectWindowVM>();

        public static SettingsDialogueVM SettingsDialogueVM => _ioc.GetInstance<SettingsDialogueVM>();


        /// <summary>
        /// Used by the settings factories in Register to read the current settings.
        /// </summary>
        private static ISettingsManager<KingStarAnalysisConsoleSettings> SettingsManager => _ioc.GetInstance<ISettingsManager<KingStarAnalysisConsoleSettings>>();
        public static ILogSelectionContainer LogSelectionContainer => _ioc.GetInstance<ILogSelectionContainer>();
        public static IKMessageBoxService KMessageBoxService => _ioc.GetInstance<IKMessageBoxService>();

        public static StdReadWorker StdReadWorker => _ioc.GetInstance<StdReadWorker>();
        public static TraceReadWorker TraceReadWorker => _ioc.GetInstance<TraceReadWorker>();

        public static IFullMessageGetter FullMessageGetter => _ioc.GetInstance<IFullMessageGetter>();
    }
}
