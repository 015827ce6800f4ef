/*
 * Lists three caching modes with implicit values 0, 1 and 2.
 */
namespace RennoLix.RTX64.RTAPI.IO
{
    public enum MemoryCachingType
    {
        NonCached = 0,
        Cached,
        WriteCombined
    }
}
