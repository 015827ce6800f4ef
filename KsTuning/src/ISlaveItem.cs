/*
 * Slave entry with a name, numeric Id, CategoryItem parent and observable revision list.
 */
using System.Collections.ObjectModel;

namespace KsTuning
{
  public interface ISlaveItem
  {
    CategoryItem Parent { get; }
    string Name { get; set; }
    uint Id { get; set; }
    ObservableCollection<RevisionItem> Revisions { get; set; }
  }
}
