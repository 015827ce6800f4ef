/*
 * Code-behind for the connection settings view. Once loaded outside the designer, it attaches
 * Locator.ConnectionSettingsVM as the data context and listens to that model's property changes
 * only while the view is visible. When the cycle time drops from 1000 or more to below 1000, it
 * asks the user to confirm and, on Cancel, puts back the previous value.
 */
using KsTuning.Controls;
using RennoLix.KINGSTAR;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace KsTuning
{
    /// <summary>
    /// Interaction logic for KingStarSettingsView.xaml
    /// </summary>
    public partial class KingStarSettingsView : KUserControl
    {
        public KingStarSettingsView()
        {
            InitializeComponent();

            // The connection timeout is meaningless offline, so its panel is hidden; so is the console's row of
            // Connect, Connect-and-restore, Download and Upload, which cannot work inside LogicLab.
            if (AppConfig.IsAxelOffline)
            {
                ConnectionTimeoutPanel.Visibility = Visibility.Collapsed;
                ConnectionCommandsPanel.Visibility = Visibility.Collapsed;
            }

            // The data context stays null until Loaded, when the view model is attached.
            DataContext = null;
            Loaded += KingStarSettingsView_Loaded;
        }

        private void KingStarSettingsView_Loaded(object sender, RoutedEventArgs e)
        {
            if (!GalaSoft.MvvmLight.ViewModelBase.IsInDesignModeStatic)
            {
                DataContext = Locator.ConnectionSettingsVM;
                // Unsubscribing first keeps a handler from being attached twice when Loaded fires
                // again.
                IsVisibleChanged -= HandleIsVisibleChanged;
                IsVisibleChanged += HandleIsVisibleChanged;
                // The view may already be visible, so the listener is attached here as well.
                if (IsVisible)
                {
                    VM.PropertyChanged -= VM_PropertyChanged;
                    VM.PropertyChanged += VM_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Null when the data context is not a ConnectionSettingsVM.
        /// </summary>
        public ConnectionSettingsVM VM
        {
            get { return DataContext as ConnectionSettingsVM; }
        }

        /// <summary>
        /// Runs validation on a validatable data context, except in the designer.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!GalaSoft.MvvmLight.ViewModelBase.IsInDesignModeStatic)
            {
                (DataContext as ValidatableViewModel)?.Validate();
            }
        }

        private void HandleIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                VM.PropertyChanged -= VM_PropertyChanged;
                VM.PropertyChanged += VM_PropertyChanged;
            }
            else
            {
                VM.PropertyChanged -= VM_PropertyChanged;
            }
        }

        private void VM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(VM.IsCycleTimeJustChangedToBelow1000))
            {
                if (VM.IsCycleTimeJustChangedToBelow1000)
                {
                    // For example, with a previous value of 1000 and a new value of 500, the
                    // prompt shows 500, and Cancel schedules a reset to 1000.
                    if (VM.PreviousSelectedCycleTime != null)
                    {
                        var result = KMessageBox.Show(Locator.MainWindow,
                            string.Format(KsLanguage.LAN.CYCLE_BELOW_1000_NEED_PRO_CHANGE_CONFIRM, VM.CycleTimeInputVal),
                            MessageBoxButton.OKCancel);

                        if (result == MessageBoxResult.Cancel)
                        {
                            // The reset is deferred through the dispatcher because this handler
                            // runs inside the CycleTimeInput setter. Setting 1000 back over 500
                            // makes the flag false, so the prompt does not repeat.
                            Application.Current.Dispatcher.InvokeAsync(() =>
                            {
                                // The previous value is checked again because this callback runs
                                // later.
                                VM.CycleTimeInput = VM.PreviousSelectedCycleTime != null ? ((double) VM.PreviousSelectedCycleTime).ToPureDigits() : "";
                            });
                        }
                    }
                }
            }
        }
    }
}
