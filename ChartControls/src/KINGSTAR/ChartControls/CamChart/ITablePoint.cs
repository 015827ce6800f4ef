/*
 * One cam table row: its index, entered master and slave values, chart X and Y, selection, slave
 * velocity ratio and the curve from the previous point. UpdateXRelatively and UpdateYRelatively
 * recompute X and Y from the previous point.
 */
namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    using System.ComponentModel;
    using RennoLix.KINGSTAR.CurveEquation;

    public interface ITablePoint : IPointXYInfo, INotifyPropertyChanged
    {
        int Index { get; set; }

        double MasterValue { get; }

        double SlaveValue { get; }

        void SetX(double xValue);

        void SetY(double yValue);

        void UpdateXRelatively();

        void UpdateYRelatively();

        double SlaveVelocityRatio { get; set; }

        bool IsSelected { get; set; }

        Poly5WithOffset PreviousToThisLine { get; set; }
    }
}
