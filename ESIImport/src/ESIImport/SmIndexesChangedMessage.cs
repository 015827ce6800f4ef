/*
 * Carries the sync manager owner whose indexes were reordered by sorting.
 */
namespace ESIImport
{
    public class SmIndexesChangedMessage
    {
        public ISmOwner SmOwner { get; set; }
    }
}
