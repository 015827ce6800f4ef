namespace ESIImport
{
    /// <summary>
    /// Carried in each device tree node's Tag: its kind, its vendor and, for a device, revision or
    /// module node, the ESI device or module it shows.
    /// </summary>
    public class TreeViewItemTag
    {
        public TreeViewItemTag(TreeViewItemType itemType, uint vendorId, object item = null)
        {
            ItemType = itemType;
            VendorId = vendorId;
            Item = item;
        }

        public TreeViewItemType ItemType { get; }
        public uint VendorId { get; }
        public object Item { get; }
    }
}
