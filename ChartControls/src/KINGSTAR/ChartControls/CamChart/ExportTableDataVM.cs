/*
 * Lets the user pick a CSV file through a save or open dialog and hands its path to the injected
 * exporter's Export or Import. The UI is suspended with a status text while the awaited call runs,
 * and resumed afterwards. Failures are caught inside each command and reported through the message
 * box service and a shared static logger. File access errors get a fixed message, parsing errors
 * on import show the exception's own message, and anything else shows a generic message followed
 * by the full exception text.
 */
using System;
using System.Reflection;
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.ChartControls;
using KsLanguage;
using log4net;
using Microsoft.Win32;
using System.IO;

namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    public class ExportTableDataVM : IExportTableDataVM
    {
        private const string EXPORT_FILE_EXTENSION = ".csv";

        /// <summary>
        /// These services are stored without null checks, so a null argument fails only when a
        /// command first uses it.
        /// </summary>
        private readonly IKMessageBoxService _kMessageBoxService;
        private readonly ICsvExporter _csvExporter;
        private readonly IAppUiSuspender _appUiSuspender;

        public ExportTableDataVM(
            IKMessageBoxService kMessageBoxService,
            ICsvExporter csvExporter,
            IAppUiSuspender appUiSuspender)
        {
            _kMessageBoxService = kMessageBoxService;
            _csvExporter = csvExporter;
            _appUiSuspender = appUiSuspender;
        }

        #region -- Export To Csv Command --

        /// <summary>
        /// Backing field for the lazily created command; one instance is handed to every binding.
        /// </summary>
        private RelayCommand _exportToCsvCommand;

        /// <summary>
        /// The command is created on first access and reused after that. Cancelling the dialog
        /// returns before the UI is suspended.
        /// </summary>
        public RelayCommand ExportToCsvCommand => _exportToCsvCommand ?? (_exportToCsvCommand =
            new RelayCommand(async () =>
            {
                // The outer try also covers building and showing the dialog, so a failure there is
                // reported like an export failure.
                try
                {
                    var dlg = new SaveFileDialog
                    {
                        FileName = LAN.CAM_TABLE_EXPORT_DEFAULT_FILENAME,
                        DefaultExt = "csv",
                        Filter = FILE_FILTER
                    };

                    var result = dlg.ShowDialog();
                    // ShowDialog returns a nullable bool, so both false and null (the dialog was
                    // closed without choosing) end the command.
                    if (result != true)
                    {
                        return;
                    }
                    
                    // Resume runs in the finally block, so the UI is released even when Export
                    // throws.
                    _appUiSuspender.Suspend(LAN.EXPORTING);
                    try
                    {
                        // The lambda is async void under RelayCommand. Exceptions after the await
                        // still reach the catch blocks only because they sit inside the lambda.
                        // The inner finally runs before the outer catch, so the UI is resumed
                        // before any error dialog appears.
                        await _csvExporter.Export(dlg.FileName);
                    }
                    finally
                    {
                        _appUiSuspender.Resume();
                    }
                }
                catch (FileAccessException ex)
                {
                    _kMessageBoxService.ShowDialogue(LAN.UNABLE_TO_SAVE_TO_THE_FILE);
                    _logger.Error(ex.ToString());
                }
                catch (Exception ex)
                {
                    _kMessageBoxService.ShowDialogue(LAN.EXPORT_FAILED);
                    // Two dialogs are shown one after the other: the localized message, then the
                    // raw exception text.
                    _kMessageBoxService.ShowDialogue(ex.ToString());
                    _logger.Error(ex.ToString());
                }
            }));

        #endregion

        #region -- Import From Csv Command --

        private RelayCommand _improtFromCsvCommand;

        /// <summary>
        /// The dialog runs before the try block, so cancelling never suspends or resumes the UI.
        /// </summary>
        public RelayCommand ImportFromCsvCommand => _improtFromCsvCommand ?? (_improtFromCsvCommand =
            new RelayCommand(async () =>
            {
                var dlg = new OpenFileDialog()
                {
                    Filter = FILE_FILTER
                };

                var result = dlg.ShowDialog();
                if (result != true) { return; }
                
                // The catch blocks here run before the finally, so unlike export, the UI stays
                // suspended while an error dialog is open and is resumed only after it closes.
                try
                {
                    // Suspend sits inside the try block, so the finally block always calls Resume
                    // once Suspend has been attempted.
                    _appUiSuspender.Suspend(LAN.IMPORTING);
                    await _csvExporter.Import(dlg.FileName);
                }
                catch (FileAccessException ex)
                {
                    _kMessageBoxService.ShowDialogue(LAN.UNABLE_TO_READ_FROM_THE_FILE);
                    _logger.Error(ex.ToString());
                }
                catch (CsvParsingException ex)
                {
                    // The parser's message is shown as is, which lets it describe the faulty
                    // content.
                    _kMessageBoxService.ShowDialogue(ex.Message);
                    _logger.Error(ex.ToString());
                }
                catch (Exception ex)
                {
                    _logger.Error(ex.ToString());
                    // Only the file name, not the full path, is put into the localized format
                    // string.
                    _kMessageBoxService.ShowDialogue(string.Format(LAN.EORROR_OCCURRED_WHEN_OPEN_FILE, Path.GetFileName(dlg.FileName)));
                    _kMessageBoxService.ShowDialogue(ex.ToString());
                }
                finally
                {
                    _appUiSuspender.Resume();
                }
            }));

        #endregion

        /// <summary>
        /// Named after the declaring type and shared by all instances.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Used by both dialogs. The pipe separates the shown description from the *.csv pattern,
        /// and the save dialog's DefaultExt adds .csv to a name typed without one.
        /// </summary>
        private static readonly string FILE_FILTER = $"CSV ({LAN.COMMA_SEARATED}) (*.csv)|*.csv";
    }    
}
