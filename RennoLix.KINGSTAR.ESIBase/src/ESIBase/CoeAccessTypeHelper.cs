/*
 * Turns a CoE access type into a UI binding item whose text is the enum name and whose tooltip
 * comes from the localized LAN strings.
 */
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;

namespace ESIBase
{
    public static class CoeAccessTypeHelper
    {
        public static BindingItem ToBindingItem(this CoeAccessType value)
        {
            string text;
            string toolTip;

            switch (value)
            {
                case CoeAccessType.RO:
                    text = CoeAccessType.RO.ToString();
                    toolTip = LAN.RO;
                    break;

                case CoeAccessType.RW:
                    text = CoeAccessType.RW.ToString();
                    toolTip = LAN.RW;
                    break;

                case CoeAccessType.WO:
                    text = CoeAccessType.WO.ToString();
                    toolTip = LAN.WO;
                    break;

                case CoeAccessType.None:
                    text = CoeAccessType.None.ToString();
                    toolTip = LAN.NONE;
                    break;

                // An unhandled value is reported through KDebugger; if execution continues, its
                // ToString serves as both text and tooltip.
                default:
                    text = value.ToString();
                    toolTip = value.ToString();
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    break;
            }

            // Value holds the enum value itself, not its text.
            return new BindingItem() { Text = text, Value = value, ToolTip = toolTip };
        }
    }
}
