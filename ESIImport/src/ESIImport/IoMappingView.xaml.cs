/*
 * Opens modal dialogs from this control's buttons, reading its data from the DataContext as an
 * IoMappingVM. The public static helper picks an output or input entries window from the PDO
 * direction and shows it over a given owner, so other callers can reuse it.
 */
using Ookii.Dialogs.Wpf;
using System.Windows;
using System.Windows.Controls;

namespace ESIImport
{
    /// <summary>
    /// Interaction logic for IoMappingView.xaml
    /// </summary>
    public partial class IoMappingView : UserControl
    {
        public IoMappingView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Re-evaluated on every access, so it always reflects the current DataContext.
        /// </summary>
        private IoMappingVM VM => DataContext as IoMappingVM;

        private void SetAvailableButton_Click(object sender, RoutedEventArgs e)
        {
            ShowAvailableEntriesWindow(VM.AvailableEntriesVMCreator, Window.GetWindow(this));
        }

        public static void ShowAvailableEntriesWindow(AvailableEntriesVMCreator vmCreator, Window window)
        {
            Window mappingWindow;
            // Tx opens the output window; every other direction opens the input window.
            if (vmCreator.PdoDir == ESIBase.PdoDir.Tx)
            {
                mappingWindow = new OutputAvailableEntriesWindow();
            }
            else
            {
                mappingWindow = new InputAvailableEntriesWindow();
            }
            // Each opening gets a new view model, assigned before ShowDialog so bindings see it.
            mappingWindow.DataContext = vmCreator.CreateSetAvailableVM();
            mappingWindow.Owner = window;
            mappingWindow.ShowDialog();
        }

        private void AdvancedPdoSettingsButton_Click(object sender, RoutedEventArgs e)
        {
            AdvancedPdoSettingsDialog dialog = new AdvancedPdoSettingsDialog();
            dialog.DataContext = new AdvancedPdoSettingsVM(VM.ProcessData, VM.PdoDir);
            // Owned by the application's main window, unlike the entries window, which uses the
            // window hosting this control.
            dialog.Owner = Application.Current.MainWindow;
            dialog.ShowDialog();
        }
    }
}
