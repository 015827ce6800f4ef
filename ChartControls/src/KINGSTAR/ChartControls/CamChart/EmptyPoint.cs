/*
 * Fixed point at (0, 0) whose change event is never raised; TablePoint uses it before index 0.
 */
namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    using System.ComponentModel;

    public class EmptyPoint : IPointXYInfo, INotifyPropertyChanged
    {
        public double X { get; }
        public double Y { get; }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
