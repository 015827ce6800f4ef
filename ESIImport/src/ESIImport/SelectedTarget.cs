/*
 * Selection target kinds: none, a device or a module.
 */
namespace ESIImport
{
    enum SelectedTarget
    {
        None,
        Device,
        Module
    }
}
