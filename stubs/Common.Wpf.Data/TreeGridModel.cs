// Stands in for the tree-grid control library's model (Common.Wpf.Data, not served here): the visible rows of
// a tree, in order. Added elements are root rows; expanding a row inserts its children's rows after it, and
// collapsing it removes them with their own descendants.
using System;
using System.Collections.ObjectModel;

namespace Common.Wpf.Data
{
    public class TreeGridModel : ObservableCollection<TreeGridElement>
    {
        protected override void InsertItem(int index, TreeGridElement item)
        {
            base.InsertItem(index, item);
            Track(item);
            if (item.IsExpanded)
                ShowChildren(item);
        }

        private void Track(TreeGridElement element)
        {
            element.ExpandedChanged -= OnExpandedChanged;
            element.ExpandedChanged += OnExpandedChanged;
        }

        private void OnExpandedChanged(object sender, EventArgs e)
        {
            var element = (TreeGridElement)sender;
            if (!Contains(element))
                return;
            if (element.IsExpanded)
                ShowChildren(element);
            else
                HideDescendants(element);
        }

        private void ShowChildren(TreeGridElement parent)
        {
            var index = IndexOf(parent) + 1;
            foreach (var child in parent.Children)
            {
                Track(child);
                base.InsertItem(index++, child);
                if (child.IsExpanded)
                {
                    ShowChildren(child);
                    index = IndexOf(child) + 1 + CountVisibleDescendants(child);
                }
            }
        }

        private void HideDescendants(TreeGridElement parent)
        {
            var index = IndexOf(parent) + 1;
            while (index < Count && Items[index].Level > parent.Level)
                RemoveItem(index);
        }

        private int CountVisibleDescendants(TreeGridElement parent)
        {
            var index = IndexOf(parent) + 1;
            var count = 0;
            while (index + count < Count && Items[index + count].Level > parent.Level)
                count++;
            return count;
        }
    }
}
