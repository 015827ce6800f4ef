/*
 * Window code-behind for the Y axes editor. It creates its own YAxesEditorVM over the chart view
 * model, closes on OK, and forwards drag-leave from the list box so the empty-list highlight is
 * cleared.
 */
using System.Windows;
using System.Windows.Controls;
using RennoLix.KINGSTAR.AppCore;
using GongSolutions.Wpf.DragDrop;
using SciChart.Charting.Visuals.Axes;

namespace RennoLix.KINGSTAR.Scope
{
    public partial class YAxesEditor : Window
    {
        public YAxesEditor()
        {
            InitializeComponent();

            DataContext = new YAxesEditorVM(Locator.SciChartVM);
        }

        private YAxesEditorVM VM
        {
            get { return DataContext as YAxesEditorVM; }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ListBox_DragLeave(object sender, DragEventArgs e)
        {
            // Clears both empty-list highlight flags once the drag leaves the list.
            VM.DragLeaved();
        }
    }
}
