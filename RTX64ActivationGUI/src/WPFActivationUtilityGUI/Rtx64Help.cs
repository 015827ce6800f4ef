using RennoLix.RTX64.Utility;

namespace WPFActivationUtilityGUI
{
    internal static class Rtx64Help
    {
        /// <summary>
        /// The help topic of the window, opened by OpenHelp.
        /// </summary>
        public static string CshId { get; set; }

        public static void OpenHelp()
        {
            if (!Utility.OpenRuntimeHelpTopic(CshId))
            {
                Error.DisplayDialog(Utility.OpenHelpTopicFailureMessage);
            }
        }
    }
}
