/*
 * Delegate signature for handlers receiving SearchEventArgs from a sender.
 */
namespace ESIImport
{
    delegate void SearchEventHandler(object sender, SearchEventArgs e);
}
