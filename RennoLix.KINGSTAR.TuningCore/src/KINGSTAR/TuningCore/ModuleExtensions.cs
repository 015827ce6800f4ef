/*
 * Reads a digital input, or checks whether an input offset is usable, on either an axis module or
 * an I/O module, and returns strings for display. For an axis, the result depends on whether
 * IAxisModel.ReadDigitalInput throws. For an I/O module, the offset is compared with InputLength.
 * Any other module type throws a plain Exception.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using KsLanguage;
using System;

namespace RennoLix.KINGSTAR.TuningCore
{
    public static class ModuleExtensions
    {
        /// <summary>
        /// Returns "1" or "0" for a readable input, and an empty string when the axis read throws
        /// or the I/O offset is at or beyond InputLength.
        /// </summary>
        public static string ReadDigitalInput(this IModuleModel module, int offset)
        {
            switch (module.Type)
            {
                case ModuleType.Axis:
                    var axis = module as IAxisModel;
                    try
                    {
                        return axis.ReadDigitalInput(offset) ? "1" : "0";
                    }
                    catch (Exception)
                    {
                        return "";
                    }

                case ModuleType.IO:
                    var ioModule = module as IIoModule;
                    if (offset >= (long)ioModule.InputLength)
                    {
                        return "";
                    }

                    return ioModule.ReadInputBool(offset) ? "1" : "0";

                default:
                    throw new Exception();
            }
        }

        /// <summary>
        /// Returns an empty string when the offset is usable, and otherwise a
        /// LAN.LIMIT_SWITCH_INVALID message formatted with the offset. For an axis, the value read
        /// is discarded; only whether the read throws matters.
        /// </summary>
        public static string CheckDigitalInputAgainstLimit(this IModuleModel module, int offset)
        {
            switch (module.Type)
            {
                case ModuleType.Axis:
                    var axis = module as IAxisModel;
                    try
                    {
                        axis.ReadDigitalInput(offset);
                        return string.Empty;
                    }
                    catch (Exception)
                    {
                        return string.Format(LAN.LIMIT_SWITCH_INVALID, offset);
                    }

                case ModuleType.IO:
                    var ioModule = module as IIoModule;
                    if (offset >= (long)ioModule.InputLength)
                    {
                        return string.Format(LAN.LIMIT_SWITCH_INVALID, offset);
                    }
                    return string.Empty;

                default:
                    throw new Exception();
            }
        }
    }
}
