using System;
using System.IO;
using static RennoLix.KINGSTAR.AppCore.KsRuntimeConstants;

namespace RennoLix.KINGSTAR.AppCore;
/// <summary>
///   This is the runtime and RIS configuration related constant [both runtime and RIS need to enlarge their shared memory together at
/// same name<para />
/// <remarks>DO NOT MOVE FROM THIS PROJECT!</remarks>
/// </summary>
public static class KsRuntimeInfo
{
  public const string LOG_MEMORY_NAME = "KSLogSpace";

  /// <summary>
  ///   data will fill into log memory: event ID + payload. The payload size varies, if it is
  ///   less than 8 bytes, runtime or RIS will add "noise data" into event until it is exactly 8
  ///   bytes.<para />
  ///   <remarks>DO NOT MOVE FROM THIS PROJECT!</remarks>
  /// </summary>
  public const int LOG_DATA_BYTE_OFFSET = 8;

  public const int MAX_LOG_MEMORY_CYCLES_FOR_UNLIMITED_LOG = 6_000_000;

  /// <summary>
  ///   Get the optional/alternative path to KSruntime.rtss
  /// </summary>
  public static readonly string OPTIONAL_KINGSTARDir = string.IsNullOrEmpty(System.Environment.GetEnvironmentVariable("KINGSTARDir"))
                                                         ? "KINGSTAR_MOTION_NOT_INSTALLED"
                                                         : System.Environment.GetEnvironmentVariable("KINGSTARDir");

  /// <summary>
  /// Produces &lt;KINGSTARDir&gt;\bin\KSruntime.rtss, or
  /// KINGSTAR_MOTION_NOT_INSTALLED\bin\KSruntime.rtss as a relative path when the variable is
  /// absent.
  /// </summary>
  public static readonly string OPTIONAL_KSM64_PATH = Path.Combine(OPTIONAL_KINGSTARDir, @"bin", KS_RUNTIME_RTSS);
}
