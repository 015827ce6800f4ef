/*
 * Holds fixed runtime instance indexes and file names, and builds absolute paths from environment
 * variables when the class is first used. The static readonly fields initialise in textual order,
 * so the environment values are read before the paths that combine them. If any variable is
 * missing, the getter throws and type initialisation fails, surfacing as
 * TypeInitializationException on every later access.
 */
using System.IO;
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.AppCore;

public static class KsRuntimeConstants
{
  /// <summary>
  ///   This is the allowed runtime instance index to RTX64 at KS runtime.
  ///   It must aligned with KS_DEFAULT_INSTANCE to runtime project.
  /// </summary>
  public const int KS_DEFAULT_INSTANCE = 0;

  /// <summary>
  ///   The KS runtime instance index for PLC to RTX64.
  ///   In current implementation it is always KS_DEFAULT_INSTANCE.
  /// </summary>
  public const int KS_INSTANCE_FOR_PLC = KS_DEFAULT_INSTANCE;

  public const string LLExec_RTX64_rtss = "LLExec_RTX64.rtss";
  public const string LLExec_RTX64_conf = "LLExec_RTX64.conf";
  public const string OPC_UA_SERVER_NAME = "AlOPCUAServer";
  public const string KS_RUNTIME_RTSS = "KSruntime.rtss";


  /// <summary>
  /// Reading any of these static fields needs all three variables set, since initialisation reads
  /// them together; the const members need none.
  /// </summary>
  public static readonly string EnvRTX64Dir = EnvironmentVariablesGetter.GetRTX64Dir();
  public static readonly string EnvKINGSTARDir = EnvironmentVariablesGetter.GetKINGSTARDir();
  public static readonly string EnvRTX64Common = EnvironmentVariablesGetter.GetRTX64Common();
  public static readonly string CONTROL_PANEL_Dir = Path.Combine(EnvKINGSTARDir, @"bin\ControlPanelMain\");
  public static readonly string CONTROL_PANEL_PATH = Path.Combine(CONTROL_PANEL_Dir, "RennoLix.KINGSTAR.ControlPanel.exe");
  public static readonly string KINGSTAR_PATH = Path.Combine(EnvKINGSTARDir, @"bin\KINGSTAR.exe");
  /// <summary>
  /// The machine-wide application data folder, not derived from the KINGSTARDir variable.
  /// </summary>
  public static readonly string IZ_APP_DATA_DIR = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData),
                                                               "RennoLix");

  public static readonly string PLC_Bin_Dir = Path.Combine(EnvKINGSTARDir, "bin");
  public static readonly string RtssRun_path = Path.Combine(EnvRTX64Dir, "bin\\RtssRun.exe");
  public static readonly string LLExec_RTX64_rtss_path = Path.Combine(PLC_Bin_Dir, LLExec_RTX64_rtss);
  public static readonly string LLExec_RTX64_conf_path = Path.Combine(PLC_Bin_Dir, LLExec_RTX64_conf);
  public static readonly string OPC_UA_SERVER_PATH = Path.Combine(PLC_Bin_Dir, OPC_UA_SERVER_NAME + ".exe");
  public static readonly string PLC_DEV_LINK_EXE_PATH = Path.Combine(CONTROL_PANEL_Dir, "RennoLix.KINGSTAR.PlcDeviceLink.exe");
}
