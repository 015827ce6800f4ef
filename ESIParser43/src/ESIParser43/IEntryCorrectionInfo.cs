/*
 * Exposes a collection of corrected entries alongside a settable corrected bit length.
 */
using RennoLix.KINGSTAR.AppCore;

namespace ESIParser
{
    public interface IEntryCorrectionInfo
    {
        SmartCollection<CorrectedEntry> EntriesCorrection { get; }
        int CorrectedBitLen { get; set; }
    }
}
