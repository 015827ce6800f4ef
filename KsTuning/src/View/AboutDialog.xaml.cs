using KsLanguage;

namespace KsTuning.View
{
    /// <summary>
    /// About dialog's view model
    /// </summary>
    public class AboutVM
    {
        
        public AboutVM()
        {
            WindowTitle = LAN.KINGSTAR_CONFIGURATION_TOOL;
            ImgSource = "pack://application:,,,/KsTuning;component/Images/tuningconsole_icon.png";
            ApplicationName = LAN.CONFIGURATION_TOOL;
        }

        public string WindowTitle { get; set; }
        public string ImgSource { get; set; }
        public string ApplicationName { get; set; }

        public string CopyRightText => "Copyright © 2021 Example Motion, Inc.";

        /// <summary>
        /// Joins the localized version label to a fixed build number.
        /// </summary>
        public string VersionText => $"{LAN.VERSION} 3.8.2.5114";
    }
}
