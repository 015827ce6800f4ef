/*
 * Links a DataGrid-based view to its UserMatchingVM: selections in the pair grid and the unused
 * grid become selection lists on the view model, and the move buttons hand a MoveInfo snapshot to
 * DeviceInPairsGridMover. Cell edits are committed through DataGridHelper.
 */
using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;
using KsLanguage;
using MvvmValidation;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace KsTuning
{
    /// <summary>
    /// UserMatching.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class UserMatching : UserControl
    {
        public UserMatching()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Casts DataContext on every access, so a UserMatchingVM must be set as DataContext before
        /// any handler below runs.
        /// </summary>
        private UserMatchingVM VM
        {
            get
            {
                return (UserMatchingVM)DataContext;
            }
        }

        private void DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            DataGridHelper.CellEditEnding(e);
        }

        private void pairGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            // Only cells in the saved-slave column count, and each call builds a new list, so the
            // view model setter always sees a new reference and re-raises RemoveSavedCommand.
            VM.SelectedPairsForSaved = pairGrid.SelectedCells.Where(a => a.Column == savedSlaveColumn).Select(a => (PairBase<DevSlave>)a.Item).ToList();
        }

        private void grid_unusedVar_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Cells whose row item is not a DevSlave are skipped, so only real pool entries reach
            // AddSavedCommand.
            VM.SelectedUnusedSavedList = grid_unusedVar.SelectedCells.Where(a => a.Item is DevSlave).Select(a => a.Item as DevSlave).ToList();
        }

        private void moveUpVariableBtn_Click(object sender, RoutedEventArgs e)
        {
            DeviceInPairsGridMover<DevSlave>.MoveSlaveBetweenPairs(MoveDir.Up, MoveSlaveType.Saved, getMoveInfo());
        }

        private void moveDownVariableBtn_Click(object sender, RoutedEventArgs e)
        {
            DeviceInPairsGridMover<DevSlave>.MoveSlaveBetweenPairs(MoveDir.Down, MoveSlaveType.Saved, getMoveInfo());
        }

        /// <summary>
        /// Built on every click so it carries the current EndIndex and selection; found-side fields
        /// are null and startIndex is 0, so only saved slaves in pairs 0..EndIndex are moved.
        /// </summary>
        private DeviceInPairsGridMover<DevSlave>.MoveInfo getMoveInfo()
        {
            return new DeviceInPairsGridMover<DevSlave>.MoveInfo()
            {
                foundSlaveColumn = null,
                savedSlaveColumn = savedSlaveColumn,
                pairGrid = pairGrid,
                startIndex = 0,
                endIndex = VM.EndIndex,
                selectedPairsForFound = null,
                selectedPairsForSaved = VM.SelectedPairsForSaved,
                slavePairsInUse = VM.SlavePairsInUse,
            };
        }
    }
}
