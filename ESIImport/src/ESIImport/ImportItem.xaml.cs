/*
 * Represents one device, module or slot entry with its vendor and product IDs, names, images and
 * revision, and raises a change notification when any stored value changes. The kind is kept as an
 * int in ItemTypeProperty and decides how ToolTipText is worded. ToString returns that tooltip
 * text, which the import dialog uses for text filtering. CompareTo gives the sort order that both
 * dialog lists use, grouping first by vendor and then by product.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace ESIImport
{
   /// <summary>
   /// Interaction logic for ImportItem.xaml
   /// </summary>
   public partial class ImportItem : UserControl, System.ComponentModel.INotifyPropertyChanged, IComparable, IComparable<ImportItem>
   {
      /// <summary>
      /// Stored as an int in ItemTypeProperty; any value other than Module or Slot is worded as a
      /// device.
      /// </summary>
      public enum ItemTypes
      {
         Device = 1,
         Module = 2,
         Slot = 3,
      }

      private string _deviceImage;
      private uint _productId;
      private string _productName;
      private uint _revision;
      private uint _vendorId;
      private string _vendorImage;
      private string _vendorName;

      #region Dependency Properties

      #region ItemType
      /// <summary>
      /// Registered with type int rather than ItemTypes, so callers cast; the default of 1 makes an
      /// item a Device until it is set.
      /// </summary>
      public static readonly DependencyProperty ItemTypeProperty = DependencyProperty.Register("ItemType", typeof(int), typeof(ImportItem), new PropertyMetadata((int)ItemTypes.Device));

      public static int GetItemType(UIElement element)
      {
         return (int)element.GetValue(ItemTypeProperty);
      }
      public static void SetItemType(UIElement element, int val)
      {
         element.SetValue(ItemTypeProperty, val);
      }
      #endregion
      #endregion

      public ImportItem()
      {
         InitializeComponent();
         // The control is its own binding source, so its XAML binds directly to these properties.
         DataContext = this;
      }

      #region Properties
      public string DeviceImage
      {
         get { return _deviceImage; }
         set
         {
            if (string.Equals(_deviceImage, value, StringComparison.Ordinal)) return;
            _deviceImage = value;
            OnNotifyPropertyChanged();
         }
      }

      public string DisplayName
      {
         // For example, ProductName "Card" with Revision 18 gives "Card Rev (#x12)".
         get { return string.Format("{0} Rev (#x{1:X})", ProductName, Revision); }
      }

      public int ItemType
      {
         get { return GetItemType(this); }
         set
         {
            // The setter compares through the dependency property and notifies only on a real
            // change.
            if (ItemType == value) return;
            SetItemType(this, value);
            OnNotifyPropertyChanged();
         }
      }

      public uint ProductId
      {
         get { return _productId; }
         set
         {
            if (_productId == value) return;
            _productId = value;
            OnNotifyPropertyChanged();
         }
      }

      public string ProductName
      {
         get { return _productName; }
         set
         {
            if (string.Equals(_productName, value, StringComparison.Ordinal)) return;
            _productName = value;
            OnNotifyPropertyChanged();
         }
      }

      public uint Revision
      {
         get { return _revision; }
         set
         {
            if (_revision == value) return;
            _revision = value;
            OnNotifyPropertyChanged();
         }
      }

      public string ToolTipText
      {
         get
         {
            switch (ItemType)
            {
               case (int)ItemTypes.Module:
                  // For example, VendorName "V", VendorId 26, ProductName "P" and ProductId 255
                  // give "V (#x1A)\r\nModule: P (#xFF)"; only the device form adds the revision.
                  return string.Format("{0} (#x{1:X})\r\nModule: {2} (#x{3:X})", VendorName, VendorId, ProductName, ProductId);
               case (int)ItemTypes.Slot:
                  return string.Format("{0} (#x{1:X})\r\nSlot: {2} (#x{3:X})", VendorName, VendorId, ProductName, ProductId);
               default:
                  return string.Format("{0} (#x{1:X})\r\nDevice: {2} (#x{3:X}) Rev (#x{4:X})", VendorName, VendorId, ProductName, ProductId, Revision);
            }
         }
      }

      public uint VendorId
      {
         get { return _vendorId; }
         set
         {
            if (_vendorId == value) return;
            _vendorId = value;
            OnNotifyPropertyChanged();
         }
      }

      public string VendorImage
      {
         get { return _vendorImage; }
         set
         {
            if (string.Equals(_vendorImage, value, StringComparison.Ordinal)) return;
            _vendorImage = value;
            OnNotifyPropertyChanged();
         }
      }

      public string VendorName
      {
         get { return _vendorName; }
         set
         {
            if (string.Equals(_vendorName, value, StringComparison.Ordinal)) return;
            _vendorName = value;
            OnNotifyPropertyChanged();
         }
      }
      #endregion

      #region IPropertyNotifier
      [field: NonSerialized]
      public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

      ///<summary>
      /// Notifies the control (and other controls bound to this) that a property value has changed
      ///</summary>
      ///<param name="propertyName">The name of the property that has been changed</param>
      private void OnNotifyPropertyChanged([CallerMemberName] string propertyName = "")
      {
         if (PropertyChanged != null)
         {
            PropertyChanged.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
         }
      }
      #endregion

      #region IComparable
      public int CompareTo(object obj)
      {
         // A null argument or one that is not an ImportItem becomes null, which yields -1.
         return CompareTo(obj as ImportItem);
      }

      /// <summary>
      /// For the same vendor ID and the same product ID, items are ordered by revision. For the
      /// same vendor ID with different product IDs, they are ordered by product name, ignoring
      /// case, with the ID as tiebreak; so (3, "Coupler") comes before (1, "Terminal"). For
      /// different vendor IDs, they are ordered by vendor name, then by ID.
      /// </summary>
      public int CompareTo(ImportItem other)
      {
         // Kept as -1 when other is null, so this item orders before a null.
         var value = -1;
         if (other != null)
         {
            // compare vendor IDs
            value = VendorId.CompareTo(other.VendorId);
            if (value == 0)
            {
               // vendors are identical, compare device id's
               value = ProductId.CompareTo(other.ProductId);
               if (value == 0)
               {
                  //device IDs are identical, compare revisions
                  value = Revision.CompareTo(other.Revision);
               }
               else
               {
                  // compare by product names, if they are identical, compare devices by their IDs
                  value = string.Compare(ProductName, other.ProductName, System.StringComparison.CurrentCultureIgnoreCase);
                  if (value == 0)
                  {
                     return ProductId.CompareTo(other.ProductId);
                  }
               }
            }
            else
            {
               // vendors are not identical, compare vendor names,
               // if names are idential, compare vendor ids
               value = string.Compare(VendorName, other.VendorName);
               if (value == 0)
               {
                  return VendorId.CompareTo(other.VendorId);
               }
            }
         }
         return value;
      }
      #endregion

      #region Override
      public override string ToString()
      {
         // Returns the tooltip text, which the dialog's filter searches.
         return ToolTipText;
      }
      #endregion
   }
}
