/*
 * Code-behind for a data grid of I/O variables. It hides the address column when no debugger is
 * attached and commits a pending cell edit whenever an IoVarTypeSelected message arrives. It also
 * keeps four optional columns visible or collapsed to match flags on the data context view model.
 */
using KsTuning.Controls;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;
using System.Windows;
using System.Windows.Controls;

namespace KsTuning.RennoTo
{
    // Interaction logic for IoVarListView.xaml
    public partial class IoVarListView : KUserControl
    {
        public IoVarListView()
        {
            InitializeComponent();

            if (!System.Diagnostics.Debugger.IsAttached) //Hide the Address column unless a debugger is attached
            {
                addressColumn.Visibility = Visibility.Collapsed;
            }

            // Registered with this control as recipient; committing makes the grid apply the edit
            // in progress once a type is chosen.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<IoVarTypeSelected>(this, (msg) =>
            {
                theGrid.CommitEdit();
            });

            // Column visibility is read in Loaded, when the view model from DataContext is
            // expected to be available.
            Loaded += (s, e) =>
            {
                updateColumnVisibility();
                // Every property change re-evaluates all four columns, not just the one that
                // changed.
                VM.PropertyChanged += (ss, ee) =>
                {
                    updateColumnVisibility();
                };
            };
        }

        void updateColumnVisibility()
        {
            arrayColumn.Visibility = VM.IsArrayColumnVisible ? Visibility.Visible : Visibility.Collapsed;
            bitOffsetColumn.Visibility = VM.IsBitOffsetColumnVisible ? Visibility.Visible : Visibility.Collapsed;
            byteOffsetColumn.Visibility = VM.IsByteOffsetColumnVisible ? Visibility.Visible : Visibility.Collapsed;
            bitRangeColumn.Visibility = VM.IsBitRangeColumnVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Null when DataContext is not an AfInputOutputVMBase.
        /// </summary>
        AfInputOutputVMBase VM { get { return this.DataContext as AfInputOutputVMBase; } }

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title",
                                                           typeof(string), typeof(IoVarListView),
                                                           new FrameworkPropertyMetadata());

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Edit-ending handling is delegated to DataGridHelper.
        /// </summary>
        private void DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            DataGridHelper.CellEditEnding(e);
        }
    }
}
