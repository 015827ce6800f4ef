/*
 * Keeps the cam table's points in two index-aligned stores: an observable list of ITablePoint
 * exposed read-only as TablePoints, and the chart's XY data series with one SelectedPointMetadata
 * per entry. Inserts, removals and resets renumber Index from the first affected position and, in
 * relative modes, recompute X and Y from there in both stores. Every mutation then raises
 * PointsChanged beside a more specific event. Selection goes through SelectedPoints, which mirrors
 * flags onto both stores and is paused during batch removal.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using RennoLix.KINGSTAR.AppCore;
using log4net;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Model.DataSeries;

namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    public class ChartPointRepository
        : PropertyChangedBase,
            IChartPointRepository
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// PointsChanged accompanies every point mutation. It fires after PointAdded, PointRemoved
        /// or PointEdited, but before BatchPointsRemoved and PointsReset. Selection changes raise
        /// none of these events.
        /// </summary>
        public event EventHandler PointsChanged;
        public event EventHandler<BatchPointsRemovedArgs> BatchPointsRemoved;
        public event EventHandler<PointAddedEventArgs> PointAdded;
        public event EventHandler<PointRemovedEventArgs> PointRemoved;
        public event EventHandler<PointEditedEventArgs> PointEdited;
        public event EventHandler PointsReset;

        /// <summary>
        /// This series must keep the same length and order as _tablePoints, because Metadata[i],
        /// XValues[i] and YValues[i] are addressed by table index throughout.
        /// </summary>
        private readonly XyDataSeries<double, double> _dataSeries;
        private readonly ICamTablePositionMode _tablePositionMode;

        /// <summary>
        /// ResetPoints replaces this list rather than clearing it, and then rebuilds the
        /// TablePoints wrapper, because a read-only wrapper keeps viewing the list it was built on.
        /// </summary>
        private ObservableCollection<ITablePoint> _tablePoints = new ObservableCollection<ITablePoint>();
        private ReadOnlyObservableCollection<ITablePoint> _tablePointReadOnlyPointCollection;
        private readonly List<ITablePoint> _selectedPoints = new List<ITablePoint>();

        public ChartPointRepository(IChartData chartData, ICamTablePositionMode tablePositionMode)
        {
            _dataSeries = chartData.DataSeries;
            _tablePositionMode = tablePositionMode;
            DataLine = chartData.DataLine;
            PointEditingLimitationInfo = new PointEditingLimitationInfo(_tablePositionMode);
            //發布的僅供讀取的屬性
            TablePoints = new ReadOnlyObservableCollection<ITablePoint>(_tablePoints);
            // TablePoints must exist before this call, which reads it while renumbering; the
            // repository therefore starts with one point at master 0, slave 0, index 0.
            InsertPoint(0, 0, 0);
        }

        public ReadOnlyObservableCollection<ITablePoint> TablePoints
        {
            get { return _tablePointReadOnlyPointCollection; }
            set
            {
                if (Equals(_tablePointReadOnlyPointCollection, value))
                {
                    return;
                }

                _tablePointReadOnlyPointCollection = value;
                RaisePropertyChanged(nameof(TablePoints));
            }
        }

        //X方向上第一個點與最後一個點的長度，命名爲XProfileSpan簡單方便。爲什麼這個方法放到DataPointRepository中呢，因爲UI中也有一種數據叫做XProfileSpan，理論上並不相同。UI中的XProfileSpan只需要實時更新UI聯動修改值，而DataPoint中的XProfileSpan是這個屬性的真實值。
        public double GetXProfileSpan()
        {
            // With points at X 0, 10 and 25 the span is 25 - 0 = 25; a single point gives 0, as
            // does an empty list.
            if (TablePoints.Count > 0)
            {
                return TablePoints.Last().X - TablePoints[0].X;
            }

            return 0;
        }

        //Y方向上第一個點與最後一個點的長度，命名爲YProfileSpan簡單方便。爲什麼這個方法放到DataPointRepository中呢，因爲UI中也有一種數據叫做YProfileSpan，理論上並不相同。UI中的YProfileSpan只需要實時更新UI聯動修改值，而DataPoint中的YProfileSpan是這個屬性的真實值。
        public double GetYProfileSpan()
        {
            if (TablePoints.Count > 0)
            {
                return TablePoints.Last().Y - TablePoints[0].Y;
            }

            return 0;
        }

        public LineRenderableSeriesViewModel DataLine { get; }
       
        public IReadOnlyList<ITablePoint> SelectedPoints
        {
            get { return _selectedPoints; }
            // While paused, the assignment is dropped entirely: the flags and the stored list stay
            // unchanged and no notification is raised.
            set
            {
                //當觸發自動數據重整重繪時，會觸發數據點Selected，該操作會在chart中添加slected marker，會影響repaintAll結果，
                //，此時停止數據點的selected操作來保證當selected marker正確
                //when rebind motion data and trigger repaint, die to datapoint selected mark,
                // will trigger selected operation to create selected marker, in TableControlVM's method repaintAllLines
                if (_pauseUpdateSelected)
                {
                    //do nothing
                }
                else
                {
                    // Clearing runs over the full TablePoints count, which relies on the series
                    // holding the same number of metadata entries.
                    for (var i = 0; i < TablePoints.Count; i++)
                    {
                        TablePoints[i].IsSelected = false;
                        _dataSeries.Metadata[i].IsSelected = false;
                    }

                    _selectedPoints.Clear();
                    // Each given point is flagged through its Index, so Index must be current. A
                    // null value throws here. The series is then passed to
                    // CamChartHelper.ForceUpdateSeriesOnChart before the property change is
                    // raised.
                    foreach (var point in value)
                    {
                        _selectedPoints.Add(point);
                        point.IsSelected = true;
                        _dataSeries.Metadata[point.Index].IsSelected = true;
                    }

                    CamChartHelper.ForceUpdateSeriesOnChart(_dataSeries);
                    RaisePropertyChanged(nameof(SelectedPoints));
                }
            }
        }

        //returns null if xValue is larger than all
        public int? FirstIndexLarger(double xValue)
        {
            return _tablePoints.FirstIndexGreater(e => xValue.CompareTo(e.X));
        }

        /// <summary>
        /// pointIndex may range from 0 to the current count. The table insert and renumbering come
        /// before the series insert, so point.X and point.Y already hold their recomputed values.
        /// For example, inserting at 1 into [A, B] gives [A, new, B], and B's Index moves from 1 to
        /// 2.
        /// </summary>
        public ITablePoint InsertPoint(double masterValue, double slaveValue, int pointIndex)
        {
            var point = new TablePoint(
                masterValue,
                slaveValue,
                PointEditingLimitationInfo,
                _tablePositionMode,
                this,
                this);
            _tablePoints.Insert(pointIndex, point);
            UpdateTablePointsIndexAndRelativeXY(pointIndex);

            // Each new entry gets fresh metadata, so its selection flag starts cleared.
            _dataSeries.Insert(pointIndex, point.X, point.Y, new SelectedPointMetadata());
            // In relative modes the later points shifted in the table, so their series coordinates
            // are copied again from pointIndex on.
            UpdateChartPointsXYIfRelative(pointIndex);
            RaisePointAdded(pointIndex);
            RaisePointsChanged();

            return point;
        }

        /// <summary>
        /// Renumbering and relative recomputation start at the removed index, where the former next
        /// point now sits. RaisePointRemoved runs after removal because it compares against the
        /// shortened list.
        /// </summary>
        public void RemovePointAt(int index)
        {
            RevmoveFromLists(index);
            UpdateTablePointsIndexAndRelativeXY(index);
            UpdateChartPointsXYIfRelative(index);
            RaisePointRemoved(index);
            RaisePointsChanged();
        }

        private void RevmoveFromLists(int index)
        {
            // Removes from both stores at the same index to keep them aligned; it neither
            // renumbers nor raises events and leaves both to its callers.
            _dataSeries.RemoveAt(index);
            _tablePoints.RemoveAt(index);
        }

        public void RemoveAllSelected()
        {
            if (_selectedPoints.Count == 0)
            {
                return;
            }

            // Any SelectedPoints assignment made while indexes shift during the batch becomes a
            // no-op.
            _pauseUpdateSelected = true;

            // Removing in descending order keeps pending indexes valid. With selected indexes 1
            // and 3, index 3 goes first and then 1; ascending order would have moved the old index
            // 3 to 2 before its turn.
            var selectedPointIndexs =
                SelectedPoints.Select(e => e.Index).OrderByDescending(e => e).ToList();
            foreach (var index in selectedPointIndexs)
            {
                RevmoveFromLists(index);
            }

            // After the descending sort the last entry is the smallest removed index, the first
            // place where indexes and relative values can differ. The list is never empty here.
            UpdateTablePointsIndexAndRelativeXY(selectedPointIndexs.Last());
            UpdateChartPointsXYIfRelative(selectedPointIndexs.Last());
            // The stored selection is cleared directly rather than through SelectedPoints, so no
            // SelectedPoints change notification is raised.
            _selectedPoints.Clear();
            RaisePointsChanged();

            _pauseUpdateSelected = false;

            // This event fires once, after selection updates resume, with every deleted index in
            // descending order plus the new last index; no per-point PointRemoved is raised.
            RaiseBatchPointsRemoved(selectedPointIndexs, TablePoints.LastIndex());
        }

        /// <summary>
        /// Call this after a point's master or slave value has changed. An absolute axis copies
        /// only that point's coordinate into the series; a relative axis recomputes and copies from
        /// pointIndex to the end. A branch runs only when its mode flag is true.
        /// </summary>
        public void HandleMasterSlaveValueChange(int pointIndex)
        {
            if (_tablePositionMode.IsMasterAbsolute == true)
            {
                _dataSeries.XValues[pointIndex] = TablePoints[pointIndex].X;
            }

            if (_tablePositionMode.IsSlaveAbsolute == true)
            {
                _dataSeries.YValues[pointIndex] = TablePoints[pointIndex].Y;
            }

            UpdateTablePointsXYIfRelative(pointIndex);
            UpdateChartPointsXYIfRelative(pointIndex);
            CamChartHelper.ForceUpdateSeriesOnChart(_dataSeries);
            RaisePointEdited(pointIndex);
            RaisePointsChanged();
        }

        /// <summary>
        /// Moves the point at index to the given chart coordinates; a null coordinate stays as it
        /// is. The chart series and later relative points follow as after a typed edit.
        /// </summary>
        public void EditPoint(int index, double? newX, double? newY)
        {
            // Even with both coordinates null, HandleMasterSlaveValueChange still runs: it
            // recopies the series values, forces a series update and raises PointEdited and
            // PointsChanged.
            if (newX.HasValue)
            {
                TablePoints[index].SetX(newX.Value);
            }

            if (newY.HasValue)
            {
                TablePoints[index].SetY(newY.Value);
            }

            HandleMasterSlaveValueChange(index);
        }

        public IPointEditingLimitationInfo PointEditingLimitationInfo { get; }

        private void RaisePointsChanged()
        {
            PointsChanged?.Invoke(this, EventArgs.Empty);
        }

        private void RaiseBatchPointsRemoved(List<int> deletedIndexes, int lastIndex)
        {
            BatchPointsRemoved?.Invoke(this, new BatchPointsRemovedArgs(deletedIndexes, lastIndex));
        }

        private void RaisePointAdded(int newPointIndex)
        {
            PointAdded?.Invoke(this, new PointAddedEventArgs(newPointIndex));
        }

        /// <summary>
        /// The flag compares the removed index with one past the new last index, so this must run
        /// after the point has left the list.
        /// </summary>
        private void RaisePointRemoved(int removedPointIndex)
        {
            PointRemoved?.Invoke(this, new PointRemovedEventArgs(
                removedPointIndex,
                 removedPointIndex == TablePoints.LastIndex()+1
                ));
        }

        private void RaisePointEdited(int pointIndex)
        {
            PointEdited?.Invoke(this, new PointEditedEventArgs(pointIndex));
        }

        private void RaisePointsReset()
        {
            PointsReset?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Points are renumbered before the relative recomputation, so that step sees every point
        /// already carrying its final Index.
        /// </summary>
        private void UpdateTablePointsIndexAndRelativeXY(int startIndex)
        {
            UpdateTablePointsIndex(startIndex);
            UpdateTablePointsXYIfRelative(startIndex);
        }

        /// <summary>
        /// Only positions from startIndex on are renumbered; earlier points keep their place after
        /// an insert or removal at startIndex.
        /// </summary>
        private void UpdateTablePointsIndex(int startIndex)
        {
            for (var i = startIndex; i < TablePoints.Count; i++)
            {
                TablePoints[i].Index = i;
            }
        }

        private void UpdateTablePointsXYIfRelative(int startIndex)
        {
            if (_tablePositionMode.IsMasterRelative == true)
            {
                UpdateTableXRelatively(startIndex);
            }

            if (_tablePositionMode.IsSlaveRelative == true)
            {
                UpdateTableYRelatively(startIndex);
            }
        }

        /// <summary>
        /// Walks forward from startIndex to the end and leaves earlier points untouched; the Y
        /// variant below does the same.
        /// </summary>
        private void UpdateTableXRelatively(int startIndex)
        {
            for (var i = startIndex; i < TablePoints.Count; i++)
            {
                TablePoints[i].UpdateXRelatively();
            }
        }

        private void UpdateTableYRelatively(int startIndex)
        {
            for (var i = startIndex; i < TablePoints.Count; i++)
            {
                TablePoints[i].UpdateYRelatively();
            }
        }

        /// <summary>
        /// Copies table X and Y into the series only for relative axes, from startIndex on.
        /// Absolute coordinates are written at insert, at reset, or in HandleMasterSlaveValueChange
        /// instead.
        /// </summary>
        private void UpdateChartPointsXYIfRelative(int startIndex)
        {
            if (_tablePositionMode.IsMasterRelative == true)
            {
                for (var i = startIndex; i < TablePoints.Count; i++)
                {
                    _dataSeries.XValues[i] = TablePoints[i].X;
                }
            }

            if (_tablePositionMode.IsSlaveRelative == true)
            {
                for (var i = startIndex; i < TablePoints.Count; i++)
                {
                    _dataSeries.YValues[i] = TablePoints[i].Y;
                }
            }
        }

        //pause updateselected becaue datarepraint will trigger update datapoint's selected status
        // which will also update on chart.so wen rebind data , we pause this
        private bool _pauseUpdateSelected = false;

        /// <summary>
        /// slaveValues needs at least as many entries as masterValues, or createPoints throws
        /// IndexOutOfRangeException; extra entries are ignored. The new points get their Index in
        /// the renumber call here. Listeners on the old collection see no item changes, so they
        /// must react to the TablePoints property change or to PointsReset.
        /// </summary>
        public void ResetPoints(double[] masterValues, double[] slaveValues)
        {
            _tablePoints
                = new ObservableCollection<ITablePoint>(createPoints(masterValues, slaveValues));
            TablePoints = new ReadOnlyObservableCollection<ITablePoint>(_tablePoints);
            UpdateTablePointsIndexAndRelativeXY(0);

            // The series is rebuilt only after the table values are final, so the two stores line
            // up again and every selection flag starts cleared.
            _dataSeries.Clear();
            foreach (var point in _tablePoints)
            {
                _dataSeries.Append(point.X, point.Y, new SelectedPointMetadata());
            }

            RaisePointsChanged();
            RaisePointsReset();
        }

        private List<ITablePoint> createPoints(double[] masterValues, double[] slaveValues)
        {
            var dataCount = masterValues.Length;
            var pointList = new List<ITablePoint>();
            for (var i = 0; i < dataCount; i++)
            {
                pointList.Add(
                    new TablePoint(
                        masterValues[i],
                        slaveValues[i],
                        PointEditingLimitationInfo,
                        _tablePositionMode,
                        this,
                        this));
            }

            return pointList;
        }

        /// <summary>
        /// In absolute mode master values must strictly increase; for example 0, 10, 10 fails at
        /// the third point because 10 &lt;= 10. In relative mode every master value after the first
        /// must be positive; 0, 5, 0 fails. An empty or single-point table passes either way.
        /// </summary>
        public bool ValidMasterCoordinate(bool isAbsolute)
        {
            if (isAbsolute)
            {
                for (var i = 1; i < TablePoints.Count; i++)
                {
                    if (TablePoints[i].MasterValue <= TablePoints[i - 1].MasterValue)
                    {
                        return false;
                    }
                }
                return true;
            }

            return
                TablePoints.Skip(1).Select(e => e.MasterValue)
                    .All(e => e > 0);

        }
    }
}
