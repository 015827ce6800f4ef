/*
 * Runs the CSV export of chart data. A modal ExportModeView asks whether to order rows by time,
 * and a save dialog then asks for the path. While CsvExporter writes the data series and current
 * cycle to that path, a progress window is shown and mouse input to the main window is switched
 * off. Closing either dialog without a choice ends the export with no file written. Errors are
 * shown in message boxes and logged instead of being passed to the caller.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.Win32;
using log4net;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using System.Windows;
using RennoLix.KINGSTAR.Scope;

namespace RennoLix.KINGSTAR.Scope
{
    /// <summary>
    /// Provide export control.
    /// </summary>
    public class ExportChartVM : ValidatableViewModelBase
    {
        /// <summary>
        /// Logger
        /// </summary>        
        private static readonly ILog _logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// File filter in dialog
        /// </summary>        
        static readonly string FILE_FILTER = "CSV ("
            + LAN.COMMA_SEARATED
          + ") (*.csv)" + "|*.csv";

        const string EXPORT_FILE_EXTENSION = ".csv";

        private readonly IChartData _chartData;

        /// <summary>
        /// Initialize view model.
        /// </summary>
        /// <param name="chartData">Chart data to export.</param>
        public ExportChartVM(IChartData chartData)
        {
            _chartData = chartData;
        }

        public async Task ExportWithDialog()
        {
            try
            {
                var win = new ExportModeView();
                win.Owner = Application.Current.MainWindow;
                win.ShowDialog();
                // A null ReorderByTime means the mode window closed without a choice, so the
                // export stops here.
                if (win.ReorderByTime == null) return;
                bool exportInTimeAscendingOrder = win.ReorderByTime.Value;

                var dialog = new SaveFileDialog
                {
                    FileName = LAN.SCOPE_EXPORT_DEFAULT_FILENAME,
                    DefaultExt = "csv",
                    Filter = FILE_FILTER
                };
                // ShowDialog returns a nullable bool, so both a cancelled dialog (false) and a
                // null result skip the export.
                if (true == dialog.ShowDialog())
                {
                    var pwin = new ProgressView();
                    pwin.SetMessage(LAN.EXPORTING);
                    pwin.Owner = Application.Current.MainWindow;
                    // Show is modeless, so the main window would still take clicks; the next line
                    // switches its hit testing off for the length of the export.
                    pwin.Show();
                    Application.Current.MainWindow.IsHitTestVisible = false;
                    try
                    {
                        await CsvExporter.ExportToFile(dialog.FileName, exportInTimeAscendingOrder, _chartData.DataSeriesList, _chartData.CurrentCycle);
                    }
                    finally
                    {
                        // Runs even when the export throws, so the progress window always closes
                        // and the main window is clickable again before the outer catch shows its
                        // message.
                        pwin.Close();
                        Application.Current.MainWindow.IsHitTestVisible = true;
                    }
                }
            }
            catch (FileAccessException ex)
            {
                // FileAccessException is caught before the general handler so that save failures
                // get their own message.
                KMessageBox.Show(WindowLocator.MainWindow, LAN.UNABLE_TO_SAVE_TO_THE_FILE);
                _logger.Error(ex.ToString());
            }
            catch (Exception ex)
            {
                // Any other failure shows a general message and then the full exception text in a
                // second box.
                KMessageBox.Show(WindowLocator.MainWindow, LAN.EXPORT_FAILED);
                KMessageBox.Show(WindowLocator.MainWindow, ex.ToString());
                _logger.Error(ex.ToString());
            }
        }
    }
}
