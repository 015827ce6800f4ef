/*
 * Maps each MotionProtocol to a localized label from LAN and builds BindingItems that use that
 * label as text and tooltip; the advanced settings list offers one such item per enum value.
 */
using ESIParser;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;

namespace ESIImport
{
    public static class MotionProtocolExtensions
    {
        public static string ToTranslation(this MotionProtocol value)
        {
            switch (value)
            {
                case MotionProtocol.None:
                    return LAN.NONE;
                case MotionProtocol.MDP741:
                    return LAN.MDP_741;
                case MotionProtocol.CANopenDS402:
                    return LAN.CANOPEN_DS402;
                case MotionProtocol.SercosOverEtherCAT:
                    return LAN.SERCOS_OVER_ETHERCAT;
                case MotionProtocol.BeckhoffKBus:
                    return LAN.BECKHOFF_KBUS;
                // Values outside the five handled cases reach the debugger helper, then fall back
                // to the enum name.
                default:
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    return value.ToString();
            }
        }

        /// <summary>
        /// Value holds the enum itself, which the settings view model casts back.
        /// </summary>
        public static BindingItem ToBindingItem(this MotionProtocol value)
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
