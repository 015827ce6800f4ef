/*
 * Holds the log type chosen for a channel. It exposes that choice to the UI as BindingItems and to
 * the model as LogTypeSelected. On add, the initial type depends on which kinds of slaves exist;
 * on edit, it is the channel's current type.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RennoLix.KINGSTAR.Scope
{
    public class LogTypeSelectionVM : PropertyChangedBase, ILogTypeSelection, ILogTypeSelectionVM
    {
        #region Fields

        private readonly Channel _channel;
        private readonly IKsSlaves _slaves;

        private BindingItem _selectedLogType;


        #endregion Fields

        #region Constructors

        public LogTypeSelectionVM(bool isAdding, Channel channel, IKsSlaves slaves)
        {
            _channel = channel;
            _slaves = slaves;
            _selectedLogType = isAdding ? GetDefaultLogType().ToBindingItem() : channel.LogType.ToBindingItem();
        }

        #endregion Constructors

        #region Bind to UI

        public IEnumerable<BindingItem> LogTypeValues
        {
            get
            {
                // Builds one item per LogType value, and rebuilds the list on every read.
                return Enum.GetValues(typeof(LogType)).Cast<LogType>().Select(d => d.ToBindingItem());
            }
        }

        public BindingItem SelectedLogType
        {
            get { return _selectedLogType; }
            set
            {
                if (EqualityComparer<BindingItem>.Default.Equals(_selectedLogType, value)) return;
                _selectedLogType = value;
                // The derived flags have no setters, so each one is raised here. This includes
                // LogTypeSelected, which the channel modifier watches to recompute whether
                // applying is allowed.
                RaisePropertyChanged("SelectedLogTypeValue");
                RaisePropertyChanged("IsAxisSelected");
                RaisePropertyChanged("IsDeviceSelected");
                RaisePropertyChanged("IsIoSelected");
                RaisePropertyChanged("IsUserVariableSelected");
                RaisePropertyChanged("LogTypeSelected");

                RaisePropertyChanged("SelectedLogType");  
            }
        }

        /// <summary>
        /// Throws if SelectedLogType is null, because Value is read unconditionally.
        /// </summary>
        public LogType SelectedLogTypeValue { get { return (LogType)SelectedLogType.Value; } }

        public bool IsAxisSelected { get { return SelectedLogTypeValue == LogType.Axis; } }
        public bool IsIoSelected { get { return SelectedLogTypeValue == LogType.IO; } }
        public bool IsUserVariableSelected { get { return SelectedLogTypeValue == LogType.UserVariable; } }

        public bool IsDeviceSelected { get { return IsAxisSelected || IsIoSelected; } }

        #endregion Bind to UI


        #region Get and set value to M

        public LogType LogTypeSelected { get { return SelectedLogTypeValue; } }

        /// <summary>
        /// With no axes, IO is returned even when there are no IO modules either. With axes but no
        /// IO modules, Axis is returned. With both, an Axis channel stays Axis and any other type,
        /// including UserVariable, becomes IO.
        /// </summary>
        private LogType GetDefaultLogType()
        {
            if (_slaves.Axes.Count == 0)
                return LogType.IO;

            if (_slaves.IoModules.Count == 0)
                return LogType.Axis;

            return _channel.LogType == LogType.Axis ? LogType.Axis : LogType.IO;
        }
  
        #endregion Get and set value to M
    }
}
