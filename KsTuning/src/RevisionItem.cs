/*
 * Describes one revision of a device: its revision id, an optional resolution and an axis count.
 * Vendor and product ids are read through the parent chain rather than stored. VendorId walks from
 * revision to device to category to vendor, so every link must be non-null when it is read.
 */
namespace KsTuning
{
  using System;

  using GalaSoft.MvvmLight;

  public sealed class RevisionItem : ViewModelBase
  {
    private DeviceItem parent;

    /// <summary>
    /// RevisionId
    /// </summary>
    private uint revisionId;

    /// <summary>
    /// Resolution
    /// </summary>
    private uint? resolution;

    /// <summary>
    /// AxisCount
    /// </summary>
    private int axisCount;

    public RevisionItem(DeviceItem parent)
    {
      this.Parent = parent;
    }

    public DeviceItem Parent
    {
      get { return this.parent; }
      // VendorId and ProductId are computed from the parent, so changing it raises their
      // notifications along with Parent's own.
      private set
      {
        if (Equals(this.parent, value))
        {
          return;
        }
        this.parent = value;
        this.RaisePropertyChanged(nameof(VendorId));
        this.RaisePropertyChanged(nameof(this.ProductId));
        this.RaisePropertyChanged(nameof(this.Parent));
      }
    }

    public uint VendorId
    {
      // Throws a NullReferenceException if the device, its category or the category's vendor is
      // null.
      get { return this.Parent.Parent.Parent.VendorId; }
    }
    public uint ProductId
    {
      get { return this.Parent.Id; }
    }

    public uint RevisionId
    {
      get
      {
        return this.revisionId;
      }

      set
      {
        if (this.revisionId == value)
        {
          return;
        }

        this.revisionId = value;
        this.RaisePropertyChanged(nameof(this.RevisionId));
      }
    }

    public uint? Resolution
    {
      get
      {
        return this.resolution;
      }

      set
      {
        // Nullable.Equals counts two nulls as equal and a null against any number as different, so
        // clearing a set value notifies.
        if (Nullable.Equals(this.resolution, value))
        {
          return;
        }

        this.resolution = value;
        this.RaisePropertyChanged(nameof(this.Resolution));
      }
    }

    public int AxisCount
    {
      get
      {
        return this.axisCount;
      }

      set
      {
        if (this.axisCount == value)
        {
          return;
        }

        this.axisCount = value;
        this.RaisePropertyChanged(nameof(this.AxisCount)); ;
      }
    }
  }
}
