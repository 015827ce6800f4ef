/*
 * Holds names shared across the tuning core: HMI tree element names, PLC variable group names, the
 * identifier fields used in variable init values, and name and description length limits. The
 * static constructor reads an install path from the 32-bit registry view and derives a local help
 * page URL from it.
 */
using System;
using Microsoft.Win32;

namespace RennoLix.KINGSTAR.TuningCore
{
    public static class ElementDef
    {
        /// <summary>
        /// These are public static fields, not constants, so they can be reassigned at run time.
        /// </summary>
        public static string tree1 = "tree1";
        public static string ROOT = "ROOT";
        public static string node_ConnectionSettings = "node_ConnectionSettings";
        public static string node_Axes = "node_Axes";
        public static string node_GalvoDor = "node_GalvoDor";
        public static string node_CamTables = "node_CamTables";

        public static string node_Axis = "node_Axis";
        public static string node_IO = "node_IO";
        public static string node_CamTable = "node_CamTable";
    }

    public static class RennoToConst
    {
        public const string IO_GROUP = "GalvoDor";
        public const string AXIS_GROUP = "Axes";
        public const string CAM_TABLE_GROUP = "Cam_Tables";
        public const string MODBUS_SLAVE_VARIABLE_GROUP = "Modbus_Slave_Variables";
        public const string KINGSTAR_INTERNAL_GROUP = "KINGSTAR_Internal";
        public const string IO_VAR_GROUP = "IO_Variables";
        public const string UNGROUPED_VARS = "Ungrouped_vars";

        /// <summary>
        /// These field names go into init values such as "(Module_Id := 4)".
        /// </summary>
        public const string Module_Id = "Module_Id";
        public const string Axis_Id = "Axis_Id";
        public const string Cam_Id = "Cam_Id";

        public const string wnd_IoConfigCtrl = "wnd_IoConfigCtrl";

        /// <summary>
        /// Both stay null when the registry key or its InstallPath value is missing or is not a
        /// string.
        /// </summary>
        private static readonly string LOGICLAB_BIN;
        public static readonly string HELP_FOR_LOGICLAB_HOME_PAGE;

        public const int MAX_VAR_DESC_LENGTH = 190;
        public const int MAX_VAR_NAME_LENGTH = 256;
        public const string KINGSTAR_DATA_DIR = "KS_Data";

        static RennoToConst()
        {
            // A 64-bit process opens the 32-bit registry view explicitly, so it reads the same
            // location a 32-bit process would.
            RegistryKey hklm = Environment.Is64BitProcess ? RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32) : Registry.LocalMachine;
            RegistryKey hklm_kingstar = hklm.OpenSubKey(@"Software\KINGSTAR_Apps\LogicLab");
            if (hklm_kingstar != null)
            {
                // ReSharper disable once PossibleNullReferenceException
                object logicLabInstallPathObj = hklm_kingstar.GetValue("InstallPath");

                if (logicLabInstallPathObj != null)
                {
                    var logicLabInstallPath = logicLabInstallPathObj as String;
                    if (logicLabInstallPath != null)
                    {
                        LOGICLAB_BIN = logicLabInstallPath;
                        HELP_FOR_LOGICLAB_HOME_PAGE = @"file:///" + LOGICLAB_BIN.Replace(" ", "%20") + @"/Docs/KS_LogicLab.htm";
                    }
                }
                hklm_kingstar.Close();
            }
        }
    }
}
