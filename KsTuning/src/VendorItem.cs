/*
 * Builds the two upper levels of the device tree as bindable view models: a vendor holding
 * categories, and a category holding slave items that implement ISlaveItem, such as DeviceItem and
 * ModuleItem. Each category keeps a back link to its vendor, given once in the constructor, which
 * RevisionItem follows to read the vendor id. Setters ignore equal values and otherwise notify.
 * VendorItem.IsEmpty is computed on every read from the slave counts and is announced only when
 * the Categories collection itself is replaced.
 */
namespace KsTuning
{
  using System;
  using System.Collections.ObjectModel;
  using System.Linq;

  using GalaSoft.MvvmLight;

    public sealed class CategoryItem : ViewModelBase
  {
    private bool isDeviceCategory;

    private VendorItem parent;

    private string name;

    /// <summary>
    /// Holds devices and modules alike through ISlaveItem and starts empty.
    /// </summary>
    private ObservableCollection<ISlaveItem> slaves = new ObservableCollection<ISlaveItem>();

    /// <summary>
    /// Initializes a new instance of the <see cref="CategoryItem"/> class.
    /// </summary>
    /// <param name="parent">Vendor</param>
    /// <param name="name">Category名称</param>
    /// <param name="isDeviceCategory">是否为设备Category</param>
    public CategoryItem(VendorItem parent, string name, bool isDeviceCategory)
    {
      // Parent has a private setter, so the vendor link is fixed here, while Name and
      // IsDeviceCategory stay settable later.
      this.Parent = parent;
      this.Name = name;
      this.IsDeviceCategory = isDeviceCategory;
    }

    public bool IsDeviceCategory
    {
      get
      {
        return this.isDeviceCategory;
      }

      set
      {
        if (this.isDeviceCategory == value)
        {
          return;
        }

        this.isDeviceCategory = value;
        this.RaisePropertyChanged(nameof(this.IsDeviceCategory));
      }
    }

    public VendorItem Parent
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
    /// Category名称
    /// </summary>
    public string Name
    {
      get
      {
        return this.name;
      }

      set
      {
        if (String.Equals(this.name, value, StringComparison.Ordinal))
        {
          return;
        }

        this.name = value;
        this.RaisePropertyChanged(nameof(this.Name));
      }
    }

    public ObservableCollection<ISlaveItem> Slaves
    {
      get
      {
        return this.slaves;
      }

      set
      {
        // Reference comparison: only a new collection instance is notified, while items added in
        // place report through the collection's own events.
        if (Equals(this.slaves, value))
        {
          return;
        }

        this.slaves = value;
        this.RaisePropertyChanged(nameof(this.Slaves));
      }
    }
  }

  public sealed class VendorItem : ViewModelBase
  {
    private uint vendorId;

    private string name;

    private ObservableCollection<CategoryItem> categories = new ObservableCollection<CategoryItem>();

    public VendorItem(uint vendor, string name)
    {
      this.VendorId = vendor;
      this.Name = name;
    }
    public uint VendorId
    {
      get
      {
        return this.vendorId;
      }

      set
      {
        if (this.vendorId == value)
        {
          return;
        }

        this.vendorId = value;
        this.RaisePropertyChanged(nameof(this.VendorId));
      }
    }

    public string Name
    {
      get
      {
        return this.name;
      }

      set
      {
        if (String.Equals(this.name, value, StringComparison.Ordinal))
        {
          return;
        }

        this.name = value;
        this.RaisePropertyChanged(nameof(this.Name));
      }
    }

    public ObservableCollection<CategoryItem> Categories
    {
      get
      {
        return this.categories;
      }

      set
      {
        if (Equals(this.categories, value))
        {
          return;
        }

        this.categories = value;
        // Raised before Categories because IsEmpty is derived from the new collection's slave
        // counts.
        this.RaisePropertyChanged(nameof(this.IsEmpty));
        this.RaisePropertyChanged(nameof(this.Categories));
      }
    }

    public bool IsEmpty
    {
      get
      {
        // Sums the slave counts of all categories. With two categories holding 0 and 3 slaves, the
        // sum is 3, giving false; with no categories, the sum is 0, giving true.
        return this.Categories.Sum(a => a.Slaves.Count) == 0;
      }
    }
  }
}
