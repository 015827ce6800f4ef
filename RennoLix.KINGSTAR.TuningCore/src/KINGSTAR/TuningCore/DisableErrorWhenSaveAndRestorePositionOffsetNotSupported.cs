/*
 * Reports DisableError as the inverse of the save-and-restore position offset cache flag, which is
 * read once in the constructor and never updated afterwards.
 */
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class DisableErrorWhenSaveAndRestorePositionOffsetNotSupported : PropertyChangedBase, AppCore.IDisableErrorInfo
    {
        public DisableErrorWhenSaveAndRestorePositionOffsetNotSupported(IConfigToolSettings configToolSettings)
        {
            DisableError = !configToolSettings.IsSaveAndRestorePositionOffsetEnabledProcessCache;
        }

        public bool DisableError { get; }
    }
}
