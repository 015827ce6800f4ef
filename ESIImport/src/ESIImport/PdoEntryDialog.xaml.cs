/*
 * Lets the user pick a dictionary entry from either of two grids; each new selection is handed to
 * the view model's SetEntry, so the last one clicked wins. OK confirms with a true dialog result,
 * and the other button closes without one.
 */
using RennoLix.KINGSTAR.AppCore;
using System.Windows;
using System.Windows.Controls;

namespace ESIImport
{
  /// <summary>
  /// An entry dialog to select one (Pdo) dictionary entry from a master list or to search the dictionary.
  /// </summary>
  public partial class PdoEntryDialog : Window
  {
    public PdoEntryDialog()
    {
      this.InitializeComponent();
    }

    public PdoEntryDialogVM VM => (PdoEntryDialogVM)DataContext;

    private void Candidates_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // A cleared selection yields null, which is skipped so SetEntry is not called with null.
      if (candidatesGrid.SelectedItem == null)
        return;

      VM.SetEntry((PdoEntryVM)candidatesGrid.SelectedItem);
    }

    private void DicObjectsGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (dicObjectsGrid.SelectedItem == null)
        return;

      VM.SetEntry((PdoEntryVM)dicObjectsGrid.SelectedItem);
    }

    private void TextBox_LostFocus(object sender, RoutedEventArgs e)
    {
      MainSkin.RevertTextInput(sender);
    }

    private void OKButton_Click(object sender, RoutedEventArgs e)
    {
      DialogResult = true;
      Close();
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
      // DialogResult stays unset here, so the caller sees a cancel.
      Close();
    }
  }
}
