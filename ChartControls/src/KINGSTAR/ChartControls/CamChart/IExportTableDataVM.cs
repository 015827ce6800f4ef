/*
 * Exposes MVVM Light relay commands for exporting the table to CSV and importing it.
 */
namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    using GalaSoft.MvvmLight.Command;

    public interface IExportTableDataVM
    {
        RelayCommand ExportToCsvCommand { get; }

        RelayCommand ImportFromCsvCommand { get; }
    }
}
