/*
 * Writes an IO module's alias setting to the subsystem and reports success as a bool.
 * DownloadSettings skips prohibited modules and collects errors from writeToIO into a
 * DownloadReport. It can show those errors under the module's custom name and returns true only
 * when the report is empty. The work is synchronous, and the returned Task is already completed.
 */
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using log4net;
using System.Reflection;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class IoDownloader : IIoDownloader
    {
        private readonly IIoModel _io;
        private readonly IIoConfig _config;
        private readonly IDiffState _modificationState;
        private readonly IDownloadReportViewService _downloadReportViewService;
        private readonly IWindow _iMainWindow;
        private readonly ISubsystemModel _subsystem;
        private readonly IConfigToolSettings _configToolSettings;

        public IoDownloader(IIoConfig ioConfig, IIoModel io, IDiffState modificationState, IDownloadReportViewService downloadReportViewService, IWindow iMainWindow, ISubsystemModel subsystem, IConfigToolSettings configToolSettings)
        {
            _config = ioConfig;
            _io = io;
            _modificationState = modificationState;
            _downloadReportViewService = downloadReportViewService;
            _iMainWindow = iMainWindow;
            _subsystem = subsystem;
            _configToolSettings = configToolSettings;
        }

        public bool IsDiff => _modificationState.IsDiff;

        public Task<bool> DownloadSettings(DialogueOption option)
        {
            // A prohibited module counts as a successful download without anything being written.
            if (_config.Prohibited.ConfigValue)
            {
                return Task.FromResult(true);
            }

            _logger.Info($"{nameof(DownloadSettings)} for IO {_io.Index} start");
            var report = new DownloadReport();
            writeToIO(report);

            // With any option other than PopupErrors the errors are not shown, but they still make
            // the result false.
            if (report.Errors.Count > 0 && option == DialogueOption.PopupErrors)
            {
                _downloadReportViewService.ShowDialogue(_config.CustomName.ConfigValue, report.Errors);
            }
            _logger.Info($"{nameof(DownloadSettings)} for axis {_io.Index} end");

            return Task.FromResult(report.Errors.Count == 0);
        }

        /// <summary>
        /// During the write the main window ignores input and subsystem auto update is off. The
        /// finally block restores both even when the alias write throws, and every exception
        /// becomes a report entry instead of propagating.
        /// </summary>
        private void writeToIO(DownloadReport report)
        {
            _iMainWindow.IsHitTestVisible = false;
            try
            {
                _subsystem.AutoUpdate = false;
                AxisDownloader.WriteAlias(report, _configToolSettings.IsAliasSupportEnabledProcessCache, _subsystem.Alias, _io, _config);
            }
            catch (KsException ksException)
            {
                _logger.Error(ksException.ToString());
                report.Errors.Add(TranslationHelper.ToTranslationWithOriginalValue(ksException.Error));
            }
            catch (System.Exception ex)
            {
                _logger.Error(ex.ToString());
                report.Errors.Add(ex.Message);
            }
            finally
            {
                _subsystem.AutoUpdate = true;
                _iMainWindow.IsHitTestVisible = true;
            }
        }

        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
