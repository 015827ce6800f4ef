/*
 * Provides the bindable module counterpart of DeviceItem with the same shape: a category parent
 * set once through the constructor, a name, an id and a list of revisions. Each setter ignores
 * equal values and notifies otherwise. As an ISlaveItem, it can sit in a category's Slaves list
 * next to devices.
 */
namespace KsTuning
{
  using System;
  using System.Collections.ObjectModel;

  using GalaSoft.MvvmLight;

  /// <summary>
  /// ESI文件中的Slave 节点定义
  /// </summary>
  public sealed class ModuleItem : ViewModelBase, ISlaveItem
  {
    private CategoryItem parent;

    private string name;

    private uint id;

    private ObservableCollection<RevisionItem> revisions = new ObservableCollection<RevisionItem>();

    /// <summary>
    /// Initializes a new instance of the <see cref="ModuleItem"/> class.
    /// </summary>
    /// <param name="parent">父节点</param>
    public ModuleItem(CategoryItem parent)
    {
      // The setter is private, so the parent can only be given here. It raises a Parent
      // notification during construction, before any handler can be attached.
      this.Parent = parent;
    }

    public CategoryItem Parent
    {
      get
      {
        return this.parent;
      }

      private set
      {
        if (Equals(this.parent, value))
        {
          return;
        }

        this.parent = value;
        this.RaisePropertyChanged(nameof(this.Parent));
      }
    }

    /// <summary>
    /// Name
    /// </summary>
    public string Name
    {
      get
      {
        return this.name;
      }

      set
      {
        // Ordinal comparison: a change only in letter case still counts as a new name and is
        // notified.
        if (String.Equals(this.name, value, StringComparison.Ordinal))
        {
          return;
        }

        this.name = value;
        this.RaisePropertyChanged(nameof(this.Name));
      }
    }

    /// <summary>
    /// Id
    /// </summary>
    public uint Id
    {
      get
      {
        return this.id;
      }

      set
      {
        if (this.id == value)
        {
          return;
        }

        this.id = value;
        this.RaisePropertyChanged(nameof(this.Id));
      }
    }

    public ObservableCollection<RevisionItem> Revisions
    {
      get
      {
        return this.revisions;
      }

      set
      {
        // A reference check, so only a new collection instance is announced here.
        if (Equals(this.revisions, value))
        {
          return;
        }

        this.revisions = value;
        this.RaisePropertyChanged(nameof(this.Revisions));
      }
    }
  }
}
