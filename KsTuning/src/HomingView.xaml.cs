using KsTuning.ViewModel;
using KsTuning.Controls;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
	/// <summary>
	/// Interaction logic for HomingView.xaml
	/// </summary>
	public partial class HomingView : KUserControl
    {
        #region Member Variable
        private bool _isHomingConfigMode;
        #endregion
        #region Constructor
        public HomingView()
        {
            InitializeComponent();
        }
        #endregion
        #region Public Properties
        /// <summary>
        /// When true, all GUI element related to homing paramter will be hidden such as the member 'homingActionParametersGrid'. But it still shows that GUI for homing action, but ONLY those editable field for users.
        /// </summary>
        public bool IsHomingConfigMode
        {
            get { return _isHomingConfigMode; }
            // The setter only ever collapses the parameters grid; setting false throws, so config
            // mode cannot be turned off once on.
            set
            {
                if (value)
                {
                    _isHomingConfigMode = value;
                    homingActionParametersGrid.Visibility = _isHomingConfigMode ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
                }
                else
                {
                    throw new System.NotSupportedException("The default value of this property is false. You don't need to set it to false.");
                }
            }
        }

        /// <summary>
        /// Null when the DataContext is not a HomingVM, and the handlers below then throw.
        /// </summary>
        public HomingVM VM
        {
            get { return this.DataContext as HomingVM; }
        }
        #endregion

        #region Event Handling
        private void btnEditHomeSwitch_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Passes the current home-switch input so the dialog can start from it.
            EditSensor(VM.HomingUI.HomeSwitch.GetSensorInfo());
        }
        #endregion

        /// <summary>
        /// Opens the digital-input picker modally, owned by the main window, and writes the choice
        /// back only when the user confirms.
        /// </summary>
        void EditSensor(SensorInfo? targetSensor)
        {
            var selectDIWin = new SelectDigitalInput();
            Locator.MainWindow.OwnWindow(selectDIWin);
            var selectDIVM = new SelectDigitalInputVM(Locator.Modules, Locator.SubsystemConfig, targetSensor);
            selectDIWin.DataContext = selectDIVM;
            var result = selectDIWin.ShowDialog();

            #region Support canceling dialog
            // ShowDialog returns false or null on cancel; only true applies the selection.
            if (result == true)
            {
                // The module setting and the switch are always enabled here, and the existing
                // invert value is kept rather than taken from the dialog.
                VM.HomingUI.HomeSwitch.UpdateConfigValues(
                    type: selectDIVM.SelectedConfig.ModuleType,
                    index: selectDIVM.SelectedConfig.Index.ConfigValue,
                    isModuleSettingExist: true,
                    bitOffset: selectDIVM.OffsetInputVal.Value,
                    enabled: true,
                    invert: VM.HomingUI.HomeSwitch.Invert.ConfigValue);
            }
            #endregion
        }

        private void btnViewHelp_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            HtmlViewer.OpenHtmlPage(DocumentLinks.Concepts_Homing, DocumentLinks.MOTION_RUNTIME_HELP_HOME_PAGE, Locator.KMessageBoxService);
        }
    }
}
