/*
 * Supplies the fixed text and icon that an About window binds to. The title and application name
 * come from the localized LAN strings, and the icon is a pack URI into this assembly's Images
 * folder.
 */
using RennoLix.KINGSTAR.Base.Class;
using KsLanguage;

namespace KsTuning
{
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

        public string CopyRightText
        {
            get
            {
                return "Copyright © 2025 Northwind Motion Systems, Inc.";
            }
        }

        public string VersionText
        {
            // The version number is written into the code here and appended after a space, not
            // read from the assembly.
            get { return LAN.VERSION + " 4.5.5.5326"; }
        }
    }
}
