/*
 * Lets the user pick import items from a searchable, sorted list, queue them in a second list, and
 * then accept the dialog. MasterList holds the items that are not queued. ApplyFilter rebuilds
 * ImportFileList from MasterList by text match and sort order. The move commands take items out of
 * MasterList and put them into ItemsToBeImported, or the other way round, and keep the queue
 * sorted after each move. Accepting sets DialogResult to true. On the first load in a process with
 * the app's auto-load option set, every listed item is moved and the dialog is accepted without
 * user input.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using ESIBase;

#pragma warning disable 108

namespace ESIImport
{
   public partial class ESIImportDialog : Window, INotifyPropertyChanged
   {
      private bool _dontPromptForverwrite;
      /// <summary>
      /// Static, so the flag is shared by every instance of the dialog; the auto-load in
      /// Window_Loaded runs at most once per process, not once per dialog.
      /// </summary>
      private static bool _autoLoaded;
      public ESIImportDialog()
      {
         InitializeComponent();
         // The window is its own binding source, so bindings without an explicit source resolve
         // against properties such as MasterList and Filter.
         DataContext = this;
      }

      /// <summary>
      /// Collection of all ESI information, list of ESIs
      /// </summary>
      private TrulyObservableCollection<ImportItem> _masterList = new TrulyObservableCollection<ImportItem>();
      /// <summary>
      /// ApplyFilter reads this collection, so items missing from it can never show in the browse
      /// list whatever the filter is.
      /// </summary>
      public TrulyObservableCollection<ImportItem> MasterList
      {
         get { return _masterList; }
         set
         {
            if (Equals(_masterList, value)) return;
            _masterList = value;
            OnNotifyPropertyChanged(nameof(MasterList));
         }
      }

      /// <summary>
      /// The list of ESI items that may be imported
      /// </summary>
      private ObservableCollection<ImportItem> _importFileList = new ObservableCollection<ImportItem>();
      /// <summary>
      /// ApplyFilter clears and refills this collection, so any direct edit is lost the next time
      /// the filter is applied.
      /// </summary>
      public ObservableCollection<ImportItem> ImportFileList
      {
         get { return _importFileList; }
         set
         {
            if (Equals(_importFileList, value)) return;
            _importFileList = value;
            OnNotifyPropertyChanged(nameof(ImportFileList));
         }
      }

      /// <summary>
      /// The list of items that appear good to import
      /// </summary>
      private ObservableCollection<ImportItem> _addFileList = new ObservableCollection<ImportItem>();
      /// <summary>
      /// Kept sorted by the move-to-import commands; Add_CanExecute needs it to hold at least one
      /// item.
      /// </summary>
      public ObservableCollection<ImportItem> ItemsToBeImported
      {
         get { return _addFileList; }
         set
         {
            if (Equals(ItemsToBeImported, value)) return;
            _addFileList = value;
            OnNotifyPropertyChanged(nameof(ItemsToBeImported));
         }
      }

      private string _filter = "";
      public string Filter
      {
         get { return _filter; }
         set
         {
            // The comparison is ordinal, so a change of case alone still counts as a change and
            // raises a notification.
            if (string.Equals(_filter, value, StringComparison.Ordinal)) return;
            _filter = value;
            OnNotifyPropertyChanged(nameof(Filter));
         }
      }

      public bool DontPromptForOverwrite
      {
         get { return _dontPromptForverwrite; }
         set
         {
            if (_dontPromptForverwrite == value) return;
            _dontPromptForverwrite = value;
            OnNotifyPropertyChanged(nameof(DontPromptForOverwrite));
         }
      }

      /// <summary>
      /// Apply the filter criteria to the ESI collection
      /// </summary>
      private void ApplyFilter()
      {
         // The same collection instance is cleared and refilled rather than replaced, so bindings
         // that hold it keep working.
         ImportFileList.Clear();
         var fil = new List<ImportItem>();
         // The filter is always re-read from the text box, so a value assigned to Filter just
         // before, for example by SearchTextSearch from its event args, is replaced by the box's
         // current text.
         Filter = SearchText.Text;
         if (string.IsNullOrWhiteSpace(_filter))
         {
            //if no filter is specified, get all devices
            foreach (var importItem in _masterList)
            {
               fil.Add(importItem);
            }
         }
         else
         {
            // The match is a case-insensitive substring test: the filter is trimmed and both sides
            // are lower-cased with the invariant culture, so " Slot " becomes "slot" and matches
            // "vendor (#x2)\r\nslot: card (#x10)".
            var lowerFilterText = _filter.ToLower(CultureInfo.InvariantCulture).Trim();
            foreach (var importItem in _masterList)
            {
               // ToString returns the item's tooltip text, so the filter can match the vendor
               // name, the product name, the word Device, Module or Slot, and hex IDs; "#x1A"
               // matches because both sides are lowered to "#x1a".
               if (importItem.ToString().ToLower(CultureInfo.InvariantCulture).Contains(lowerFilterText))
               {
                  fil.Add(importItem);
               }
            }
         }

         // Sorting uses ImportItem.CompareTo, which orders by vendor, then product, then revision.
         fil.Sort();
         foreach (var importItem in fil)
         {
            ImportFileList.Add(importItem);
         }
      }

      #region IPropertyNotifier

      [field: NonSerialized]
      public event PropertyChangedEventHandler PropertyChanged;

      ///<summary>
      /// Notifies the control (and other controls bound to this) that a property value has changed
      ///</summary>
      ///<param name="propertyName">The name of the property that has been changed</param>
      protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
      {
         PropertyChangedEventHandler handler = PropertyChanged;
         if (handler != null)
         {
            handler(this, new PropertyChangedEventArgs(propertyName));
         }
      }
      #endregion

      private void Window_Loaded(object sender, RoutedEventArgs e)
      {
         ApplyFilter();
         if ((Application.Current as App).AutoLoadAtStartup && !_autoLoaded)
         {
            // The handlers ignore sender and args, so nulls are fine; CanExecute is skipped here,
            // so the dialog is accepted even if nothing was listed.
            MoveAllToImport_Executed(null, null);
            Add_Executed(null, null);
            _autoLoaded = true;
         }
      }

      #region Move To Import Command
      private void MoveToImport_Executed(object sender, ExecutedRoutedEventArgs e)
      {
         // The selection is copied first because removing items from the lists can change the
         // SelectedItems being enumerated.
         var moveItems = new List<ImportItem>();
         foreach (ImportItem importItem in FileList.SelectedItems)
         {
            moveItems.Add(importItem);
         }
         foreach (var moveItem in moveItems)
         {
            // Each item is removed from MasterList as well, so a later ApplyFilter does not bring
            // it back into the browse list.
            ImportFileList.Remove(moveItem);
            MasterList.Remove(moveItem);
         }
         //add items to be sure we are sorted
         foreach (var item in ItemsToBeImported)
         {
            moveItems.Add(item);
         }
         // Clearing and refilling keeps the same collection instance, and the Sort before it keeps
         // the merged queue in CompareTo order.
         ItemsToBeImported.Clear();
         moveItems.Sort();
         foreach (var item in moveItems)
         {
            ItemsToBeImported.Add(item);
         }
      }

      private void MoveToImport_CanExecute(object sender, CanExecuteRoutedEventArgs e)
      {
         e.CanExecute = FileList.SelectedItems.Count > 0;
      }
      #endregion

      #region Move All To Import Command
      private void MoveAllToImport_Executed(object sender, ExecutedRoutedEventArgs e)
      {
         var moveItems = new List<ImportItem>();
         // Only the items FileList currently holds are moved; entries of MasterList that are not
         // in it stay behind.
         foreach (ImportItem importItem in FileList.Items)
         {
            moveItems.Add(importItem);
         }
         foreach (var moveItem in moveItems)
         {
            ImportFileList.Remove(moveItem);
            MasterList.Remove(moveItem);
         }
         foreach (var item in ItemsToBeImported)
         {
            moveItems.Add(item);
         }
         ItemsToBeImported.Clear();
         moveItems.Sort();
         foreach (var item in moveItems)
         {
            ItemsToBeImported.Add(item);
         }
      }

      private void MoveAllToImport_CanExecute(object sender, CanExecuteRoutedEventArgs e)
      {
         e.CanExecute = FileList.Items.Count > 0;
      }
      #endregion

      #region Move To List Command
      private void MoveToList_Executed(object sender, ExecutedRoutedEventArgs e)
      {
         var moveItems = new List<ImportItem>();
         foreach (ImportItem item in ImportList.SelectedItems)
         {
            moveItems.Add(item);
         }
         foreach (var moveItem in moveItems)
         {
            ItemsToBeImported.Remove(moveItem);
            // Items are appended unsorted here; the ApplyFilter call below sorts them, and any
            // returned item that the current filter hides stays only in MasterList.
            MasterList.Add(moveItem);
         }
         ApplyFilter();
      }

      private void MoveToList_CanExecute(object sender, CanExecuteRoutedEventArgs e)
      {
         e.CanExecute = ImportList.SelectedItems.Count > 0;
      }
      #endregion

      #region Move All To List Command
      private void MoveAllToList_Executed(object sender, ExecutedRoutedEventArgs e)
      {
         var moveItems = new List<ImportItem>();
         foreach (ImportItem importItem in ImportList.Items)
         {
            moveItems.Add(importItem);
         }
         foreach (var moveItem in moveItems)
         {
            ItemsToBeImported.Remove(moveItem);
            MasterList.Add(moveItem);
         }

         ApplyFilter();
      }

      private void MoveAllToList_CanExecute(object sender, CanExecuteRoutedEventArgs e)
      {
         e.CanExecute = ImportList.Items.Count > 0;
      }
      #endregion

      #region Import Command
      private void Add_Executed(object sender, ExecutedRoutedEventArgs e)
      {
         // WPF allows DialogResult to be set only on a window opened with ShowDialog and throws
         // otherwise; the value true is what ShowDialog returns.
         DialogResult = true;

         Close();
      }

      private void Add_CanExecute(object sender, CanExecuteRoutedEventArgs e)
      {
         e.CanExecute = ItemsToBeImported.Count > 0;
      }
      #endregion

      private void Window_Closed(object sender, EventArgs e)
      {
         // Raises the owning window, if there is one, once this dialog has closed.
         if (Owner != null) Owner.BringToFront();
      }

      private void SearchTextSearch(object sender, RoutedEventArgs e)
      {
         // The event args must be a SearchEventArgs; ApplyFilter then takes the text from
         // SearchText again.
         var searchArgs = e as SearchEventArgs;
         Filter = searchArgs.SearchText;
         ApplyFilter();
      }
   }
}
