/*
 * Mutable value pair counting locked axes and locked I/O modules.
 */
using System.Runtime.CompilerServices;

namespace KsTuning.RennoTo
{
  public struct LockedInfo
  {
    public int LockedAxesCount;
    public int LockedIoModulesCount;
  }
}
