using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.AppCore;

public static class EnumMessageGetter
{
  /// <summary>
  /// States without a listed label fall back to the enum member name, or to the number if the value
  /// is undefined.
  /// </summary>
  public static string GetMessage(this GroupState state)
  {
    switch (state)
    {
      case GroupState.ERROR:
        return "Error";
      case GroupState.DISABLED:
        return "Disabled";
      case GroupState.LOCKED:
        return "Locked";
      case GroupState.STAND_STILL:
        return "Stand Still";
      case GroupState.HOMING:
        return "Homing";
      case GroupState.MOVING:
        return "Moving";
      default:
        return state.ToString("G");
    }
  }

  /// <summary>
  /// Kinematic types without a listed label fall back to the enum member name.
  /// </summary>
  public static string GetMessage(this McKinType kinType)
  {
    switch (kinType)
    {
      case McKinType.MC_KIN_NOTR:
        return "No Transform";
      case McKinType.MC_KIN_PTR:
        return "Pure Translation";
      case McKinType.MC_KIN_DELTA_RRR:
        return "3D Delta type RRR";
      case McKinType.MC_KIN_SCARA_RRPR:
        return "4D SCARA type RRPR";
      default:
        return kinType.ToString("G");
    }
  }
}
