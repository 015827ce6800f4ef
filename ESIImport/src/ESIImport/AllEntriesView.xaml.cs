using RennoLix.KINGSTAR.AppCore;
using System.Windows;
using System.Windows.Controls;

namespace ESIImport
{
  /// <summary>
  /// A control to manage all entry objects which belong to a PDO.
  /// </summary>
  public partial class AllEntriesView : UserControl
  {
    public AllEntriesView()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Uses "as", so VM is null until an AllEntriesVM is set as DataContext and the handlers would
    /// then throw.
    /// </summary>
    private AllEntriesVM VM => DataContext as AllEntriesVM;

    /// <summary>
    /// Event handler for a click on a button to add a new entry to the list.
    /// </summary>
    private void addBtn_Click(object sender, RoutedEventArgs e)
    {
      // The new row is added only when AddEntry reports False (not cancelled), so a cancelled add leaves the
      // grid unchanged.
      DataGridHelper.AddItemToGridBottom(intCmdGrid, delegate { return VM.AddEntry() == CancelAction.False; });
    }

    /// <summary>
    /// Event handler for a click on a button to move the selected entries one row up in the list.
    /// </summary>
    private void moveUpBtn_Click(object sender, RoutedEventArgs e)
    {
      // Moving only reorders EntryEditVMs, so the applied entries must be re-sorted afterwards to
      // match the visible order.
      ItemsMover<EntryEditVM>.MoveSelectedItems(MoveDir.Up, intCmdGrid, VM.EntryEditVMs);

      VM.SortAppliedEntriesByEditVMs();
    }

    /// <summary>
    /// Event handler for a click on a button to move the selected entries one row down in the list.
    /// </summary>
    private void moveDownBtn_Click(object sender, RoutedEventArgs e)
    {
      ItemsMover<EntryEditVM>.MoveSelectedItems(MoveDir.Down, intCmdGrid, VM.EntryEditVMs);

      VM.SortAppliedEntriesByEditVMs();
    }

    private void TextBox_LostFocus(object sender, RoutedEventArgs e)
    {
      MainSkin.RevertTextInput(sender);
    }
  }
}
