/*
 * Code-behind for a hardware tree view bound to the shared hardware list view model, keeping tree
 * selection and view model selection in step. When the view model's Slaves object reports a
 * SelectedSlave change, the matching tree item is searched for and selected. Each tree selection
 * change puts the item into a content helper only if it implements IModuleCamp, otherwise clears
 * it. A right mouse press selects the tree item under the pointer and marks the event handled, and
 * a left click on a device item is passed to the view model.
 */
using KsTuning.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace KsTuning.View
{
    /// <summary>
    /// HardwareList.xaml 的交互逻辑
    /// </summary>
    public partial class HardwareList : UserControl
    {
        public HardwareList()
        {
            {
                InitializeComponent();
                if (GalaSoft.MvvmLight.ViewModelBase.IsInDesignModeStatic) return;
                this.DataContext = Locator.HardwareListVM;
                var selectedSlave = this.VM.Slaves;
                selectedSlave.PropertyChanged += (sender, e) =>
                {
                    // Only the SelectedSlave notification is acted on; other property changes on
                    // Slaves are ignored.
                    if (e.PropertyName == "SelectedSlave")
                    {
                        // Containers are generated lazily, so a slave inside a collapsed or not
                        // yet realized branch is not found and the selection stays unchanged.
                        TreeViewItem item = FindTreeViewItemFromObjectRecursive(MainTreeView, selectedSlave.SelectedSlave);
                        if (item != null)
                            item.IsSelected = true;
                    }
                };
            }
        }

        HardwareListVM VM { get { return this.DataContext as HardwareListVM; } }

        private void MainTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var selectedItem = e.NewValue;
            if (selectedItem is IModuleCamp)
            {
                SelectedItemHelper.Content = selectedItem;
            }
            else
            {
                SelectedItemHelper.Content = null;
            }
        }

        private void TreeViewItem_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // OriginalSource is the innermost element hit, so the search climbs from it and stops
            // at the nearest, innermost tree item.
            TreeViewItem treeViewItem = VisualUpwardSearch<TreeViewItem>(e.OriginalSource as DependencyObject);
            if (treeViewItem != null)
            {
                treeViewItem.IsSelected = true;
                e.Handled = true;
            }
        }
        private void DeviceTreeViewItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.VM.DeviceClicked();
        }
        /// <summary>
        /// Depth-first search: asks this level's generator for a container of data, then recurses
        /// into each child's container; a child with no realized container gives null and the loop
        /// moves on.
        /// </summary>
        static TreeViewItem FindTreeViewItemFromObjectRecursive(ItemsControl tree, object data)
        {
            if (tree == null) return null;
            TreeViewItem item = tree.ItemContainerGenerator.ContainerFromItem(data) as TreeViewItem;
            if (item != null) return item;
            foreach (var i in tree.Items)
            {
                item = FindTreeViewItemFromObjectRecursive(tree.ItemContainerGenerator.ContainerFromItem(i) as TreeViewItem, data);
                if (item != null) return item;
            }
            return null;
        }
        /// <summary>
        /// Walks up from source until a T is found, using the visual parent for visuals and the
        /// logical parent when there is no visual parent or the element is not a visual; returns
        /// null if the top is reached without a match.
        /// </summary>
        static T VisualUpwardSearch<T>(DependencyObject source) where T : DependencyObject
        {
            DependencyObject returnVal = source;
            while (returnVal != null && !(returnVal is T))
            {
                DependencyObject tempReturnVal = null;
                if (returnVal is Visual || returnVal is Visual3D)
                {
                    tempReturnVal = VisualTreeHelper.GetParent(returnVal);
                }
                if (tempReturnVal == null)
                {
                    returnVal = LogicalTreeHelper.GetParent(returnVal);
                }
                else
                    returnVal = tempReturnVal;
            }
            return returnVal as T;
        }
    }
}
