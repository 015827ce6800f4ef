/*
 * TablePoint calls this with its index after accepting a new master or slave input.
 */
namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    public interface IMasterSlaveValueChangeHandler
    {
        void HandleMasterSlaveValueChange(int pointIndex);
    }
}
