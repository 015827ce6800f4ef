/*
 * Code-behind for a control with two data grids, one for input variables and one for output
 * variables. Each add button passes its grid and a callback to DataGridHelper, and the
 * InputOutputVM creates the new entry. The end of a cell edit is also handed to DataGridHelper.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using RennoLix.KINGSTAR.AppCore;
using KsTuning.Controls;

namespace KsTuning.View
{
    public partial class InputOutputView : KUserControl
    {
        /// <summary>
        /// Identifies the <see cref="P:KsTuning.View.InputOutputView.IsSettingsVisible"/> dependency property.
        /// </summary>
        /// <returns>
        /// The identifier for the <see cref="P:KsTuning.View.InputOutputView.IsSettingsVisible"/> dependency property.
        /// </returns>
        public static readonly DependencyProperty IsSettingsVisibleProperty = DependencyProperty.Register(
            "IsSettingsVisible", typeof (bool), typeof (InputOutputView),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.None));

        public InputOutputView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Uses a direct cast, so DataContext must be an InputOutputVM whenever a handler reads it;
        /// any other type throws InvalidCastException.
        /// </summary>
        private InputOutputVM VM => (InputOutputVM) this.DataContext;

        public bool IsSettingsVisible
        {
            get => (bool) this.GetValue(IsSettingsVisibleProperty);
            set => this.SetValue(IsSettingsVisibleProperty, value);
        }

        private void DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            DataGridHelper.CellEditEnding(e);
        }

        /// <summary>
        /// The callback receives a sort description from the helper and passes it to
        /// AddInputVariable. The output button below does the same with AddOutputVariable.
        /// </summary>
        private void addInputVarBtn_Click(object sender, RoutedEventArgs e)
        {
            DataGridHelper.AddItemToGridBottom(this.inputVarsDataGrid, sortDesc =>
            {
                this.VM.AddInputVariable(sortDesc);
            });
        }

        private void addOutputVarBtn_Click(object sender, RoutedEventArgs e)
        {
            DataGridHelper.AddItemToGridBottom(this.outputVarsDataGrid, sortDesc =>
            {
                this.VM.AddOutputVariable(sortDesc);
            });
        }
    }
}
