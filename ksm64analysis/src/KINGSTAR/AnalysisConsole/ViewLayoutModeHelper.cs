/*
 * Turns ViewLayoutMode values into localized text and into BindingItem pairs. For values outside
 * the three known modes, KDebugger.ThrowExceptionIfDebugOrUnitTest is called; if it returns, the
 * enum's name is used instead.
 */
namespace RennoLix.KINGSTAR.AnalysisConsole
{
    using RennoLix.KINGSTAR.AppCore;
    using KsLanguage;

    public static class ViewLayoutModeHelper
    {
        public static string ToTranslation(this ViewLayoutMode value)
        {
            switch (value)
            {
                case ViewLayoutMode.StandardOnly:
                    return LAN.STANDARD_VIEW;
                case ViewLayoutMode.TraceOnly:
                    return LAN.TRACE_VIEW;
                case ViewLayoutMode.Both:
                    return LAN.BOTH_VIEW;
                default:
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    return value.ToString();
            }
        }

        public static BindingItem ToBindingItem(this ViewLayoutMode value)
        {
            // The item holds the enum value next to its translated text, so a bound selection can
            // be read back as the mode itself.
            return new BindingItem()
            {
                Text = value.ToTranslation(),
                Value = value
            };
        }
    }
}
