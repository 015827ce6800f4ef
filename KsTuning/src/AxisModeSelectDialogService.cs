/*
 * Runs the modal axis-mode dialogue with a view model built from container-resolved services, then
 * copies the view model's outcome into an AxisModeSelectionInfo.
 */
using System.Windows;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;
using Ookii.Dialogs.Wpf;

namespace KsTuning
{
    /// <summary>
    /// AxisMode and Resolution are filled from the view model even when the selection is canceled.
    /// </summary>
    public class AxisModeSelectionInfo
    {
        /// <summary>
        /// True if the user selection is canceled.
        /// </summary>
        public bool IsSelectionCanceled { get; set; }

        /// <summary>
        /// Selected mode of axis.
        /// </summary>
        public AxisMode AxisMode { get; set; }

        /// <summary>
        /// Resolution of axis user inputed.
        /// </summary>
        public uint? Resolution { get; set; }
    }

    public class AxisModeSelectDialogService : IAxisModeSelectDialogService
    {
        public AxisModeSelectionInfo ShowDialog(bool askForResolutionInput)
        {
            AxisModeSelectDialog dialog = new AxisModeSelectDialog();
            Locator.MainWindow.OwnWindow(dialog);

            // The modules, license store and OPC UA connection are resolved from the container on
            // every call.
            AxisModeSelectDialogVM vm = new AxisModeSelectDialogVM(
                askForResolutionInput,
                CompositionRoot.Ioc.GetInstance<IModules>(),
                CompositionRoot.Ioc.GetInstance<ILicenseStore>(),
                CompositionRoot.Ioc.GetInstance<IOpcUaConnection>()
                );

            dialog.DataContext = vm;

            // The ShowDialog result is ignored, and IsSelectionCanceled is simply the negation of
            // vm.IsOK.
            dialog.ShowDialog();

            return new AxisModeSelectionInfo
            {
                IsSelectionCanceled = !vm.IsOK,
                AxisMode = vm.AxisModeSelected,
                Resolution = vm.ResolutionInputVal
            };
        }
    }
}
