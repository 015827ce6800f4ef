/*
 * Code-behind for a WPF control that pairs found bus slaves with saved ones. The constructor binds
 * the control to the locator's MatchingVM and gives the embedded auto-matching control its own
 * view model built from three locator view models. Grid selection handlers copy the selected cells
 * into lists on the view model. The move buttons hand those lists, the index range and the grid
 * columns to DeviceInPairsGridMover, so a move acts on the latest selection the handlers stored.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace KsTuning.RennoTo
{
    /// <summary>
    /// Matching.xaml.cs の相互作用ロジック
    /// </summary>
    public partial class Matching : UserControl
    {
        /// <summary>
        /// Casts the current DataContext on each access rather than caching it, so handlers always
        /// reach whatever view model is bound now.
        /// </summary>
        private MatchingVM VM { get { return (MatchingVM)this.DataContext; } }

        public Matching()
        {
            InitializeComponent();

            DataContext = RennoToLocator.MatchingVM;
            // Setting this child's DataContext explicitly stops it from inheriting MatchingVM from
            // the parent.
            autoMatchingControl.DataContext = new BusAutoMatchingVM(RennoToLocator.AddSlaveWizardVM, RennoToLocator.ScanBusVM, RennoToLocator.MatchingVM);
            IsVisibleChanged += (s, e) =>
            {
                // IsVisibleChanged fires on hide as well as show; checking IsVisible limits
                // OnEntering to becoming visible, and only while the wizard reports the matching
                // step as visible.
                if (IsVisible && RennoToLocator.AddSlaveWizardVM.IsMatchingVisible)
                {
                    VM.OnEntering();
                }
            };
        }


        private void DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // Cell-edit commit handling is shared through DataGridHelper instead of living in this
            // control.
            DataGridHelper.CellEditEnding(e);
        }

        private void IndexRange_KeyUp(object sender, KeyEventArgs e)
        {
            // On key-up, the PropertyChanged binding has already pushed the typed text to the
            // range inputs; Enter applies them as the Apply button does, once both are valid.
            if (e.Key == Key.Return && VM.IsApplyIndexEnabled)
            {
                VM.ApplyIndexCommand.Execute(null);
            }
        }




        #region 対ペイヤーグリッド 左右選択リストへのバインド
        private void pairGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            // Selection is per cell, so a pair lands in a list only through its cell in that
            // column. Selecting the found cell of two rows gives two found pairs and an empty
            // saved list; selecting both cells of a row puts it in both lists.
            VM.SelectedPairsForFound = pairGrid.SelectedCells
                .Where(a => a.Column == foundSlaveColumn)
                .Select(a => (PairBase<BusSlave>)a.Item).ToList();

            VM.SelectedPairsForSaved = pairGrid.SelectedCells
                .Where(a => a.Column == savedSlaveColumn)
                .Select(a => (PairBase<BusSlave>)a.Item).ToList();
        }
        #endregion


        #region Found/Saved撤廃デバイスグリッド選択時処理

        private void grid_unusedConnected_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The type filter drops cells whose item is not a BusSlave, so the cast below cannot
            // throw.
            VM.SelectedUnusedFoundList = grid_unusedConnected.SelectedCells
                .Where(a => a.Item is BusSlave)
                .Select(a => (BusSlave)a.Item).ToList();
        }

        private void grid_unusedVar_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            VM.SelectedUnusedSavedList = grid_unusedVar.SelectedCells
                .Where(a => a.Item is BusSlave)
                .Select(a => (BusSlave)a.Item).ToList();
        }
        #endregion




        #region 上下移動ボタンイベント

        private void moveUpConnectedBtn_Click(object sender, RoutedEventArgs e)
        {
            DeviceInPairsGridMover<BusSlave>.MoveSlaveBetweenPairs(MoveDir.Up, MoveSlaveType.Found, getMoveInfo());
        }

        private void moveDownConnectedBtn_Click(object sender, RoutedEventArgs e)
        {
            DeviceInPairsGridMover<BusSlave>.MoveSlaveBetweenPairs(MoveDir.Down, MoveSlaveType.Found, getMoveInfo());
        }

        private void moveUpVariableBtn_Click(object sender, RoutedEventArgs e)
        {
            DeviceInPairsGridMover<BusSlave>.MoveSlaveBetweenPairs(MoveDir.Up, MoveSlaveType.Saved, getMoveInfo());
        }

        private void moveDownVariableBtn_Click(object sender, RoutedEventArgs e)
        {
            DeviceInPairsGridMover<BusSlave>.MoveSlaveBetweenPairs(MoveDir.Down, MoveSlaveType.Saved, getMoveInfo());
        }


        private DeviceInPairsGridMover<BusSlave>.MoveInfo getMoveInfo()
        {
            // Built fresh on every click, so the mover sees the index range and selections as they
            // are at that moment.
            return new DeviceInPairsGridMover<BusSlave>.MoveInfo()
            {
                foundSlaveColumn = foundSlaveColumn,
                savedSlaveColumn = savedSlaveColumn,
                pairGrid = pairGrid,
                startIndex = VM.StartIndex,
                endIndex = VM.EndIndex,
                selectedPairsForFound = VM.SelectedPairsForFound,
                selectedPairsForSaved = VM.SelectedPairsForSaved,
                slavePairsInUse = VM.SlavePairsInUse
            };
        }
        #endregion
    }
}
