/*
 * Extension methods giving readable labels for group states and kinematic types. Values without a
 * dedicated case fall back to the enum's general-format text.
 */
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.AppCore;

public static class EnumMessageGetter
{
  public static string GetMessage(this GroupState state)
  {
    switch (state)
    {
      case GroupState.groupErrorStop:
        return "Error";
      case GroupState.groupDisabled:
        return "Disabled";
      case GroupState.groupLocked:
        return "Locked";
      case GroupState.groupStandStill:
        return "Stand Still";
      case GroupState.groupHoming:
        return "Homing";
      case GroupState.groupMoving:
        return "Moving";
      default:
        // Format "G" yields the member name, or the number when the value matches no named member.
        return state.ToString("G");
    }
  }

  public static string GetMessage(this McKinType kinType)
  {
    switch (kinType)
    {
      case McKinType.kinNone:
        return "No Transform";
      case McKinType.kinCartesian3D1:
        return "Pure Translation";
      case McKinType.kinDelta3D1:
        return "3D Delta type RRR";
      case McKinType.kinSCARA4D1:
        return "4D SCARA type RRPR";
      default:
        return kinType.ToString("G");
    }
  }
}
