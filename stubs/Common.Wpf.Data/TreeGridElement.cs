// Stands in for the tree-grid control library's row element (Common.Wpf.Data, not served here): a node with
// children that a TreeGridModel shows as rows, its children only while it is expanded.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Common.Wpf.Data
{
    public class TreeGridElement
    {
        private bool _isExpanded;

        public TreeGridElement()
        {
            Children.CollectionChanged += OnChildrenChanged;
        }

        public ObservableCollection<TreeGridElement> Children { get; } = new ObservableCollection<TreeGridElement>();

        public TreeGridElement Parent { get; private set; }

        /// <summary>
        /// Whether the row shows an expander; set by the owner, since a row may be filled lazily.
        /// </summary>
        public bool HasChildren { get; set; }

        /// <summary>
        /// Depth below the root rows: 0 for a root row, 1 for its children, and so on.
        /// </summary>
        public int Level => Parent == null ? 0 : Parent.Level + 1;

        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                if (_isExpanded == value)
                    return;
                _isExpanded = value;
                ExpandedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised after IsExpanded changes, so the model can show or hide the children's rows.
        /// </summary>
        public event EventHandler ExpandedChanged;

        private void OnChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
                foreach (TreeGridElement child in e.NewItems)
                    child.Parent = this;
            if (e.OldItems != null)
                foreach (TreeGridElement child in e.OldItems)
                    child.Parent = null;
        }
    }
}
