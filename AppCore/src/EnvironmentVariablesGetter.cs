/*
 * Reads three install-location environment variables from the process environment. The Get methods
 * throw when a variable is missing or empty, while the existence check lets callers test the
 * KINGSTARDir variable without catching.
 */
using System;

namespace RennoLix.KINGSTAR.AppCore;

public static class EnvironmentVariablesGetter
{
  private const string RTX64Dir = "RTX64Dir";
  public const string KINGSTARDir = "KINGSTARDir";
  private const string RTX64Common = "RTX64Common";

  public static string GetRTX64Dir()
  {
    var value = Environment.GetEnvironmentVariable(RTX64Dir); //C:\Program Files\RennoLix\RTX64 4.1;
    // An empty value is treated the same as an unset one, so the caller gets an exception naming
    // the variable rather than an empty path.
    if (string.IsNullOrEmpty(value))
    {
      throw new Exception($"Failed to find environment variable {RTX64Dir}");
    }

    return value;
  }

  public static bool IsKINGSTARDirEnvVarExists()
  {
    return !string.IsNullOrEmpty(Environment.GetEnvironmentVariable(KINGSTARDir));
  }

  public static string GetKINGSTARDir()
  {
    var value = Environment.GetEnvironmentVariable(KINGSTARDir); //C:\Program Files\RennoLix\KINGSTAR;
    if (string.IsNullOrEmpty(value))
    {
      throw new Exception($"Failed to find environment variable {KINGSTARDir}");
    }

    return value;
  }

  public static string GetRTX64Common()
  {
    var value = Environment.GetEnvironmentVariable(RTX64Common); //C:\RTX64Common;
    if (string.IsNullOrEmpty(value))
    {
      throw new Exception($"Failed to find environment variable {RTX64Common}");
    }

    return value;
  }
}
