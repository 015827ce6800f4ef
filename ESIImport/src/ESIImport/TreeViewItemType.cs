/*
 * Tree view item kinds; Unknown is the zero default value.
 */
namespace ESIImport
{
    public enum TreeViewItemType
    {
        Unknown,
        VendorNameItem,
        DevicesItem,
        ModulesItem,
        DeviceItem,
        DeviceRevItem,
        ModuleItem
    }
}
