/*
 * Maps a ModuleType to its localized label from KsLanguage.LAN; only Axis and IO have labels.
 */
using System;
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;

namespace KsTuning
{
    public static class TranslationHelper
    {
        public static string ToTranslation(this ModuleType value)
        {
            switch (value)
            {
                case ModuleType.Axis:
                    return KsLanguage.LAN.AXIS;
                    
                case ModuleType.IO:
                    return KsLanguage.LAN.IO;
                    
                // Any other enum value throws a plain Exception without a message.
                default:
                    throw new Exception();
            }
        }
    }
}
