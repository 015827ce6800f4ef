/*
 * Code-behind for the settings view bound to the shared settings view model: it runs validation on
 * load and listens to view model changes only while visible. When the view model reports that the
 * cycle time was just changed below 1000 and a previous value exists, it asks for confirmation
 * showing the new cycle time. On Cancel it queues a restore of the previous cycle time on the
 * dispatcher.
 */
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using KsTuning.ViewModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;

namespace KsTuning.View
{
    /// <summary>
    /// KingStarSettingsView.xaml 的交互逻辑
    /// </summary>
    public partial class KingStarSettingsView : Controls.KUserControl
    {
        public KingStarSettingsView()
        {
            InitializeComponent();
            if (!GalaSoft.MvvmLight.ViewModelBase.IsInDesignModeStatic)
            {
                this.DataContext = Locator.KingStarSettingsVM;
                this.IsVisibleChanged += HandleIsVisibleChanged;
            }
        }

        public KingStarSettingsVM VM { get { return this.DataContext as KingStarSettingsVM; } }

        /// <summary>
        /// Validation runs on every Loaded, so errors show each time the view is loaded.
        /// </summary>
        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!GalaSoft.MvvmLight.ViewModelBase.IsInDesignModeStatic)
            {
                (this.DataContext as ValidatableViewModelBase)?.Validate();
            }
        }

        /// <summary>
        /// Subscribing on show and unsubscribing on hide keeps a hidden view from raising the
        /// dialog and pairs each subscription with one removal.
        /// </summary>
        void HandleIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                VM.PropertyChanged += VM_PropertyChanged;
            }
            else
            {
                VM.PropertyChanged -= VM_PropertyChanged;
            }
        }

        private void VM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The flag must be both the changed property and currently true, so resetting it to
            // false raises no prompt.
            if (e.PropertyName == "IsCycleTimeJustChangedToBelow1000" && VM.IsCycleTimeJustChangedToBelow1000)
            {
                if (VM.PreviousSelectedCycleTime.HasValue)
                {
                    // With no previous value there is nothing to go back to, so no prompt appears.
                    // The restore is queued with InvokeAsync so it runs after the current change
                    // notification finishes instead of setting the property inside it.
                    if (KMessageBox.Show(Locator.MainWindow, string.Format(LAN.CYCLE_BELOW_1000_NEED_PRO_CHANGE_CONFIRM, (int)VM.SelectedCycleTime), MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                    {
                        // 撤销修改
                        Application.Current.Dispatcher.InvokeAsync(() => VM.SelectedCycleTime = VM.PreviousSelectedCycleTime.Value);
                    }
                }
            }
        }
    }
}
