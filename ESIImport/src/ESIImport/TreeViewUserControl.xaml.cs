using System.Windows.Controls;
using PropertyChanged;

namespace ESIImport
{
    /// <summary>
    /// Header of one device tree node: its image and name.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public partial class TreeViewUserControl : UserControl
    {
        public TreeViewUserControl()
        {
            InitializeComponent();
            DataContext = this;
        }

        public string ItemName { get; set; }

        /// <summary>
        /// Path of the node's PNG image, or null for none.
        /// </summary>
        public string ItemImage { get; set; }

        public TreeViewItemType ItemType { get; set; }
    }
}
