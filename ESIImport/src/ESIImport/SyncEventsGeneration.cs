/*
 * Sync0And1 (0x700) is the bitwise OR of Sync0 (0x300) and Sync1 (0x500).
 */
namespace ESIImport
{
    public enum SyncEventsGeneration
    {
        None = 0,
        Sync0 = 0x300,
        Sync1 = 0x500,
        Sync0And1 = 0x700
    }
}
