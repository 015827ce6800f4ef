/*
 * Combines the point editing, adding, resetting, change-notification and table-access contracts
 * into one repository of cam table points. Adds removal by index or by selection, the
 * selected-point list, editing limits, a general PointsChanged event and a master-coordinate
 * check.
 */
namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using RennoLix.KINGSTAR.CurveEquation;

    public interface IChartPointRepository :
        IPointEditor,
        IMasterSlaveValueChangeHandler,
        IPointsChangeNotifier,
        IChartPoints,
        INotifyPropertyChanged,
        IChartPointsAdder,
        IChartPointsReseter
    {
        void RemovePointAt(int index);

        void RemoveAllSelected();

        IReadOnlyList<ITablePoint> SelectedPoints { get; set; }

        IPointEditingLimitationInfo PointEditingLimitationInfo { get; }

        event EventHandler PointsChanged;

        bool ValidMasterCoordinate(bool value);
    }
}
