using System;
using System.IO;
using Microsoft.Win32;
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.ControlPanel
{
    /// <summary>
    /// The installation's folders and the paths of the tools and PLC files the panel uses. They
    /// come from the RTX64Dir, RTX64Common and KINGSTARDir environment variables; when one is
    /// missing FailedToGetEnvironmentVariables is set and the paths stay null.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Set only when one of the three getters throws.
        /// </summary>
        public static readonly bool FailedToGetEnvironmentVariables;

        public static readonly string RTX64Dir;
        public static readonly string RTX64Common;
        public static readonly string KINGSTARDir;

        public const string OPC_UA_SERVER_NAME = KsRuntimeConstants.OPC_UA_SERVER_NAME;
        public static readonly string OPC_UA_SERVER_PATH;

        public static readonly string PLC_Bin_Dir;
        public static readonly string PLC_CodeFile_Path;
        public static readonly string PLC_CodeFile_bak_Path;
        public static readonly string PLC_SymbolFile_Path;

        public static readonly string ConfigurationToolPath;
        public static readonly string RuntimeSettingsToolPath;
        public static readonly string ActivationToolPath;
        public static readonly string AnalysisConsolePath;
        public static readonly string ScopePath;
        public static readonly string EsiImportToolPath;

        /// <summary>
        /// Null when LogicLab's install key is missing.
        /// </summary>
        public static readonly string LOGICLAB_EXE;

        static Constants()
        {
            try
            {
                RTX64Dir = EnvironmentVariablesGetter.GetRTX64Dir();
                RTX64Common = EnvironmentVariablesGetter.GetRTX64Common();
                KINGSTARDir = EnvironmentVariablesGetter.GetKINGSTARDir();
            }
            catch (Exception)
            {
                FailedToGetEnvironmentVariables = true;
                // Returns before any path is set, so every path below stays null.
                return;
            }

            // The PLC and OPC UA paths come from KsRuntimeConstants, not from the environment
            // variables read above.
            PLC_Bin_Dir = KsRuntimeConstants.PLC_Bin_Dir;
            OPC_UA_SERVER_PATH = KsRuntimeConstants.OPC_UA_SERVER_PATH;
            PLC_CodeFile_Path = Path.Combine(PLC_Bin_Dir, "PlcCode.bin");
            // The backup sits beside the code file as PlcCode.bin.bak.
            PLC_CodeFile_bak_Path = PLC_CodeFile_Path + ".bak";
            PLC_SymbolFile_Path = Path.Combine(PLC_Bin_Dir, "PlcSymbols.xml");

            var kingstarBin = Path.Combine(KINGSTARDir, "bin");
            ConfigurationToolPath = Path.Combine(kingstarBin, AppConstants.PROCESS_NAME_CONFIG_TOOL + ".exe");
            AnalysisConsolePath = Path.Combine(kingstarBin, AppConstants.PROCESS_NAME_ANALYSIS_CONSOLE + ".exe");
            ScopePath = Path.Combine(kingstarBin, AppConstants.PROCESS_NAME_SCOPE + ".exe");
            EsiImportToolPath = Path.Combine(kingstarBin, "ESIImport.exe");
            // Unlike the other tools, this one lies under CONTROL_PANEL_Dir rather than
            // KINGSTARDir\bin.
            RuntimeSettingsToolPath = Path.Combine(KsRuntimeConstants.CONTROL_PANEL_Dir, AppConstants.PROCESS_NAME_RUNTIME_SETTINGS + ".exe");
            ActivationToolPath = Path.Combine(RTX64Common, "bin", "RTX64ActivationGUI.exe");
            // An exception from the registry read escapes the static constructor, surfacing as a
            // TypeInitializationException on the first use of Constants.
            LOGICLAB_EXE = getLogicLabExe();
        }

        private static string getLogicLabExe()
        {
            // LogicLab is a 32-bit install, so a 64-bit process reads the 32-bit registry view.
            var hklm = Environment.Is64BitProcess ? RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32) : Registry.LocalMachine;
            using (var key = hklm.OpenSubKey(@"Software\KINGSTAR_Apps\LogicLab"))
            {
                // A missing key, or an InstallPath value that is not a string, gives null.
                return key?.GetValue("InstallPath") is string installPath ? Path.Combine(installPath, "LogicLab.exe") : null;
            }
        }
    }
}
