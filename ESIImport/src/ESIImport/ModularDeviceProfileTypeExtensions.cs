/*
 * Maps each ModularDeviceProfileType to a localized label from LAN. It also wraps the value in a
 * BindingItem whose text and tooltip both use that label.
 */
using ESIParser;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;

namespace ESIImport
{
    public static class ModularDeviceProfileTypeExtensions
    {
        public static string ToTranslation(this ModularDeviceProfileType value)
        {
            switch (value)
            {
                case ModularDeviceProfileType.None:
                    return LAN.NONE;
                case ModularDeviceProfileType.Standard:
                    return LAN.STANDARD;
                case ModularDeviceProfileType.IoLink:
                    return LAN.IO_LINK;
                // CANopen shares its label with MotionProtocol.CANopenDS402.
                case ModularDeviceProfileType.CANopen:
                    return LAN.CANOPEN_DS402;
                case ModularDeviceProfileType.EL6695SecondarySide:
                    return LAN.EL6695_SECONDARY_SIDE;
                case ModularDeviceProfileType.EL6695PrimarySide:
                    return LAN.EL6695_PRIMARY_SIDE;
                case ModularDeviceProfileType.Profibus:
                    return LAN.PROFIBUS;
                // An unmapped value calls the debugger helper and then falls back to the enum's
                // name.
                default:
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    return value.ToString();
            }
        }

        /// <summary>
        /// Builds a new item on each call, with the enum itself as Value.
        /// </summary>
        public static BindingItem ToBindingItem(this ModularDeviceProfileType value)
        {
            return new BindingItem
            {
                Text = value.ToTranslation(),
                Value = value,
                ToolTip = value.ToTranslation()
            };
        }
    }
}
