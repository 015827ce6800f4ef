using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using ESIParser;

namespace ESIImport
{
    /// <summary>
    /// Builds the device tree of the open database from the import items shown in it: vendor, then
    /// its devices (product, then revision) and its modules.
    /// </summary>
    public class TreeBuilder
    {
        /// <summary>
        /// Every device and module item in the tree, the search filter aside.
        /// </summary>
        public static readonly List<ImportItem> MasterAddFileList = new List<ImportItem>();

        public TreeBuilder(TreeView installedTreeView)
        {
            InstalledTreeView = installedTreeView;
        }

        public TreeView InstalledTreeView { get; }

        /// <summary>
        /// The search text the tree is built with; null or blank shows every item.
        /// </summary>
        public string SearchFilter { get; private set; }

        /// <summary>
        /// Adds the imported items to the master list and builds the tree again with the current
        /// search.
        /// </summary>
        public void BuildMainTree(IList<ImportItem> importItems)
        {
            MasterAddFileList.AddRange(importItems);
            ApplySearchFilter(SearchFilter);
        }

        /// <summary>
        /// Shows the items whose text (vendor, name and ids, as the import dialog searches them)
        /// contains the filter, ignoring case.
        /// </summary>
        public void ApplySearchFilter(string filter)
        {
            SearchFilter = filter;
            var text = filter?.Trim().ToLower(CultureInfo.InvariantCulture);
            var items = string.IsNullOrEmpty(text)
                ? MasterAddFileList
                : MasterAddFileList.Where(item => item.ToString().ToLower(CultureInfo.InvariantCulture).Contains(text)).ToList();

            InstalledTreeView.Items.Clear();
            foreach (var vendorItems in items.GroupBy(item => item.VendorId).OrderBy(group => group.First().VendorName))
                InstalledTreeView.Items.Add(CreateVendorNode(vendorItems.Key, vendorItems.ToList()));
        }

        private static TreeViewItem CreateVendorNode(uint vendorId, IList<ImportItem> items)
        {
            var first = items.First();
            var vendorName = first.VendorName;
            var vendorNode = CreateNode(TreeViewItemType.VendorNameItem, vendorId, null, vendorName, first.VendorImage,
                string.Format("{0} (#x{1:X})", vendorName, vendorId));

            var devices = items.Where(item => item.ItemType == (int)ImportItem.ItemTypes.Device).ToList();
            if (devices.Any())
            {
                var devicesNode = CreateNode(TreeViewItemType.DevicesItem, vendorId, null, "Devices", null, vendorName);
                foreach (var product in devices.GroupBy(item => item.ProductId).OrderBy(group => group.First().ProductName))
                {
                    var revisions = product.OrderBy(item => item.Revision).ToList();
                    var latest = revisions.Last();
                    var name = ((DeviceType)latest.Tag).Name;
                    var itemName = string.Format("{0} DeviceID: #x{1:X}", name, product.Key);
                    var deviceNode = CreateNode(TreeViewItemType.DeviceItem, vendorId, latest.Tag, itemName, latest.DeviceImage,
                        vendorName + " " + itemName);
                    foreach (var revision in revisions)
                        deviceNode.Items.Add(CreateNode(TreeViewItemType.DeviceRevItem, vendorId, revision.Tag,
                            string.Format("Revision #x{0:X}", revision.Revision), revision.DeviceImage,
                            string.Format("{0} {1} Rev #x{2:X}", vendorName, name, revision.Revision)));
                    devicesNode.Items.Add(deviceNode);
                }
                vendorNode.Items.Add(devicesNode);
            }

            var modules = items.Where(item => item.ItemType == (int)ImportItem.ItemTypes.Module).ToList();
            if (modules.Any())
            {
                var modulesNode = CreateNode(TreeViewItemType.ModulesItem, vendorId, null, "Modules", null, vendorName);
                foreach (var module in modules.OrderBy(item => item.ProductName))
                {
                    var itemName = string.Format("{0} DeviceID: #x{1:X}", ((ModuleType)module.Tag).Name, module.ProductId);
                    modulesNode.Items.Add(CreateNode(TreeViewItemType.ModuleItem, vendorId, module.Tag, itemName, module.DeviceImage,
                        vendorName + " " + itemName));
                }
                vendorNode.Items.Add(modulesNode);
            }
            return vendorNode;
        }

        private static TreeViewItem CreateNode(TreeViewItemType type, uint vendorId, object item, string name, string image, string toolTip)
        {
            return new TreeViewItem
            {
                Header = new TreeViewUserControl { ItemName = name, ItemImage = image, ItemType = type },
                Tag = new TreeViewItemTag(type, vendorId, item),
                ToolTip = toolTip
            };
        }
    }
}
