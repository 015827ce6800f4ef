/*
 * Code-behind for a WPF control that edits a module's SDO init commands, working on the SdoVM
 * taken from DataContext. Cell edits and adding rows go through DataGridHelper, and reordering
 * goes through ItemsMover. The grid's row load and unload events keep VM.VisibleSdoItems in step
 * with the rows the grid currently has.
 */
using KsTuning.Controls;
using System.Windows;
using System.Windows.Controls;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    /// <summary>
    /// SdoView.xaml 的交互逻辑
    /// </summary>
    public partial class SdoView : KUserControl
    {
        /// <summary>
        /// Defaults to true and registers no change callback.
        /// </summary>
        public static readonly DependencyProperty IsSettingsVisibleProperty
        = DependencyProperty.Register("IsSettingsVisible", typeof(bool), typeof(SdoView),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.None));

        public bool IsSettingsVisible
        {
            get { return (bool)GetValue(IsSettingsVisibleProperty); }
            set { SetValue(IsSettingsVisibleProperty, value); }
        }

        /// <summary>
        /// Yields null whenever DataContext is not an SdoVM.
        /// </summary>
        private SdoVM VM
        {
            get
            {
                return DataContext as SdoVM;
            }
        }

        public SdoView()
        {
            InitializeComponent();
        }

        private void DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            DataGridHelper.CellEditEnding(e);
        }

        private void addSdoVarBtn_Click(object sender, RoutedEventArgs e)
        {
            // The callback adds the variable through the view model and returns true to the
            // helper.
            DataGridHelper.AddItemToGridBottom(sdoInitCmdGrid, _ =>
            {
                VM.AddSdoVariable();
                return true;
            });
        }

        /// <summary>
        /// Differs from moveDownBtn_Click only in direction; both pass the grid and
        /// VM.ModuleConfig.SdoInitCommands to ItemsMover.
        /// </summary>
        private void moveUpBtn_Click(object sender, RoutedEventArgs e)
        {
            // 更新ISdoInitCommand顺序
            ItemsMover<ISdoInitCommand>.MoveSelectedItems(MoveDir.Up, sdoInitCmdGrid, VM.ModuleConfig.SdoInitCommands);
        }

        private void moveDownBtn_Click(object sender, RoutedEventArgs e)
        {
            // 更新ISdoInitCommand顺序
            ItemsMover<ISdoInitCommand>.MoveSelectedItems(MoveDir.Down, sdoInitCmdGrid, VM.ModuleConfig.SdoInitCommands);
        }

        private void DataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // Rows whose DataContext is not an SdoItem are skipped.
            var item = e.Row.DataContext as SdoItem;
            if (item is not null)
            {
                VM.VisibleSdoItems.Add(item);
            }
        }

        private void DataGrid_UnloadingRow(object sender, DataGridRowEventArgs e)
        {
            var item = e.Row.DataContext as SdoItem;
            // Unlike loading, removal is also skipped when VM is null.
            if (item is not null && VM is not null)
            {
                VM.VisibleSdoItems.Remove(item);
            }
        }
    }
}
