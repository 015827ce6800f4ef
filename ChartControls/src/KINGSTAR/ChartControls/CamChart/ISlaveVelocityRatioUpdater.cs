/*
 * Starts keeping each point's slave velocity ratio in step with point changes.
 */
namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    public interface ISlaveVelocityRatioUpdater
    {
        void StartListening();
    }
}
