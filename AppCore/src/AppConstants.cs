/*
 * Gathers the shared names, command words, timeouts and file-name pieces used across the
 * applications, and adds two helpers for running several runtime instances side by side.
 * GetKsMutexName turns an instance number into a singleton mutex name, and
 * GetInstanceIdFromStartArgs reads such a number from the command line.
 */
using System;
using System.Windows.Media;

namespace RennoLix.KINGSTAR.AppCore {
    public static class AppConstants {
        public const int     DEFAULT_CORE_AFFINITY          = 0;
        public const string  INSTANCE_ID_PARAM              = "-instance";
        public const int     MAX_INSTANCE_ID                = 63;

        public const string RTX64_NAL_RTSS                  = "RTX64Nal.rtss";
        public const string RT_TCPIP_RTSS                   = "RtTcpip.rtss";

        public const int     STOP_SUBSYSTEM_TIMEOUT         = 30 * 1000;
        public const int     WAIT_FOR_PROCESS_TERMINATED_TIME = 300;
        /// <summary>
        /// 3 * 2000 evaluates to 6000.
        /// </summary>
        public const int     RESET_ALARM_TIMEOUT            = 3 * 2000;

        public const string  RUN_CTRL_PANEL_REG_NAME        = "KINGSTAR_ControlPanel";
        public const string  RUN_PLC_REG_NAME               = "KINGSTAR_PlcRuntime";

        public const string  RT_VIRTUAL_NIC_DRIVER_NAME     = "RtVirtualNic.Rtdll";

        public const string  CAMTABLE_POSITION_FILE_LIST_FILE = "KS_CamTablePositionFiles.txt";

        /// <summary>
        /// The prefix ends with an opening bracket and the postfix starts with the closing one, so
        /// the part placed between them yields names of the form KS_CamPositions_[part].dat.
        /// </summary>
        public const string  TABLE_BIN_FILE_PREFIX = "KS_CamPositions_[";
        public const string  TABLE_BIN_FILE_POSTFIX = "].dat";

        public const string  CONTROL_PANEL_NAME             = "RennoLix.KINGSTAR.ControlPanel";

        //args for ks_cmd
        public const string  ks_cmd_help1                    = "-help";
        public const string  ks_cmd_help2                    = "/help";
        public const string  ks_cmd_help3                    = "-?";
        public const string  ks_cmd_help4                    = "/?";

        /// <summary>
        /// Each ks_cmd command comes in two spellings of the same words: the plain one in lower
        /// case and the _h one in mixed case. The help request above likewise has four spellings.
        /// </summary>
        public const string  ks_cmd_startrealtimesubsystem      = "start-realtimesubsystem";
        public const string  ks_cmd_startrealtimesubsystem_h    = "Start-RealtimeSubsystem";

        public const string  ks_cmd_stoprealtimesubsystem      = "stop-realtimesubsystem";
        public const string  ks_cmd_stoprealtimesubsystem_h    = "Stop-RealtimeSubsystem";

        public const string  ks_cmd_startkssubsystem      = "start-kingstarsubsystem";
        public const string  ks_cmd_startkssubsystem_h    = "Start-KingstarSubsystem";

        public const string  ks_cmd_stopkssubsystem      = "stop-kingstarsubsystem";
        public const string  ks_cmd_stopkssubsystem_h    = "Stop-KingstarSubsystem";

        public const string  ks_cmd_startplc      = "start-plcprocess";
        public const string  ks_cmd_startplc_h    = "Start-PlcProcess";

        public const string  ks_cmd_stopplc      = "stop-plcprocess";
        public const string  ks_cmd_stopplc_h    = "Stop-PlcProcess";

        public const string  ks_cmd_startplcopcua      = "start-plcopcuaserver";
        public const string  ks_cmd_startplcopcua_h    = "Start-PlcOpcuaServer";

        public const string  ks_cmd_stopplcopcua      = "stop-plcopcuaserver";
        public const string  ks_cmd_stopplcopcua_h    = "Stop-PlcOpcuaServer";

        public const string  ks_cmd_check_realtimesubsystem      = "check-realtimesubsystem";
        public const string  ks_cmd_check_realtimesubsystem_h    = "Check-RealtimeSubsystem";

        public const string  ks_cmd_check_kingstarsubsystem      = "check-kingstarsubsystem";
        public const string  ks_cmd_check_kingstarsubsystem_h    = "Check-KingstarSubsystem";

        public const string  ks_cmd_check_plcprocess      = "check-plcprocess";
        public const string  ks_cmd_check_plcprocess_h    = "Check-PlcProcess";

        public const string  ks_cmd_check_plcopcuaserver      = "check-plcopcuaserver";
        public const string  ks_cmd_check_plcopcuaserver_h    = "Check-PlcOpcuaServer";

        public const string  START_OPCUA_WITH_PLC_REG_NAME  =   "OpcUaAutoStartWithPlc";

        public const string  PROCESS_NAME_CONFIG_TOOL         = "KsTuning";
        public const string  PROCESS_NAME_ANALYSIS_CONSOLE    = "ksm64analysis";
        public const string  PROCESS_NAME_SCOPE               = "KingScope";
        public const string  PROCESS_NAME_RTX_CONTROL_PANEL   = "RTX64ControlPanel";
        public const string  PROCESS_NAME_RUNTIME_SETTINGS    = "RennoLix.KINGSTAR.RuntimeSettings";

        public const string  KSRUNTIME_MUTEX_NAME             = "KsRuntimeSingleton";
        public const string  LLEXEC_MUTEX_NAME                = "KsLLexecSingleton";

        /// <summary>
        /// The IntegerExtensions hex formatters put this in front of the digits, so 255 shows as
        /// #xFF.
        /// </summary>
        public const string UI_HEX_PREFIX = "#x";

        /// <summary>
        /// Instance 0 keeps the bare name. Any other id, negative ones included, gets an underscore
        /// suffix, so 3 gives KsRuntimeSingleton_3 and -1 gives KsRuntimeSingleton_-1.
        /// </summary>
        public static string GetKsMutexName(int instanceId) {
            return instanceId == 0
                ? KSRUNTIME_MUTEX_NAME
                : String.Format("{0}_{1}", KSRUNTIME_MUTEX_NAME, instanceId);
        }

        /// <summary>
        /// Returns instance ID is args contain the instance param. Else, returns null
        /// </summary>
        /// <param name="args"></param>
        public static int? GetInstanceIdFromStartArgs(string[] args) {
            // Scans for the instance switch, matched in any letter case through ToLower, and reads
            // the next argument as an int, so {"-Instance", "2"} returns 2. When the switch is the
            // last argument or its follower does not parse, the loop moves on and examines that
            // follower as a possible switch itself. Returns null when no usable pair is found,
            // including for an empty array.
            for (var i = 0; i < args.Length; i++) {
                int param;
                if (args[i].ToLower() != INSTANCE_ID_PARAM ||
                    i + 1 >= args.Length ||
                    !int.TryParse(args[i + 1], out param)) {
                    continue;
                }
                if (param >= 0) {
                    return param;
                }
                // A negative id is not returned. Skipping past its number lets a later pair win,
                // so {"-instance", "-1", "-instance", "4"} returns 4.
                i++;

            }
            return null;
        }
        /// <summary>
        /// Each read builds a fresh Color from RGB 22, 160, 192 rather than returning a stored one.
        /// </summary>
        public static Color KINGSTAR_BLUE => Color.FromRgb(22, 160, 192);
    }
}
