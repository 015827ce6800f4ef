/*
 * Shared names and limits for the I/O configuration screens. The type initializer finds the
 * LogicLab install folder in the registry to build a local help page path.
 */
using Microsoft.Win32;
using System;

namespace KsTuning.RennoTo {
    public class RennoToConst {
        public const string IO_GROUP = "GalvoDor";
        public const string AXIS_GROUP = "Axes";
        public const string KINGSTAR_INTERNAL_GROUP = "KINGSTAR_Internal";

        public const string IO_VAR_GROUP = "IO_Variables";
        public const string UNGROUPED_VARS = "Ungrouped_vars";

        public const string Module_Id = "Module_Id";
        public const string Axis_Id = "Axis_Id";
        public const string wnd_IoConfigCtrl = "wnd_IoConfigCtrl";

        //Help
        private static readonly string LOGICLAB_BIN;
        public static readonly string HELP_FOR_LOGICLAB_HOME_PAGE;
        public const int MAX_VAR_DESC_LENGTH = 190;
		public const int MAX_VAR_NAME_LENGTH = 256;

        /// <summary>
        /// Opens the 32-bit registry view when the process is 64-bit. If the key is missing or
        /// InstallPath is not a string, both help fields stay null.
        /// </summary>
        static RennoToConst() {
            var reg = Environment.Is64BitProcess
                ? RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32)
                : Microsoft.Win32.Registry.LocalMachine;
            using(var key = reg.OpenSubKey(@"Software\KINGSTAR_Apps\LogicLab")) {
                if(key == null) return;
                var install = key.GetValue("InstallPath");
                if(install != null && install is string) {
                    LOGICLAB_BIN = (string)install;
                    // Spaces are encoded as %20 so the path forms a valid file URI.
                    HELP_FOR_LOGICLAB_HOME_PAGE = $"file:///{LOGICLAB_BIN.Replace(" ", "%20")}/Docs/KS_LogicLab.htm";
                }
            }
        }
    }
}
