/*
 * Holds one row of the cam table: the master and slave values, the chart X and Y they map to, and
 * the text inputs used while the row is edited. In absolute mode X and Y equal the values. In
 * relative mode they are the previous point's X and Y plus the values, recomputed by
 * UpdateXRelatively and UpdateYRelatively. Text input is validated on each change; an accepted
 * value is stored and reported by index to the change handler, and errors are exposed through
 * INotifyDataErrorInfo. BeginEdit fills the inputs from the values, and EndEdit and CancelEdit
 * clear them.
 */
namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using RennoLix.KINGSTAR.AppCore;
    using RennoLix.KINGSTAR.CurveEquation;
    using MvvmValidation;

    /// <summary>
    /// Definitions of TablePoint:
    ///
    /// Master: X axis, Position
    /// Slave:  Y axis, Position
    ///
    /// When user selects relative position:
    ///    the value user input, the TablePoint's X, Y coordinates are relatively calculated; point in the table is still absolute
    /// </summary>
    public partial class TablePoint : PropertyChangedBase, ITablePoint, INotifyDataErrorInfo, IEditableObject
    {
        public const int TABLE_POINT_IDX_ZERO = 0;
        private readonly IPointEditingLimitationInfo _limitInfo;
        private readonly ICamTablePositionMode _camTablePositionMode;
        private readonly IMasterSlaveValueChangeHandler _masterSlaveValueChangeHandler;
        private readonly IChartPoints _chartPoints;
        private int _index;
        private double _x;
        private double _y;
        private double _masterValue;
        private double _slaveValue;
        private string _masterInput;
        private string _slaveInput;
        private bool _isSelected;
        private double _slaveVelocityRatio;
        private Poly5WithOffset _previousPointsLine;
        private string _masterInputError;
        private string _yInputError;

        public TablePoint(
            double masterValue,
            double slaveValue,
            IPointEditingLimitationInfo limitInfo,
            ICamTablePositionMode camTablePositionMode,
            IMasterSlaveValueChangeHandler masterSlaveValueChangeHandler,
            IChartPoints chartPoints)
        {
            _limitInfo = limitInfo;
            _camTablePositionMode = camTablePositionMode;
            _masterSlaveValueChangeHandler = masterSlaveValueChangeHandler;
            _chartPoints = chartPoints;
            // In absolute mode X and Y follow the entered values; in relative mode they stay 0
            // until they are recomputed from the previous point.
            MasterValue = masterValue;
            SlaveValue = slaveValue;
        }

        public int Index
        {
            get => _index;
            set
            {
                if (_index == value)
                {
                    return;
                }

                _index = value;
                // PreviousPoint is derived from Index, so listeners are told it changed too.
                RaisePropertyChanged(nameof(PreviousPoint));
                RaisePropertyChanged(nameof(Index));
            }
        }

        public double X
        {
            get => _x;
            // X is set only through MasterValue in master-absolute mode or through
            // UpdateXRelatively.
            private set
            {
                if (_x == value)
                {
                    return;
                }

                _x = value;
                RaisePropertyChanged(nameof(X));
            }
        }

        public double Y
        {
            get => _y;
            private set
            {
                if (_y == value)
                {
                    return;
                }

                _y = value;
                RaisePropertyChanged(nameof(Y));
            }
        }

        public void UpdateXRelatively()
        {
            // Reads the predecessor's X, so along a chain the points must be updated in ascending
            // index order. E.g. previous X 90 and MasterValue 30 give X 120; at index 0 the
            // EmptyPoint makes X equal MasterValue.
            X = getRelativeX();
        }

        public void UpdateYRelatively()
        {
            Y = getRelativeY();
        }

        /// <summary>
        /// In master-absolute mode X is the master value itself.
        /// </summary>
        public double MasterValue
        {
            get => _masterValue;
            private set
            {
                // There is no equality guard, so MasterValue raises PropertyChanged even when the
                // value is unchanged.
                _masterValue = value;
                // In relative mode X is left as it was; only UpdateXRelatively moves it.
                if (_camTablePositionMode.IsMasterAbsolute)
                {
                    X = value;
                }
                RaisePropertyChanged(nameof(MasterValue));
            }
        }

        /// <summary>
        /// In slave-absolute mode Y is the slave value itself.
        /// </summary>
        public double SlaveValue
        {
            get => _slaveValue;
            private set
            {
                _slaveValue = value;
                if (_camTablePositionMode.IsSlaveAbsolute)
                {
                    Y = value;
                }
                RaisePropertyChanged(nameof(SlaveValue));
            }
        }

        /// <summary>
        /// MasterInput is the master value entered by user. It depends on PositionMode.IsMasterAbsolute
        /// </summary>
        public string MasterInput
        {
            get => _masterInput;
            set
            {
                if (value == _masterInput)
                {
                    return;
                }

                _masterInput = value;
                RaisePropertyChanged(nameof(MasterInputVal));
                RaisePropertyChanged(nameof(MasterInput));
                // A limit equal to double.MinValue or double.MaxValue becomes null, meaning no
                // bound on that side, so in relative mode only the lower limit applies. The third
                // argument chooses whether the minimum itself is included.
                var result = MasterInputVal.AssertBetween_andNotNull(
                    _limitInfo.MasterValueEditMin != double.MinValue ? _limitInfo.MasterValueEditMin : (double?)null,
                    _limitInfo.MasterValueEditMax != double.MaxValue ? _limitInfo.MasterValueEditMax : (double?)null,
                    _limitInfo.IsMasterValueEditMinAllowed ? IncludeLimit.Min : IncludeLimit.None);
                
                // The error is stored even when it is null, which clears any earlier error.
                _masterInputError = result.FirstErrorOrNull();

                // A rejected input leaves MasterValue and X unchanged and keeps only the error.
                if (result.HasError() == false)
                {
                    MasterValue = MasterInputVal.Value;
                    // The handler runs after the value is stored, so it sees the new MasterValue;
                    // it receives this point's Index.
                    _masterSlaveValueChangeHandler.HandleMasterSlaveValueChange(Index);
                }

                // Raised on both paths; CallerMemberName fills in "MasterInput", the name
                // GetErrors answers to.
                RaiseErrorsChangedEvent();
            }
        }

        /// <summary>
        /// Parsed anew on each read, not cached.
        /// </summary>
        private double? MasterInputVal => MasterInput.ToDouble();

        public string SlaveInput
        {
            get => _slaveInput;
            set
            {
                if (value == _slaveInput)
                {
                    return;
                }

                _slaveInput = value;
                RaisePropertyChanged(nameof(SlaveInputVal));
                RaisePropertyChanged(nameof(SlaveInput));
                // Slave input has no range limits, only the check that the parsed value is not
                // null.
                var result = SlaveInputVal.AssertNotNull();
                _yInputError = result.FirstErrorOrNull();

                if (result.HasError() == false)
                {
                    SlaveValue = SlaveInputVal.Value;
                    _masterSlaveValueChangeHandler.HandleMasterSlaveValueChange(Index);
                }

                RaiseErrorsChangedEvent();
            }
        }

        private double? SlaveInputVal => SlaveInput.ToDouble();

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected == value)
                {
                    return;
                }

                _isSelected = value;
                RaisePropertyChanged(nameof(IsSelected));
            }
        }

        /// <summary>
        /// True while either the master input or the slave input holds an error message.
        /// </summary>
        public bool HasErrors => string.IsNullOrEmpty(_masterInputError) == false || string.IsNullOrEmpty(_yInputError) == false;
        public double SlaveVelocityRatio
        {
            get => _slaveVelocityRatio;
            set
            {
                if (_slaveVelocityRatio == value)
                {
                    return;
                }

                _slaveVelocityRatio = value;
                RaisePropertyChanged(nameof(SlaveVelocityRatio));
            }
        }

        public Poly5WithOffset PreviousToThisLine
        {
            get => _previousPointsLine;
            set
            {
                // Equals also returns true when both are null, so clearing the line twice raises
                // nothing.
                if (Equals(_previousPointsLine, value))
                {
                    return;
                }

                _previousPointsLine = value;
                RaisePropertyChanged(nameof(PreviousToThisLine));
            }
        }

        /// <summary>
        /// Index 0 uses a fresh EmptyPoint at (0, 0); otherwise the row at Index - 1 is used, which
        /// requires Index to match the point's position in TablePoints.
        /// </summary>
        private IPointXYInfo PreviousPoint => Index == 0 ? (IPointXYInfo)new EmptyPoint() : _chartPoints.TablePoints[Index - 1];

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        private void RaiseErrorsChangedEvent([CallerMemberName] string propertyName = null)
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Yields one entry, possibly null, for MasterInput or SlaveInput, and nothing for any
        /// other name.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            switch (propertyName)
            {
                case nameof(MasterInput):
                    yield return _masterInputError;
                    break;
                case nameof(SlaveInput):
                    yield return _yInputError;
                    break;
                default:
                    yield break;
            }
        }

        public void BeginEdit()
        {
            // Assigning the inputs runs their setters, so the current values are validated again
            // and, if accepted, stored and reported to the handler.
            MasterInput = MasterValue.ToPureDigits();
            SlaveInput = SlaveValue.ToPureDigits();
        }

        public void EndEdit()
        {
            MasterInput = null;
            SlaveInput = null;
        }

        /// <summary>
        /// Same as EndEdit. Values accepted while typing were already stored, so cancelling does
        /// not restore the values from before the edit.
        /// </summary>
        public void CancelEdit()
        {
            MasterInput = null;
            SlaveInput = null;
        }

        private void updateSlaveVelocityRatioByRelative() => SlaveVelocityRatio = SlaveValue / MasterValue;

        private double getMasterValueFromRelativeX()
        {
            return X - PreviousPoint.X;
        }

        private double getSlaveValueFromRelativeY()
        {
            return Y - PreviousPoint.Y;
        }

        private double getRelativeX()
        {
            return PreviousPoint.X + MasterValue;
        }

        private double getRelativeY()
        {
            return PreviousPoint.Y + SlaveValue;
        }
    }
}
