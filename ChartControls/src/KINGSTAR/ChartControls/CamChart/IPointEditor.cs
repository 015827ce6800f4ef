/*
 * Edits the point at an index with optional new X and Y values.
 */
namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    public interface IPointEditor
    {
        void EditPoint(int index, double? newX, double? newY);
    }
}
