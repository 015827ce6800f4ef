/*
 * Code-behind for a grid of SDO init commands bound to an SdoVM. It adds commands, and it moves
 * the selected ones up or down within ModuleConfig.SdoInitCommands while keeping them selected. It
 * also keeps VM.VisibleSdoItems matched to the SdoItem rows the grid loads and unloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using RennoLix.KINGSTAR.AppCore;
using KsTuning.Controls;

namespace KsTuning.View
{
    public partial class SdoView : KUserControl
    {
        public SdoView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Identifies the <see cref="P:KsTuning.View.SdoView.IsSettingsVisible"/> dependency property.
        /// </summary>
        /// <returns>
        /// The identifier for the <see cref="P:KsTuning.View.SdoView.IsSettingsVisible"/> dependency property.
        /// </returns>
        public static readonly DependencyProperty IsSettingsVisibleProperty = DependencyProperty.Register(
            "IsSettingsVisible", typeof (bool), typeof (SdoView),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.None));

        public bool IsSettingsVisible
        {
            get => (bool) this.GetValue(IsSettingsVisibleProperty);
            set => this.SetValue(IsSettingsVisibleProperty, value);
        }

        private SdoVM VM => this.DataContext as SdoVM;

        private void DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            DataGridHelper.CellEditEnding(e);
        }

        private void addSdoVarBtn_Click(object sender, RoutedEventArgs e)
        {
            // The helper's callback argument is ignored, because AddSdoVariable builds the new
            // command itself.
            DataGridHelper.AddItemToGridBottom(this.sdoInitCmdGrid, _ =>
            {
                this.VM.AddSdoVariable();
            });
        }

        private void moveUpBtn_Click(object sender, RoutedEventArgs e)
        {
            this.move(MoveDir.Up);
        }

        private void moveDownBtn_Click(object sender, RoutedEventArgs e)
        {
            this.move(MoveDir.Down);
        }

        /// <summary>
        /// Rejects the move when nothing is selected or the selection already touches an edge. This
        /// way ItemsMover never gets an Up move from index 0 or a Down move that includes the last
        /// command.
        /// </summary>
        private void move(MoveDir dir)
        {
            List<ISdoInitCommand> selectedItems = this.sdoInitCmdGrid.SelectedItems.Cast<ISdoInitCommand>().ToList();

            if (selectedItems.Count() == 0)
            {
                return;
            }

            if (dir == MoveDir.Up)
            {
                // Example: selected commands at indices 0 and 3 give minIdx 0, so an Up move does
                // nothing at all rather than moving only index 3.
                int minIdx = selectedItems.Min(d => d.GetCommandIndex());
                if (minIdx == 0)
                {
                    return;
                }
            }
            if (dir == MoveDir.Down)
            {
                if (selectedItems.Any(d => d.IsLastCommand))
                {
                    return;
                }
            }
            
            // The command indices, taken before the move, tell ItemsMover which entries in
            // SdoInitCommands to shift.
            var selectedIdxSet = new HashSet<int>(selectedItems.Select(d => d.GetCommandIndex()));

            ItemsMover<ISdoInitCommand>.Move(dir, 
                selectedIdxSet,
                this.VM.ModuleConfig.SdoInitCommands);
            
            // The same command objects, captured before the move, are selected again so the user
            // can repeat the move on them.
            this.sdoInitCmdGrid.SelectedItems.Clear();
            foreach (ISdoInitCommand item in selectedItems)
            {
                this.sdoInitCmdGrid.SelectedItems.Add(item);
            }
        }
        /// <summary>
        /// LoadingRow and UnloadingRow fire as the grid creates or discards row containers, so
        /// VisibleSdoItems tracks the SdoItems currently shown. Rows whose item is not an SdoItem
        /// are skipped.
        /// </summary>
        private void DataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            SdoItem element = e.Row.DataContext as SdoItem;
            if (element != null)
            {
                VM.VisibleSdoItems.Add(element);
            }
        }

        private void DataGrid_UnloadingRow(object sender, DataGridRowEventArgs e)
        {
            SdoItem element = e.Row.DataContext as SdoItem;
            if (element != null && VM != null)
            {
                VM.VisibleSdoItems.Remove(element);
            }
        }
    }
}
