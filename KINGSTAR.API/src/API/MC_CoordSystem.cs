/*
 * Three coordinate systems numbered 0 to 2; default is mcAxisCoordSystem.
 */
namespace RennoLix.KINGSTAR.API
{
    public enum MC_CoordSystem
    {
        mcAxisCoordSystem = 0,
        mcMachineCoordSystem = 1,
        mcProductCoordSystem = 2
    }
}
