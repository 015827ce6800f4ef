/*
 * Extends DeviceType with device settings that are kept outside the XML mapping: cycle-time
 * limits, motion protocol, soft-limit offsets, default resolution and pitch, and several
 * PdoTypeEntry and KSPdoConfiguration references. Each property stores a private field that starts
 * at a fixed default. On a real change, the property reports it through RaisePropertyChanged with
 * a KSPropertyChangedArgs key. All but two properties also report it through
 * OnNotifyPropertyChanged with the property name. The [XmlIgnore] marks mean XmlSerializer neither
 * reads nor writes these values. IsDrive is not stored but derived each time from the inherited
 * GroupType string.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace ESI42
{
    /// <summary>
    /// 从XML文件转换过来的新设备类
    /// </summary>
    [Serializable]
    public class KSDeviceType : DeviceType
    {
        /// <summary>
        /// 底层最小循环时间(默认1ms)
        /// </summary>
        int _minimumCycleTime = 1;
        /// <summary>
        /// 底层循环时间增量(默认1ms) 
        /// </summary>
        int _cycleTimeInterval = 1;
        /// <summary>
        /// 底层通讯Profile(默认CIA402)
        /// </summary>
        int _motionProtocol = 1;
        /// <summary>
        /// Backs DisplayName and starts null, so the first non-null assignment passes the ordinal
        /// check and notifies.
        /// </summary>
        private string _displayName;
        /// <summary>
        /// 底层IO软限位偏移值(默认-1表示不启用)
        /// </summary>
        int _potOffset = -1;
        /// <summary>
        /// 底层IO软限位偏移值(默认-1表示不启用)
        /// </summary>
        int _notOffset = -1;
        /// <summary>
        /// Backs OtReverse, which has no summary of its own; like any bool field it starts false.
        /// </summary>
        bool _otReverse;
        /// <summary>
        /// 底层默认脉冲当量(默认10000unit = 0.1D)
        /// </summary>
        int _defaultResolution = 10000;
        /// <summary>
        /// 底层默认正转方向(默认CW)
        /// </summary>
        int _defaultPitch = 1;
        /// <summary>
        /// 底层脉冲当量控制实现方式
        /// </summary>
        PdoTypeEntry _resolution;
        /// <summary>
        /// Backs MaxPdoObjects; like the other PdoTypeEntry fields it stays null until its setter
        /// assigns it.
        /// </summary>
        PdoTypeEntry _mxPdoObjects;
        /// <summary>
        /// 底层支持的模式
        /// </summary>
        private PdoTypeEntry _supportedAxisModes;
        /// <summary>
        /// 底层Pdo配置小工具配置
        /// </summary>
        KSPdoConfiguration _PdoConfiguration;

        /// <summary>
        /// 底层Pdo配置小工具·读写抑制对象
        /// </summary>
        PdoTypeEntry _mopReadonly;
        /// <summary>
        /// 显示模块名称
        /// </summary>
        [XmlIgnore]
        public string DisplayName
        {
            get
            {
                return _displayName;
            }
            set
            {
                // Ordinal comparison is case-sensitive, so changing "Axis" to "axis" counts as a
                // change and notifies, while assigning an identical string, or null over null,
                // returns before any event.
                if (string.Equals(_displayName, value, StringComparison.Ordinal)) return;
                this._displayName = value;
                // Records the change by its KSPropertyChangedArgs key first, then raises the UI notification; every
                // setter in this class keeps that order.
                this.RaisePropertyChanged(KSPropertyChangedArgs.DisplayName);
                OnNotifyPropertyChanged("DisplayName");
            }
        }

        /// <summary>
        /// 底层最小循环时间(默认1ms)
        /// </summary>
        [XmlIgnore]
        public int MinimumCycleTime
        {
            get { return _minimumCycleTime; }
            set
            {
                // Assigning the value already held returns before either notification, so setting
                // 1 when the field is already 1 raises nothing; no range check is made, so zero or
                // negative values are stored as given.
                if (_minimumCycleTime == value) return;
                this._minimumCycleTime = value;
                this.RaisePropertyChanged(KSPropertyChangedArgs.MinimumCycleTime);
                OnNotifyPropertyChanged("MinimumCycleTime");
            }
        }
        /// <summary>
        /// 底层循环时间增量(默认1ms) 
        /// </summary>
        [XmlIgnore]
        public int CycleTimeInterval
        {
            get { return _cycleTimeInterval; }
            set
            {
                if (_cycleTimeInterval == value) return;
                this._cycleTimeInterval = value;
                this.RaisePropertyChanged(KSPropertyChangedArgs.CycleTimeInterval);
                OnNotifyPropertyChanged("CycleTimeInterval");
            }
        }
        /// <summary>
        /// 底层通讯Profile(默认CIA402)
        /// </summary>
        [XmlIgnore]
        public int MotionProtocol
        {
            get { return _motionProtocol; }
            set
            {
                if (_motionProtocol == value) return;
                this._motionProtocol = value;
                this.RaisePropertyChanged(KSPropertyChangedArgs.MotionProtocol);
                OnNotifyPropertyChanged("MotionProtocol");
            }
        }

        /// <summary>
        /// 底层IO软限位偏移值(默认-1表示不启用)
        /// </summary>
        [XmlIgnore]
        public int PotOffset
        {
            // The setter stores any int without checking it; -1 is only the starting value, and
            // other negatives are accepted unchanged.
            get { return _potOffset; }
            set
            {
                if (_potOffset == value) return;
                this._potOffset = value;
                this.RaisePropertyChanged(KSPropertyChangedArgs.PotOffset);
                OnNotifyPropertyChanged("PotOffset");
            }
        }

        /// <summary>
        /// 底层IO软限位偏移值(默认-1表示不启用)
        /// </summary>
        [XmlIgnore]
        public int NotOffset
        {
            get { return _notOffset; }
            set
            {
                if (_notOffset == value) return;
                this._notOffset = value;
                this.RaisePropertyChanged(KSPropertyChangedArgs.NotOffset);
                OnNotifyPropertyChanged("NotOffset");
            }
        }

        [XmlIgnore]
        public bool OtReverse
        {
            get { return _otReverse; }
            set
            {
                if (_otReverse == value) return;
                this._otReverse = value;
                this.RaisePropertyChanged(KSPropertyChangedArgs.OtReverse);
                OnNotifyPropertyChanged("OtReverse");
            }
        }

        /// <summary>
        /// 底层默认脉冲当量(默认10000unit = 0.1D)
        /// </summary>
        [XmlIgnore]
        public int DefaultResolution
        {
            get { return _defaultResolution; }
            set
            {
                if (_defaultResolution == value) return;
                this._defaultResolution = value;
                this.RaisePropertyChanged(KSPropertyChangedArgs.DefaultResolution);
                OnNotifyPropertyChanged("DefaultResolution");
            }
        }
        /// <summary>
        /// 底层默认正转方向(默认CW)
        /// </summary>
        [XmlIgnore]
        public int DefaultPitch
        {
            get { return _defaultPitch; }
            set
            {
                if (_defaultPitch == value) return;
                this._defaultPitch = value;
                this.RaisePropertyChanged(KSPropertyChangedArgs.DefaultPitch);
                OnNotifyPropertyChanged("DefaultPitch");
            }
        }

        /// <summary>
        /// 底层脉冲当量控制实现方式
        /// </summary>
        [XmlIgnore]
        public PdoTypeEntry Resolution
        {
            get { return _resolution; }
            set
            {
                // object.Equals treats two nulls as equal and otherwise defers to the entry's own
                // Equals, so re-assigning the same instance raises no events, while setting null
                // over an existing entry counts as a change.
                if (Equals(_resolution, value)) return;
                this._resolution = value;
                this.RaisePropertyChanged(KSPropertyChangedArgs.Resolution);
                OnNotifyPropertyChanged("Resolution");
            }
        }

        /// <summary>
        /// PDO对象最大数量
        /// </summary>
        [XmlIgnore]
        public PdoTypeEntry MaxPdoObjects
        {
            get { return _mxPdoObjects; }
            set
            {
                if (Equals(_mxPdoObjects, value)) return;
                this._mxPdoObjects = value;
                this.RaisePropertyChanged(KSPropertyChangedArgs.MaxPdoObjects);
                OnNotifyPropertyChanged("MaxPdoObjects");
            }
        }

        /// <summary>
        /// 底层支持的模式
        /// </summary>
        [XmlIgnore]
        public PdoTypeEntry SupportedAxisModes
        {
            get { return _supportedAxisModes; }
            set
            {
                if (Equals(_supportedAxisModes, value)) return;
                this._supportedAxisModes = value;
                // This setter records the change under its KSPropertyChangedArgs key but does not call
                // OnNotifyPropertyChanged, so bindings are not told.
                this.RaisePropertyChanged(KSPropertyChangedArgs.SupportedAxisModes);
            }
        }

        /// <summary>
        /// 底层读写控制方式
        /// </summary>
        [XmlIgnore]
        public PdoTypeEntry MopReadonly
        {
            get { return _mopReadonly; }
            set
            {
                if (Equals(_mopReadonly, value)) return;
                this._mopReadonly = value;
                // Like SupportedAxisModes, this setter records only the KSPropertyChangedArgs key
                // and raises no name-based notification.
                this.RaisePropertyChanged(KSPropertyChangedArgs.MopReadonly);
            }
        }

        /// <summary>
        /// 底层Pdo配置小工具配置
        /// </summary>
        [XmlIgnore]
        public KSPdoConfiguration PdoConfiguration
        {
            get { return _PdoConfiguration; }
            set
            {
                // Uses the same null-aware object.Equals guard as the PdoTypeEntry properties, so
                // only a different (or non-equal) configuration object triggers the two
                // notifications.
                if (Equals(_PdoConfiguration, value)) return;
                this._PdoConfiguration = value;
                this.RaisePropertyChanged(KSPropertyChangedArgs.PdoConfiguration);
                OnNotifyPropertyChanged("PdoConfiguration");
            }
        }
        /// <summary>
        /// 驱动类型判断
        /// </summary>
        public bool IsDrive
        {
            get
            {
                // Lower-cases both strings and tests for a substring, so a GroupType of
                // "ServoDrives" or "DRIVE" gives true, and one without those letters in sequence
                // gives false; the match is not anchored to a whole word.
                return GroupType.ToLower().Contains("Drive".ToLower());
            }
        }
    }
}
