/*
 * Three cam switch settings; the default value zero is camsNotUsed.
 */
namespace RennoLix.KINGSTAR.API
{
    public enum MC_CamSwitchSetting
    {
        camsNotUsed = 0,
        camsContinuous = 1,
        camsOnTime = 2
    }
}
