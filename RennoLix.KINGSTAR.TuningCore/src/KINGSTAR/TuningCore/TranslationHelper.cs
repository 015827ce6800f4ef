/*
 * Maps a module type to its localized name: Axis to LAN.AXIS and IO to LAN.IO.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using KsLanguage;

namespace RennoLix.KINGSTAR.TuningCore
{
    public static class TranslationHelper
    {
        public static string ToTranslation(this RennoLix.KINGSTAR.Base.ModuleType value)
        {
            string text;
            switch (value)
            {
                case RennoLix.KINGSTAR.Base.ModuleType.Axis:
                    text = LAN.AXIS;
                    break;

                case RennoLix.KINGSTAR.Base.ModuleType.IO:
                    text = LAN.IO;
                    break;

                default:
                    // Any other type calls KDebugger.ThrowExceptionIfDebugOrUnitTest first; if
                    // that returns, the enum name is used.
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    text = value.ToString();
                    break;
            }

            return text;
        }
    }
}
