/*
 * Builds file URLs to pages of the offline help under the folder named by the KINGSTARDir
 * environment variable. Each topic link is the root page, then a hash, then the page's path. All
 * values are static and are set once, when the class is first used.
 */
using System;

namespace RennoLix.KINGSTAR.AppCore
{
    /// <summary>
    /// Pages of the offline help installed under KINGSTARDir (help/Offline Help/KSM.htm), as file
    /// URLs with the page after the hash.
    /// </summary>
    public static class DocumentLinks
    {
        /// <summary>
        /// Spaces become %20 so the path fits in a URL; for example "C:\My Apps\" becomes
        /// "C:\My%20Apps\". The folder is joined straight to "help/", so it must end with a
        /// separator.
        /// </summary>
        private static readonly string KINGSTARDir = (Environment.GetEnvironmentVariable(EnvironmentVariablesGetter.KINGSTARDir) ?? "").Replace(" ", "%20");

        /// <summary>
        /// Static initializers run in text order, so this field must stay below KINGSTARDir and
        /// above every link built from it.
        /// </summary>
        public static readonly string OFFLINE_HELP_ROOT_HTML = $"file:///{KINGSTARDir}help/Offline%20Help/KSM.htm";
        public static readonly string MOTION_RUNTIME_HELP_HOME_PAGE = OFFLINE_HELP_ROOT_HTML;

        /// <summary>
        /// The page paths after the hash carry their own %20 escapes, since they are not passed
        /// through the Replace above.
        /// </summary>
        public static readonly string Concepts_Homing = OFFLINE_HELP_ROOT_HTML + "#Concept/Homing.htm";
        public static readonly string Concepts_MotionProfileType = OFFLINE_HELP_ROOT_HTML + "#Concept/Motion_Profile_Type.htm";
        public static readonly string Tools_ConfigTool = OFFLINE_HELP_ROOT_HTML + "#Tools/KINGSTAR%20Configuration%20Tool/Intro_Configuration_Tool.htm";
        public static readonly string Tools_ConfigTool_UserInterface = OFFLINE_HELP_ROOT_HTML + "#Tools/KINGSTAR%20Configuration%20Tool/User%20Interface/Configuration_Tool_UI.htm";
        public static readonly string Tools_ConfigTool_WorkWithConfigurationTool = OFFLINE_HELP_ROOT_HTML + "#Tools/KINGSTAR%20Configuration%20Tool/Work%20with%20Configuration%20Tool/Work_with_Configuration_Tool.htm";
        public static readonly string Tools_Scope = OFFLINE_HELP_ROOT_HTML + "#Tools/KINGSTAR%20Scope/Intro_Scope.htm";
        public static readonly string Tools_AnalysisConsole = OFFLINE_HELP_ROOT_HTML + "#Tools/KINGSTAR%20Analysis%20Console/Intro_Analysis_Console.htm";
        public static readonly string Tools_Diagnostic = OFFLINE_HELP_ROOT_HTML + "#Tools/KINGSTAR%20Diagnostic%20Tool/Intro_Diagnostic_Tool.htm";
    }
}
