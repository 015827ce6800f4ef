using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.ChartControls.CamChart;
using RennoLix.KINGSTAR.TuningCore;
using KsLanguage;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace KsTuning {
    /// <summary>
    /// CamEditor.xaml 的交互逻辑
    /// </summary>
    public partial class CamEditor : UserControl {
        #region Member variables and properties
        IChartPointRepository _pointRepo;
        /// <summary>
        /// Cast on every access, so it is null whenever DataContext is null, as after the hide
        /// handler below clears it.
        /// </summary>
        private CamEditorVM VM => (CamEditorVM)DataContext;
        /// <summary>
        /// Row index captured in grid_BeginningEdit; it decides the master-value limits for that
        /// edit.
        /// </summary>
        private int _indexEditing = 0;
        private bool _isRemovingDataContext;

        public CamEditor() {
            InitializeComponent();

            IsVisibleChanged += (s, e) => {
                // When offline, hiding the editor detaches it from its view model. Handlers are
                // removed first because they dereference VM, which becomes null once DataContext
                // is cleared.
                if (Locator.Configuration.IsAxelOffline && !IsVisible) {
                    _pointRepo.PropertyChanged -= pointRepo_PropertyChanged;
                    VM.CamProfile.PropertyChanged -= updateCheckBoxes;
                    _isRemovingDataContext = true;
                    DataContext = null;
                    _isRemovingDataContext = false;
                }
            };
            // it is different to simply subscribe PropertyChanged event after View is onloaded(Reason:Boolean is.IndexProfile can/cannot be set )
            DataContextChanged += (s, e) => {
                // DataContextChanged also fires when DataContext is set to null; nothing to attach
                // then.
                if (VM is null) return;
                _pointRepo = VM.ChartPointRepository;
                // Remove before add, so assigning the same view model again does not subscribe
                // twice.
                _pointRepo.PropertyChanged -= pointRepo_PropertyChanged;
                _pointRepo.PropertyChanged += pointRepo_PropertyChanged;
                // Pushes the new profile's curve type and coordinate modes to the radio buttons at
                // once, not only on the next profile change.
                updateCheckBoxes(null, null);
                VM.CamProfile.PropertyChanged -= updateCheckBoxes;
                VM.CamProfile.PropertyChanged += updateCheckBoxes;
                //the last minute solution...
                SyncSelection_VM_to_UI();
            };
        }
        #endregion Member variables and properties

        #region Focus Special Controls
        private void updateCheckBoxes(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            rdoStraightLine.IsChecked = VM.CamProfile.IsStraightLine;
            rdoPoly5.IsChecked = !VM.CamProfile.IsStraightLine;
            updateMasterCoordinateFromVM();
            rdoSlaveAbsolute.IsChecked = VM.CamProfile.CamTablePositionMode.IsSlaveAbsolute;
            rdoSlaveRelative.IsChecked = !VM.CamProfile.CamTablePositionMode.IsSlaveAbsolute;
        }
        #endregion Focus Special Controls

        #region Grid Column Editing and Selection Changed
        private void grid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e) {
            var pp = (ITablePoint)e.Row.Item;
            _indexEditing = pp.Index;

            // In absolute mode the edited master value must stay between its neighbours. For X =
            // 0, 10, 20 and row 1 the range is 0..20; the first row has no lower bound and the
            // last row no upper bound.
            _pointRepo.PointEditingLimitationInfo.MaxMasterValue_ForAbsolutePosition = _indexEditing == _pointRepo.TablePoints.LastIndex() ? double.MaxValue : _pointRepo.TablePoints[_indexEditing + 1].X;
            _pointRepo.PointEditingLimitationInfo.MinMasterValue_ForAbsolutePosition = _indexEditing == 0 ? Double.MinValue : _pointRepo.TablePoints[_indexEditing - 1].X;
            // In relative mode only the first row may go below zero.
            _pointRepo.PointEditingLimitationInfo.MinMasterValue_ForRelativePosition = _indexEditing == 0 ? Double.MinValue : 0;
            _pointRepo.PointEditingLimitationInfo.IsMasterValueEditMinAllowed = _indexEditing == 0;
        }

        private void grid_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Runs after this event returns, so it reads the grid's selection once the change has
            // completed.
            this.Dispatcher.InvokeAsync(() => {
                SyncSelection_UI_to_VM();
            });
        }

        private void pointRepo_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            if (e.PropertyName == nameof(IChartPointRepository.SelectedPoints)) {
                SyncSelection_VM_to_UI();
            }
        }
        #endregion Grid Column Editing and Selection Changed

        #region Data Grid Selection

        /// <summary>
        /// Breaks the loop between the two sync methods: setting SelectedPoints raises
        /// PropertyChanged, and editing grid.SelectedItems raises SelectionChanged.
        /// </summary>
        bool _isSyncingSelection;
        private void SyncSelection_UI_to_VM() {
            // while the method is triggered by code, not by UI,
            if (_isSyncingSelection || _isRemovingDataContext) return;
            if (VM is null) return;
            _isSyncingSelection = true;
            _pointRepo.SelectedPoints = grid.SelectedItems.Cast<ITablePoint>().ToList();
            _isSyncingSelection = false;
        }

        //The method will be trigger twice when selected value (not DataGridAdds) has been changed. (1.In SyncSelection_UI_to_VM, 2.In pointRepo_PropertyChanged event handler)
        //However, the second triggering won’t trigger in deep as grid.SelectedItems point to the same objects.
        private void SyncSelection_VM_to_UI() {
            // while the method is triggered by UI, not code,
            if (_isSyncingSelection) return;
            _isSyncingSelection = true;
            // Rebuilt from scratch, so an empty SelectedPoints leaves nothing selected and nothing
            // scrolled.
            grid.SelectedItems.Clear();
            foreach (var c in _pointRepo.SelectedPoints)
                grid.SelectedItems.Add(c);
            if (grid.SelectedItems.Count > 0) grid.ScrollIntoView(grid.SelectedItems.LastObject());
            _isSyncingSelection = false;
        }
        #endregion Data Grid Selection

        #region CheckBox Logic

        //WorkAround for Issue: The Grid’s Row will not trigger EditBegin Event(Validation is invoke firstly, but selection should be in second once user press the key) or the value will be rounded.(SelectAll)

        // WorkAround for Issue: When User Enter Cell Editing State, press up down left right key, The Grid will start editing another cell. In ourcase, it is always the first Cell.
        private void DataGridCellTextBox_Loaded(object sender, RoutedEventArgs e) {
            // Focuses the editing TextBox as soon as it exists, so typed keys reach it rather than
            // the grid.
            if (sender is TextBox textBox) textBox.Focus();
        }

        private void DataGridCellTextBox_GotFocus(object sender, RoutedEventArgs e) {
            //The TextBox may be receive focus callback when it has entering edit mode.
            //Thus it is not necessary to check e.NOEW with IsEditing
            if (sender is TextBox textBox) textBox.SelectAll();
        }
        #endregion CheckBox Logic

        #region Law And PositionMode
        private void curveTypeCheckChanged(object sender, RoutedEventArgs e) {
            VM.CamProfile.IsStraightLine = rdoStraightLine.IsChecked == true;
        }

        private void masterAbsoluteCheckChanged(object sender, RoutedEventArgs e) {
            // Existing points are checked against the target mode before it is applied. On failure
            // the message depends on the target: absolute needs increasing values, relative needs
            // values above zero.
            if (!VM.ChartPointRepository.ValidMasterCoordinate(rdoMasterAbsolute.IsChecked.Value)) {
                if (rdoMasterAbsolute.IsChecked.Value) {
                    KMessageBox.Show(Locator.MainWindow, KsLanguage.LAN.OPERATION_FAILED + System.Environment.NewLine + System.Environment.NewLine + KsLanguage.LAN.VALUES_SHOULD_BE_INCREASING);
                } else {
                    KMessageBox.Show(Locator.MainWindow, KsLanguage.LAN.OPERATION_FAILED + System.Environment.NewLine + System.Environment.NewLine + KsLanguage.LAN.VALUES_SHOULD_LARGER_THAN_ZERO);
                }
                // The radio buttons are reset after the current Checked event finishes, back to
                // the mode the profile still holds.
                this.Dispatcher.InvokeAsync(() => {
                    updateMasterCoordinateFromVM();
                });
            } else {
                VM.CamProfile.CamTablePositionMode.IsMasterAbsolute = rdoMasterAbsolute.IsChecked == true;
                // The mode is changed first, because the points are rebuilt under whatever mode
                // the profile holds.
                ResetPoints();
            }
        }

        private void slaveAbsoluteCheckChanged(object sender, RoutedEventArgs e) {
            VM.CamProfile.CamTablePositionMode.IsSlaveAbsolute = rdoSlaveAbsolute.IsChecked == true;
            ResetPoints();
        }

        //ResetPoints(Inculding Default Points)
        private void ResetPoints() {
            // Values are copied into arrays before ResetPoints replaces TablePoints.
            var masterValues = VM.ChartPointRepository.TablePoints.Select(a => a.MasterValue).ToArray();
            var slaveValues = VM.ChartPointRepository.TablePoints.Select(a => a.SlaveValue).ToArray();
            VM.ChartPointRepository.ResetPoints(masterValues, slaveValues);
        }

        private void cbxCamObjectSelection_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (VM is null) return;
            VM.CamObjectRepository.SelectedCamObject = (CamObject)cbxCamObjectSelection.SelectedItem;
        }

        private void updateMasterCoordinateFromVM() {
            rdoMasterAbsolute.IsChecked = VM.CamProfile.CamTablePositionMode.IsMasterAbsolute;
            rdoMasterRelative.IsChecked = !VM.CamProfile.CamTablePositionMode.IsMasterAbsolute;
        }

        private void DeleteRow_Click(object sender, RoutedEventArgs e) {
            // If the row is to be deleted (edit cancel and box will be deleted), thus the row will be deleted unexpectedly as validation fault.
            grid.CancelEdit();
            grid.Items.Refresh();
        }
        #endregion Law And PositionMode
    }
}
