/*
 * Code-behind for a control with two grids, Sm and Fmmu, whose buttons forward to the view model
 * in DataContext. Add buttons let the view model create the new row through DataGridHelper. Move
 * buttons reorder the selected rows in the view model's collection, then call its matching Sort
 * method.
 */
using System.Windows.Controls;
using RennoLix.KINGSTAR.AppCore;
using System.Windows;

namespace ESIImport
{
    public partial class AdvancedSettings : UserControl
    {
        public AdvancedSettings()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Read on each access; this is null when DataContext is unset or of another type, so every
        /// handler needs an AdvancedSettingsVM bound first.
        /// </summary>
        private AdvancedSettingsVM VM
        {
            get
            {
                return DataContext as AdvancedSettingsVM;
            }
        }

        #region Sm
        private void addSmBtn_Click(object sender, RoutedEventArgs e)
        {
            DataGridHelper.AddItemToGridBottom(smsGrid, _ =>
            {
                // The view model makes the item; the lambda's argument is ignored.
                VM.AddSm();
                return true;
            });
        }

        private void moveUpSmBtn_Click(object sender, RoutedEventArgs e)
        {
            ItemsMover<SmEditVM>.MoveSelectedItems(MoveDir.Up, smsGrid, VM.Sms);
            // Runs only after the move, so it sees the collection in its new order; the Fmmu
            // handlers use the same two steps.
            VM.SortSmsByEditVMs();
        }

        private void moveDownSmBtn_Click(object sender, RoutedEventArgs e)
        {
            ItemsMover<SmEditVM>.MoveSelectedItems(MoveDir.Down, smsGrid, VM.Sms);
            VM.SortSmsByEditVMs();
        }
        #endregion

        #region Fmmu
        private void addFmmuBtn_Click(object sender, RoutedEventArgs e)
        {
            DataGridHelper.AddItemToGridBottom(fmmuGrid, _ =>
            {
                VM.AddFmmu();
                return true;
            });
        }

        private void moveUpFmmuBtn_Click(object sender, RoutedEventArgs e)
        {
            ItemsMover<FmmuEditVM>.MoveSelectedItems(MoveDir.Up, fmmuGrid, VM.Fmmus);
            VM.SortFmmusByEditVMs();
        }

        private void moveDownFmmuBtn_Click(object sender, RoutedEventArgs e)
        {
            ItemsMover<FmmuEditVM>.MoveSelectedItems(MoveDir.Down, fmmuGrid, VM.Fmmus);
            VM.SortFmmusByEditVMs();
        }
        #endregion

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            MainSkin.RevertTextInput(sender);
        }
    }
}
