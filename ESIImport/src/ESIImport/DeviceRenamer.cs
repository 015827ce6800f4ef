/*
 * Renames the device or module held in the current selection through a modal dialog, then applies
 * the new name to the import data and to the installed tree. The lazily built RenameCommand
 * chooses the target, and a device is chosen ahead of a module. A device rename updates the
 * selected device and every import-list device with the same vendor and product code. When a tree
 * item is selected, it also updates the device node's label and the tooltips of that node and its
 * revision children. A module rename updates the module and, when the selected tree item is a
 * module node, that node's label and tooltip.
 */
using ESIImport;
using RennoLix.KINGSTAR.AppCore;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Command;
using ESIParser;

namespace ESIImport
{
    public class DeviceRenamer
    {
        private readonly TreeBuilder _treeBuilder;
        private readonly Selection _selection;
        private readonly Dictionary<uint, string> _vendorNameDict;
        private readonly IImportListOwner _importListOwner;
        /// <summary>
        /// Created on the first read of RenameCommand and reused after that.
        /// </summary>
        private RelayCommand _renameCommand;

        public DeviceRenamer(TreeBuilder treeBuilder, Selection selection, Dictionary<uint, string> VendorNameDict, IImportListOwner importListOwner)
        {
            _treeBuilder = treeBuilder;
            _selection = selection;
            _vendorNameDict = VendorNameDict;
            _importListOwner = importListOwner;
        }

        /// <summary>
        /// Revisions of a device share its product code, so one dialog renames all of them. The
        /// tree step works whether the device node or one of its revision nodes is selected.
        /// </summary>
        private void RenameCurrentDevice()
        {
            var renameDialog = new RenameDevice
            {
                Owner = Application.Current.MainWindow,
                DeviceName = _selection.CurrentDevice.Name
            };
            bool? res = renameDialog.ShowDialog();
            if (res == true && res.Value)
            {
                _selection.CurrentDevice.Name = renameDialog.DeviceName; // rename the current device
                // Matches on product code only, so every revision under the current vendor gets
                // the new name, including the object renamed just above.
                _importListOwner.ImportList.Where(a => a.Vendor.Id == _selection.CurrentVendor) //locate the Vendor
                    .SelectMany(vendor => vendor.Devices) // locate the Devices
                    .Where(dev => dev.Type.ProductCode == _selection.CurrentDevice.Type.ProductCode) // locate its revisions
                    .ForEach(dev => { dev.Name = renameDialog.DeviceName; }); //rename all the revisions


                //rename the devices on Tree. if a tree has been built
                if (_treeBuilder.InstalledTreeView.SelectedItem is TreeViewItem selectedTreeItem)
                {
                    // The selected item's Tag is expected to be a TreeViewItemTag. Item types
                    // other than the two handled below leave the tree unchanged.
                    switch (((TreeViewItemTag)selectedTreeItem.Tag).ItemType)
                    {
                        case TreeViewItemType.DeviceItem:
                            var deviceControl = selectedTreeItem.Header as TreeViewUserControl;
                            // Label with the product code in uppercase hex: name "Coupler" and
                            // code 0x1A2B give "Coupler DeviceID: #x1A2B".
                            deviceControl.ItemName = string.Format("{0} DeviceID: #x{1:X}", _selection.CurrentDevice.Name,
                                _selection.CurrentDevice.Type.ProductCode);
                            // If the vendor Id has no entry, vendorName stays null, and the
                            // tooltip then starts with the bare space.
                            _vendorNameDict.TryGetValue(_selection.CurrentVendor, out var vendorName);
                            selectedTreeItem.ToolTip = vendorName + " " + deviceControl.ItemName;
                            foreach (var revision in selectedTreeItem.Items)
                            {
                                var treeViewItem = revision as TreeViewItem;
                                // Keeps the text after the last "Rev #" of the old tooltip as the
                                // revision: "Acme OldName Rev #3" splits into "Acme OldName " and
                                // "3", giving "Acme NewName Rev #3".
                                var words = treeViewItem.ToolTip.ToString().Split(new[] { "Rev #" }, System.StringSplitOptions.RemoveEmptyEntries);

                                treeViewItem.ToolTip = vendorName + " " + _selection.CurrentDevice.Name + " Rev #" + words.Last();
                            }
                            break;
                        case TreeViewItemType.DeviceRevItem:
                            // When a revision node is selected, its parent device node and all of
                            // that parent's revisions are relabelled, since they share one name.
                            if (selectedTreeItem.Parent is TreeViewItem parent)
                            {
                                var parentControl = parent.Header as TreeViewUserControl;
                                parentControl.ItemName = string.Format("{0} DeviceID: #x{1:X}",
                                    _selection.CurrentDevice.Name, _selection.CurrentDevice.Type.ProductCode);
                                _vendorNameDict.TryGetValue(_selection.CurrentVendor, out var parentVendorName);

                                parent.ToolTip = parentVendorName + " " + parentControl.ItemName;
                                foreach (var revision in parent.Items)
                                {
                                    var treeViewItem = revision as TreeViewItem;

                                    var words = treeViewItem.ToolTip.ToString().Split(new[] { "Rev #" }, System.StringSplitOptions.RemoveEmptyEntries);

                                    treeViewItem.ToolTip = parentVendorName + " " + _selection.CurrentDevice.Name + " Rev #" + words.Last();
                                }
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Modules have no revision children, so only the module object and its own tree node are
        /// renamed, and the import list is not searched.
        /// </summary>
        private void RenameCurrentModule()
        {
            var renameDialog = new RenameDevice
            {
                Owner = Application.Current.MainWindow,
                DeviceName = _selection.CurrentModule.Name
            };

            bool? res = renameDialog.ShowDialog();
            if (res == true && res.Value)
            {
                _selection.CurrentModule.Name = renameDialog.DeviceName; // rename the current module

                //rename the Module on Tree. if a tree has been built
                if (_treeBuilder.InstalledTreeView.SelectedItem is TreeViewItem selectedTreeItem &&
                    (((TreeViewItemTag)(selectedTreeItem).Tag).ItemType == TreeViewItemType.ModuleItem)) //Is a Module
                {
                    var moduleControl = (selectedTreeItem).Header as TreeViewUserControl;
                    // The module ident goes in the hex slot, and the label keeps the same
                    // "DeviceID" wording that devices use.
                    moduleControl.ItemName = string.Format("{0} DeviceID: #x{1:X}", _selection.CurrentModule.Name, _selection.CurrentModule.Type.ModuleIdent);
                    _vendorNameDict.TryGetValue(_selection.CurrentVendor, out var vendorName);

                    selectedTreeItem.ToolTip = vendorName + " " + moduleControl.ItemName;
                }
            }
        }


        public RelayCommand RenameCommand
        {
            get
            {
                return _renameCommand ?? (_renameCommand = new RelayCommand(() =>
                {
                    // If neither a device nor a module is selected, the command does nothing.
                    if (_selection.CurrentDevice != null)
                    {
                        RenameCurrentDevice();
                    }
                    else if (_selection.CurrentModule != null)
                    {
                        RenameCurrentModule();
                    }
                }));
            }
        }
    }
}
