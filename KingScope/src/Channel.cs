/*
 * Models one scope channel as a Y axis that never has children. It records a data source (a slave
 * entry or a user variable), the variable and I/O offset read from it, and its log data type,
 * colour and owning channel group. Each setter ignores unchanged values, then raises change
 * notifications for the derived display strings that depend on it, so bound views refresh both the
 * raw value and its text. Moving between groups goes through ParentGroup, which reports the old
 * and new group through ChannelGroupChangeNeeded. Deletion is a flag: it detaches the channel from
 * its group first and then marks it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.Scope
{
    public class Channel : YAxisBase
    {
        /// <summary>
        /// Combined with Id to form SciChartYAxisId.
        /// </summary>
        public static readonly string Y_AXIS_ID_PREFIX = "Channel_";

        private bool _isDeleted;
        private bool _isVisibleOnChart;
        private LogType _logType;
        private KsLogVariable _variable;
        private int _ioOffset;
        private KsLogDataType _dataType;
        private SlaveInfo? _slaveInfo;
        private UserVariableInfo _userVariableInfo;
        private Color _color;
        private IChannelGroup _channelGroup;

        #region Constructors

        /// <summary>
        /// Reset runs through the public setters, so a new channel starts as an Axis source with no
        /// variable, DWord data and no slave or user-variable info. IoOffset and Color keep their
        /// field defaults.
        /// </summary>
        public Channel(int id = 0)
        {
            Id = id;
            Reset();
        }

        #endregion

        #region Public properties

        public override bool IsChannelGroup => false;

        public override IYAxis Parent => ParentGroup;

        /// <summary>
        /// A fresh empty list is returned on every read, so a channel is always a leaf in the axis
        /// tree.
        /// </summary>
        public override IList<IYAxis> Children => new List<IYAxis>();

        public bool IsDeleted
        {
            get { return _isDeleted; }
            // The group is cleared before the flag is set because ParentGroup throws on any
            // assignment once IsDeleted is true; swapping the two steps would throw. Clearing the
            // group also raises ChannelGroupChangeNeeded with a null new group. Un-deleting only
            // clears the flag and does not restore a group.
            set
            {
                if (_isDeleted == value) return;
                if (value)
                {
                    ParentGroup = null;
                }
                _isDeleted = value;
                RaisePropertyChanged("IsDeleted");
            }
        }

        public bool IsVisibleOnChart
        {
            get { return _isVisibleOnChart; }
            set
            {
                if (_isVisibleOnChart == value) return;
                _isVisibleOnChart = value;
                RaisePropertyChanged("IsVisibleOnChart");
            }
        }

        public LogType LogType
        {
            get { return _logType; }
            // Switching source kind changes which info object Index, UserVariableId and both
            // sections read from, so all of them are announced again.
            set
            {
                if (_logType == value) return;
                _logType = value;
                RaisePropertyChanged("Index");
                RaisePropertyChanged("UserVariableId");
                RaisePropertyChanged("Section1Display");
                RaisePropertyChanged("Section1Tooltip");
                RaisePropertyChanged("ChannelDisplay");
                RaisePropertyChanged("Section2Display");
                RaisePropertyChanged("Section2Tooltip");
                RaisePropertyChanged("LogType");
            }
        }

        /// <summary>
        /// Precondition: with LogType UserVariable, UserVariableInfo must be non-null; otherwise
        /// SlaveInfo must have a value, since reading Value of an empty nullable throws
        /// InvalidOperationException. A freshly Reset channel meets neither condition, so Index
        /// must not be read until a source is assigned.
        /// </summary>
        public int Index => LogType == LogType.UserVariable ? UserVariableInfo.Index : SlaveInfo.Value.Index;

        /// <summary>
        /// Zero stands for no user variable whenever the source is not a user variable.
        /// </summary>
        public ulong UserVariableId => LogType == LogType.UserVariable ? UserVariableInfo.Id : 0;

        public KsLogVariable Variable
        {
            get { return _variable; }
            set
            {
                if (_variable == value) return;
                _variable = value;
                RaisePropertyChanged("Section2Display");
                RaisePropertyChanged("Section2Tooltip");
                RaisePropertyChanged("ChannelDisplay");
                RaisePropertyChanged("Variable");
            }
        }

        public int IoOffset
        {
            get { return _ioOffset; }
            set
            {
                if (_ioOffset == value) return;
                _ioOffset = value;
                RaisePropertyChanged("Section2Display");
                RaisePropertyChanged("Section2Tooltip");
                RaisePropertyChanged("ChannelDisplay");
                RaisePropertyChanged("IoOffset");
            }
        }

        /// <summary>
        /// Only the tooltip shows the data type, so Section2Display and ChannelDisplay are not
        /// announced here.
        /// </summary>
        public KsLogDataType LogDataType
        {
            get { return _dataType; }
            set
            {
                if (_dataType == value) return;
                _dataType = value;
                RaisePropertyChanged("Section2Tooltip");
                RaisePropertyChanged("LogDataType");
            }
        }

        /// <summary>
        /// For example, Id 3 gives "Channel_3".
        /// </summary>
        public override string SciChartYAxisId => $"{Y_AXIS_ID_PREFIX}{Id}";

        public SlaveInfo? SlaveInfo
        {
            get { return _slaveInfo; }
            set
            {
                // Nullable.Equals treats two empty values as equal and otherwise compares the
                // contained values.
                if (Nullable.Equals(_slaveInfo, value)) return;
                _slaveInfo = value;
                RaisePropertyChanged("Index");
                RaisePropertyChanged("Section1Display");
                RaisePropertyChanged("Section1Tooltip");
                RaisePropertyChanged("ChannelDisplay");
                RaisePropertyChanged("SlaveInfo");
            }
        }

        public UserVariableInfo UserVariableInfo
        {
            get { return _userVariableInfo; }
            set
            {
                if (Equals(_userVariableInfo, value)) return;
                _userVariableInfo = value;
                RaisePropertyChanged("Index");
                RaisePropertyChanged("UserVariableId");
                RaisePropertyChanged("Section1Display");
                RaisePropertyChanged("Section1Tooltip");
                RaisePropertyChanged("ChannelDisplay");
                RaisePropertyChanged("UserVariableInfo");
            }
        }

        /// <summary>
        /// Null means no source is chosen yet; an empty string means a source is chosen but has no
        /// display text.
        /// </summary>
        public string Section1Display => LogType == LogType.UserVariable
            ? (UserVariableInfo == null ? null : UserVariableInfo.DisplayText ?? "")
            : (SlaveInfo.HasValue ? SlaveInfo.Value.DisplayText ?? "" : null);

        /// <summary>
        /// User variables show their fuller text as the tooltip; slave sources reuse the short
        /// display.
        /// </summary>
        public string Section1Tooltip => LogType == LogType.UserVariable
            ? (UserVariableInfo == null ? null : UserVariableInfo.FullDisplayText ?? "")
            : Section1Display;

        public string Section2Display
        {
            get
            {
                if (LogType == LogType.UserVariable) return null;
                // Digital inputs and outputs are addressed by offset. The text is the translated
                // direction word, the translated offset word and IoOffset, so an input at offset 4
                // ends in "4". Any other variable shows its translation.
                if (Variable == KsLogVariable.logDigitalInputs || Variable == KsLogVariable.logDigitalOutputs)
                {
                    var ioDisplayName = Variable ==KsLogVariable.logDigitalInputs ?
                        KsLanguage.LAN.INPUT_FIRST_CHAR_CAPITAL : KsLanguage.LAN.OUTPUT_FIRST_CHAR_CAPITAL;
                    return $"{ioDisplayName} {KsLanguage.LAN.OFFSET_LOWER_CASE} {IoOffset}";
                }

                var result = Variable.ToTranslation();
                return result;
            }
        }

        /// <summary>
        /// For digital I/O the tooltip is Section2Display followed by the data type name in
        /// parentheses; every other source reuses Section2Display.
        /// </summary>
        public string Section2Tooltip =>
            LogType == LogType.UserVariable
            ? null
            : Variable == KsLogVariable.logDigitalInputs || Variable == KsLogVariable.logDigitalOutputs
            ? $"{Section2Display} ({LogDataType.ToDataType()})" : Section2Display;

        /// <summary>
        /// Null sections interpolate as empty strings, so a user-variable channel's text ends with
        /// a trailing space.
        /// </summary>
        public string ChannelDisplay => $"{Section1Display} {Section2Display}";

        public Color Color
        {
            get { return _color; }
            set
            {
                if (Color.Equals(_color, value)) return;
                _color = value;
                RaisePropertyChanged(nameof(ColorBrush));
                RaisePropertyChanged("Color");
            }
        }

        /// <summary>
        /// A new brush is created on every read; the Color setter announces this property so
        /// bindings pick up the new brush.
        /// </summary>
        public SolidColorBrush ColorBrush => new SolidColorBrush(Color);

        public IChannelGroup ParentGroup
        {
            get { return _channelGroup; }
            set
            {
                // Deleted channels can neither join nor leave groups; IsDeleted depends on this
                // check to fix the order of its steps.
                if (IsDeleted) throw new InvalidOperationException("Cannot set ParentGroup when deleted");
                if (ReferenceEquals(_channelGroup, value)) return;
                // The arguments capture the previous group before the field is overwritten, so
                // listeners learn both ends of the move.
                var args = new GroupChangeEventArgs(_channelGroup, value, this);
                _channelGroup = value;
                RaiseChannelGroupChangeNeeded(args);
                RaisePropertyChanged("ParentGroup");
                RaisePropertyChanged(nameof(Parent));
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the source selection to an Axis channel with no variable. IoOffset, Color,
        /// IsDeleted and ParentGroup are left unchanged.
        /// </summary>
        public void Reset()
        {
            LogType = LogType.Axis;
            Variable = KsLogVariable.logNone;
            LogDataType = KsLogDataType.logDWord;
            SlaveInfo = null;
            UserVariableInfo = null;
        }

        #endregion

        #region Commands


        private RelayCommand _addCommand;
        /// <summary>
        /// Each command is created on its first read and then cached, so every binding shares one
        /// instance.
        /// </summary>
        public RelayCommand AddCommand
        {
            get
            {
                return _addCommand ??
                    (_addCommand = new RelayCommand(() =>
                    {
                        // Only broadcasts a message through the default messenger, carrying this
                        // channel and the adding flag.
                        Messenger.Default.Send(new AddingOrEditingChannelMessage(this, isAdding: true));
                    }));
            }
        }

        private RelayCommand _removeCommand;
        public RelayCommand RemoveCommand
        {
            get
            {
                return _removeCommand ??
                    (_removeCommand = new RelayCommand(() =>
                    {
                        // The channel is detached from its group and hidden from the chart, but
                        // the object itself remains.
                        IsDeleted = true;
                        IsVisibleOnChart = false;
                    }));
            }
        }

        private RelayCommand _editCommand;
        public RelayCommand EditCommand
        {
            get
            {
                return _editCommand ??
                    (_editCommand = new RelayCommand(() =>
                    {
                        Messenger.Default.Send(new AddingOrEditingChannelMessage(this, isAdding: false));
                    }));
            }
        }

        #endregion

        /// <summary>
        /// Raised from the ParentGroup setter after the field changes and before the ParentGroup
        /// and Parent notifications.
        /// </summary>
        public event EventHandler<GroupChangeEventArgs> ChannelGroupChangeNeeded;

        private void RaiseChannelGroupChangeNeeded(GroupChangeEventArgs args)
        {
            ChannelGroupChangeNeeded?.Invoke(this, args);
        }


    }

}
