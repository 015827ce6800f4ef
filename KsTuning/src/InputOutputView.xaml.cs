/*
 * Code-behind for a WPF control that edits input and output variables in two data grids. It also
 * exposes an IsSettingsVisible flag that defaults to true. Cell edits and add-row clicks go
 * through DataGridHelper. Each add handler gives the helper a callback that sorts the matching
 * view-model list and then adds a variable to it.
 */
using KsTuning.Controls;
using RennoLix.KINGSTAR.AppCore;
using System.Windows;
using System.Windows.Controls;

namespace KsTuning
{
    public partial class InputOutputView : KUserControl
    {
        #region properties

        private InputOutputVM VM
        {
            get
            {
                // A direct cast, so a DataContext of any other type throws InvalidCastException
                // when VM is read.
                return (InputOutputVM)DataContext;
            }
        }

        #region IsSettingsVisibleProperty

        /// <summary>
        /// Registered separately from AxisIoView's property of the same name, with the same default
        /// of true.
        /// </summary>
        public static readonly DependencyProperty IsSettingsVisibleProperty = DependencyProperty.Register(
            "IsSettingsVisible", typeof(bool), typeof(InputOutputView),
                new FrameworkPropertyMetadata(true));

        public bool IsSettingsVisible
        {
            get { return (bool)GetValue(IsSettingsVisibleProperty); }
            set { SetValue(IsSettingsVisibleProperty, value); }
        }
        #endregion

        #endregion

        #region constructor

        public InputOutputView()
        {
            InitializeComponent();
        }

        #endregion

        #region event handlers

        private void DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // Hands the whole edit-ending event to DataGridHelper.
            DataGridHelper.CellEditEnding(e);
        }

        private void addInputVarBtn_Click(object sender, RoutedEventArgs e)
        {
            // The callback first applies the sort description that the helper passes to the view
            // model's input list, then adds a variable, and returns true to the helper.
            DataGridHelper.AddItemToGridBottom(inputVarsDataGrid, (sortDesc) =>
            {
                VM.SortInputVariables(sortDesc);
                VM.AddInputVariable();
                return true;
            });
        }

        private void addOutputVarBtn_Click(object sender, RoutedEventArgs e)
        {
            // Same sequence as the input button, but on the output grid and the output variable
            // list.
            DataGridHelper.AddItemToGridBottom(outputVarsDataGrid, (sortDesc) =>
            {
                VM.SortOutputVariables(sortDesc);
                VM.AddOutputVariable();
                return true;
            });
        }

        #endregion
    }
}
