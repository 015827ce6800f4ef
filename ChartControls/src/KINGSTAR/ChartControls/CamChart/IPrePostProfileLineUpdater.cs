/*
 * Starts keeping the previous and next profile lines in step with point changes.
 */
namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    public interface IPrePostProfileLineUpdater
    {
        void StartListening();
    }
}
