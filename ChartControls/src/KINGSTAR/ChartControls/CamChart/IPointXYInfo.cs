/*
 * Chart coordinates of a point with change notification; EmptyPoint and TablePoint implement it.
 */
namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    using System.ComponentModel;

    public interface IPointXYInfo : INotifyPropertyChanged
    {
        double X { get; }

        double Y { get; }
    }
}
