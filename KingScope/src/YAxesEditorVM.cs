/*
 * Lets the user change the side and order of the chart's Y axes by drag and drop. The constructor
 * copies the owner's axes into two lists of YAxis wrappers: left axes in reverse owner order,
 * right axes in owner order. The drop-target methods move wrappers within or between those lists
 * and set flags that highlight an empty target list. OkCommand rebuilds the owner's YAxes from the
 * two lists, sets each axis's alignment from the list it ended in, then updates the grid lines.
 * The owner's collection is not touched until OkCommand runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using GalaSoft.MvvmLight.Command;
using GongSolutions.Wpf.DragDrop;
using RennoLix.KINGSTAR.AppCore;
using SciChart.Charting.Visuals.Axes;

namespace RennoLix.KINGSTAR.Scope
{
    /// <summary>
    /// ViewModel for editing the Y axes of the chart
    /// </summary>
    public class YAxesEditorVM : ValidatableViewModelBase, IDropTarget
    {
        /// <summary>
        /// Constructor for the Y axes editor
        /// </summary>
        public YAxesEditorVM(IYAxesOwner yAxes)
        {
            _yAxesOwner = yAxes;
            LeftAxes = getAxes(AxisAlignment.Left);
            RightAxes = getAxes(AxisAlignment.Right);
        }

        /// <summary>
        /// Only Left and Right are accepted; any other alignment throws. Example: owner [A(L),
        /// B(R), C(L), D(R)] gives Left [C, A] and Right [B, D].
        /// </summary>
        private ObservableCollection<YAxis> getAxes(AxisAlignment alignment)
        {
            var axes = new ObservableCollection<YAxis>();

            if (alignment == AxisAlignment.Left)
            {
                // Reverse
                for (int i = _yAxesOwner.YAxes.Count - 1; i > -1; i--)
                {
                    if (_yAxesOwner.YAxes[i].AxisAlignment == alignment)
                    {
                        // The wrapper keeps the owner's IAxis itself, so OkCommand later sets
                        // alignment on the real chart axes.
                        axes.Add(new YAxis(_yAxesOwner.YAxes[i]));
                    }
                }
            }
            else if (alignment == AxisAlignment.Right)
            {
                foreach (var axis in _yAxesOwner.YAxes)
                {
                    if (axis.AxisAlignment == alignment)
                    {
                        axes.Add(new YAxis(axis));
                    }
                }
            }
            else
            {
                throw new NotSupportedException();
            }

            return axes;
        }

        public ObservableCollection<YAxis> LeftAxes
        {
            get { return _leftAxes; }
            set
            {
                // Equals compares references here, so assigning the same collection raises no
                // change events.
                if (Equals(_leftAxes, value))
                    return; //值没有变化时不产生PropertyChanged事件

                _leftAxes = value;
                RaisePropertyChanged("OkCommand");
                RaisePropertyChanged("LeftAxes");
            }
        }

        public ObservableCollection<YAxis> RightAxes
        {
            get { return _rightAxes; }
            set
            {
                if (Equals(_rightAxes, value))
                    return; //值没有变化时不产生PropertyChanged事件

                _rightAxes = value;
                RaisePropertyChanged("OkCommand");
                RaisePropertyChanged("RightAxes");
            }
        }

        private bool _isDragOverEmptyLeftAxes;
        public bool IsDragOverEmptyLeftAxes
        {
            get { return _isDragOverEmptyLeftAxes; }
            private set
            {
                if (_isDragOverEmptyLeftAxes == value)
                    return; //值没有变化时不产生PropertyChanged事件

                _isDragOverEmptyLeftAxes = value;
                RaisePropertyChanged();
            }
        }

        private bool _isDragOverEmptyRightAxes;
        public bool IsDragOverEmptyRightAxes
        {
            get { return _isDragOverEmptyRightAxes; }
            private set
            {
                if (_isDragOverEmptyRightAxes == value)
                    return; //值没有变化时不产生PropertyChanged事件

                _isDragOverEmptyRightAxes = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// A YAxis dragged over any item other than itself gets an insert marker and a Move effect;
        /// other data or a drag over itself leaves the effects as they were.
        /// </summary>
        void IDropTarget.DragOver(IDropInfo dropInfo)
        {
            var sourceItem = dropInfo.Data as YAxis;
            var targetItem = dropInfo.TargetItem as YAxis;
            var targetCollection = (IList)dropInfo.TargetCollection;

            if (sourceItem != null)
            {
                if (sourceItem != targetItem)
                {
                    dropInfo.DropTargetAdorner = DropTargetAdorners.Insert;
                    dropInfo.Effects = DragDropEffects.Move;
                }
            }

            // An empty target list is highlighted; any empty list that is not LeftAxes counts as
            // the right list. The flags are only cleared by Drop or DragLeaved.
            if (targetCollection.Count == 0)
            {
                if (targetCollection == LeftAxes)
                {
                    IsDragOverEmptyLeftAxes = true;
                }
                else
                {
                    IsDragOverEmptyRightAxes = true;
                }
            }
        }

        void IDropTarget.Drop(IDropInfo dropInfo)
        {
            var sourceItem = dropInfo.Data as YAxis;
            var targetItem = dropInfo.TargetItem as YAxis;
            var sourceCollection = (IList)dropInfo.DragInfo.SourceCollection;
            var targetCollection = (IList)dropInfo.TargetCollection;

            // Between lists the item is removed from its source, then inserted at the target
            // position, or at 0 when there is no target item, as with an empty list.
            if (sourceCollection != targetCollection)
            {
                sourceCollection.Remove(sourceItem);

                int targetIndex = targetItem == null
                    ? 0
                    : getDropIndex(dropInfo.InsertPosition, targetCollection.IndexOf(targetItem));
                targetCollection.Insert(targetIndex, sourceItem);
            }
            else
            {
                // Within one list the copy is inserted first and the old entry removed afterwards.
                // Example: [A, B, C], A (index 0) dropped after C: insert at 3 gives [A, B, C, A];
                // 3 > 0, so index 0 is removed, giving [B, C, A]. C (index 2) dropped before A:
                // insert at 0 gives [C, A, B, C]; 0 is not > 2, so index 3 is removed. A drop on
                // empty space in the same list does nothing.
                if (targetItem != null)
                {
                    int targetIndex = getDropIndex(dropInfo.InsertPosition, sourceCollection.IndexOf(targetItem));
                    sourceCollection.Insert(targetIndex, sourceItem);

                    int removalIndex = targetIndex > dropInfo.DragInfo.SourceIndex ?
                          dropInfo.DragInfo.SourceIndex : dropInfo.DragInfo.SourceIndex + 1;
                    sourceCollection.RemoveAt(removalIndex);
                }
            }

            IsDragOverEmptyLeftAxes = false;
            IsDragOverEmptyRightAxes = false;
        }

        private static int getDropIndex(RelativeInsertPosition insertPosition, int targetItemIndex)
        {
            // The insert position is a flags value, so HasFlag picks out "after" even when other
            // flags such as target-centre are also set.
            return insertPosition.HasFlag(RelativeInsertPosition.AfterTargetItem)
                ? targetItemIndex + 1
                : targetItemIndex;
        }

        internal void DragLeaved()
        {
            IsDragOverEmptyLeftAxes = false;
            IsDragOverEmptyRightAxes = false;
        }

        /// <summary>
        /// Create Ok command.
        /// </summary>        
        public RelayCommand OkCommand
        {
            get
            {
                // Created on first access and cached, so every binding gets the same command
                // instance.
                return _OkCommand ?? (_OkCommand = new RelayCommand(
                    () =>
                    {
                        // The owner's list is cleared and refilled from the edited lists. Walking
                        // Left backwards undoes the reversal from getAxes: Left [C, A] and Right
                        // [B, D] give [A, C, B, D].
                        _yAxesOwner.YAxes.Clear();

                        for (int i = LeftAxes.Count - 1; i > -1; i--)
                        {
                            LeftAxes[i].InnerAxis.AxisAlignment = AxisAlignment.Left;
                            _yAxesOwner.YAxes.Add(LeftAxes[i].InnerAxis);
                        }

                        for (int i = 0; i < RightAxes.Count; i++)
                        {
                            RightAxes[i].InnerAxis.AxisAlignment = AxisAlignment.Right;
                            _yAxesOwner.YAxes.Add(RightAxes[i].InnerAxis);
                        }

                        // Called after both lists are written back, so grid lines follow the new
                        // axis order.
                        _yAxesOwner.UpdateYAxisGridLine();
                    }
                ));
            }
        }

        private readonly IYAxesOwner _yAxesOwner;
        private RelayCommand _OkCommand;
        private ObservableCollection<YAxis> _leftAxes;
        private ObservableCollection<YAxis> _rightAxes;
    }

    /// <summary>
    /// Snapshot of an axis for the editor lists: id, title and brush are read once in the
    /// constructor and do not follow later changes to the axis.
    /// </summary>
    public class YAxis
    {
        public IAxis InnerAxis;

        public YAxis(IAxis axis)
        {
            InnerAxis = axis;

            // With the channel prefix the id minus that prefix becomes ChannelId (prefix "P", id
            // "P12" gives "12"); any other id gives an empty string. Replace removes every
            // occurrence of the prefix.
            ChannelId = InnerAxis.Id.StartsWith(Channel.Y_AXIS_ID_PREFIX) ? InnerAxis.Id.Replace(Channel.Y_AXIS_ID_PREFIX, "") : "";
            Title = InnerAxis.AxisTitle;
            // The list shows the axis's tick-text brush as the channel colour.
            ChannelColorBrush = InnerAxis.TickTextBrush;
        }

        public string ChannelId { get; set; }

        public string Title { get; set; }

        public Brush ChannelColorBrush { get; set; }
    }
}
