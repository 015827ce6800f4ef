/*
 * Supplies the shared state, derived display values and commands of a slave module's view model,
 * and leaves the live values to derived classes through abstract properties. The constructor
 * stores three dialogue services, wraps the slave in a SlaveState and binds the index and alias
 * settings to the two text inputs. Derived classes must then assign ModuleConfig and Module, which
 * the lazily created commands read each time they run. A handler on the class's own
 * PropertyChanged event raises AliasActualOrConfig whenever one of its inputs changes.
 */
using System;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// 模块视图模型
    /// </summary>
    public abstract class ModuleVM : ValidatableViewModel, IModuleVM
    {
        /// <summary>
        /// Held for the rename, upload and download commands, which call these services when they
        /// are executed.
        /// </summary>
        private readonly IRenameModuleDialogueService _renameModuleDialogueService;
        private readonly IFoeUploadDialogueService _foeUploadDialogueService;
        private readonly IFoeDonwloadDialogueService _foeDonwloadDialogueService;

        /// <summary>
        /// Text backing fields for the editable index and alias inputs, which are bound to their
        /// settings in the constructor.
        /// </summary>
        private string _indexInput;
        private string _aliasInput;
        private IModuleConfig _moduleConfig;
        private IModuleModel _module;

        protected ModuleVM(ISlave slave,
                           Setting<int> indexSetting,
                           Setting<int> aliasSetting,
                           IRenameModuleDialogueService renameModuleDialogueService,
                           IFoeUploadDialogueService foeUploadDialogueService,
                           IFoeDonwloadDialogueService foeDonwloadDialogueService, IWindowService windowService)
        {
            _renameModuleDialogueService = renameModuleDialogueService;
            _foeUploadDialogueService    = foeUploadDialogueService;
            _foeDonwloadDialogueService  = foeDonwloadDialogueService;

            SlaveState = new SlaveState(slave, windowService);

            // The settings are bound by property-name strings, so these literals must match the
            // IndexInput and AliasInput property names.
            BindSetting(indexSetting, "IndexInput");
            BindSetting(aliasSetting, "AliasInput");

            // AliasActualOrConfig is computed and has no setter, so this handler raises its
            // notification when IsOnline, AliasActual or AliasConfig changes and ignores every
            // other property.
            PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(IsOnline) ||
                    e.PropertyName == nameof(AliasActual) ||
                    e.PropertyName == nameof(AliasConfig))
                {
                    RaisePropertyChanged(nameof(AliasActualOrConfig));
                }
            };
        }

        /// <summary>
        /// 从站状态
        /// </summary>
        public SlaveState SlaveState { get; }

        /// <summary>
        /// 位置输入
        /// </summary>
        public string IndexInput
        {
            get { return _indexInput; }
            set
            {
                if (string.Equals(_indexInput, value, StringComparison.Ordinal))
                {
                    return;
                }
                _indexInput = value;
                RaisePropertyChanged();
            }
        }

        public abstract bool IsAxis
        {
            get;
        }

        public abstract int Index
        {
            get;
            protected set;
        }

        /// <summary>
        /// 站地址输入
        /// </summary>
        public string AliasInput
        {
            get { return _aliasInput; }
            set
            {
                if (string.Equals(_aliasInput, value, StringComparison.Ordinal))
                {
                    return;
                }
                _aliasInput = value;
                RaisePropertyChanged();
            }
        }

        public abstract int AliasActual
        {
            get;
            protected set;
        }

        public abstract int AliasConfig
        {
            get;
            protected set;
        }

        /// <summary>
        /// 当前站地址
        /// </summary>
        public int AliasActualOrConfig
        {
            get
            {
                // An offline module shows the configured alias and an online one shows the alias
                // read from the device. For example, with AliasConfig 3 and AliasActual 7, this
                // returns 3 until IsOnline turns true, then 7.
                if (!IsOnline)
                {
                    return AliasConfig;
                }
                return AliasActual;
            }
        }

        /// <summary>
        /// 自定义名称
        /// </summary>
        public abstract string CustomName
        {
            get;
            protected set;
        }

        /// <summary>
        /// 是否在线
        /// </summary>
        public abstract bool IsOnline
        {
            get;
            protected set;
        }

        /// <summary>
        /// 是否离线
        /// </summary>
        public abstract bool IsOffline
        {
            get;
            protected set;
        }

        /// <summary>
        /// 设备状态
        /// </summary>
        public abstract DeviceState DeviceState
        {
            get;
        }
        
        /// <summary>
        /// 在线可视性
        /// </summary>
        public Visibility OnlineVisible
        {
            get
            {
                // OnlineVisible and OfflineVisible both test IsOffline and return opposite values,
                // so exactly one of them is Visible at a time.
                if (!IsOffline)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 离线可视性
        /// </summary>
        public Visibility OfflineVisible
        {
            get
            {
                if (!IsOffline)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }
        
        protected IModuleConfig ModuleConfig
        {
            get { return _moduleConfig; }
            set
            {
                if (Equals(_moduleConfig, value))
                {
                    return;
                }
                _moduleConfig = value;
                
                // The commands read ModuleConfig when executed rather than capturing it, so a new
                // config takes effect for the existing command instances; these notifications
                // prompt bindings to re-read them.
                RaisePropertyChanged(nameof(RenameCommand));
                RaisePropertyChanged(nameof(ProhibitUseCommand));
                RaisePropertyChanged();
            }
        }

        private GalaSoft.MvvmLight.Command.RelayCommand _renameCommand;

        /// <summary>
        /// 重命名命令
        /// </summary>
        public GalaSoft.MvvmLight.Command.RelayCommand RenameCommand
        {
            get
            {
                // The command is created on first access and reused afterwards, and it passes
                // ModuleConfig as it stands at execution time.
                return _renameCommand ?? (_renameCommand = new GalaSoft.MvvmLight.Command.RelayCommand(() => { _renameModuleDialogueService.ShowDialogue(ModuleConfig); }));
            }
        }
        
        private GalaSoft.MvvmLight.Command.RelayCommand _prohibitUseCommand;

        /// <summary>
        /// 禁止使用命令
        /// </summary>
        public GalaSoft.MvvmLight.Command.RelayCommand ProhibitUseCommand
        {
            get
            {
                return _prohibitUseCommand ?? (_prohibitUseCommand = new GalaSoft.MvvmLight.Command.RelayCommand(() =>
                {
                    // Toggles the prohibited flag: a ConfigValue of false is written back as true
                    // through SetConfigAndInput, and true is written back as false. ModuleConfig
                    // must be set before this runs.
                    var prohibited = ModuleConfig.Prohibited.ConfigValue;
                    ModuleConfig.Prohibited.SetConfigAndInput(!prohibited);
                }));
            }
        }

        protected IModuleModel Module
        {
            get { return _module; }
            set
            {
                if (Equals(_module, value))
                {
                    return;
                }
                _module = value;
                
                // This follows the same pattern as ModuleConfig: the file commands read Module
                // when run, and these notifications prompt bindings to refresh them.
                RaisePropertyChanged(nameof(UploadFileCommand));
                RaisePropertyChanged(nameof(DownloadFileCommand));
                RaisePropertyChanged();
            }
        }

        private GalaSoft.MvvmLight.Command.RelayCommand _uploadFileCommand;

        public GalaSoft.MvvmLight.Command.RelayCommand UploadFileCommand
        {
            get
            {
                // Passes this view model and the current Module to the upload dialogue;
                // DownloadFileCommand below does the same with the download dialogue service.
                return _uploadFileCommand ?? (_uploadFileCommand = new GalaSoft.MvvmLight.Command.RelayCommand(() => _foeUploadDialogueService.ShowDialogue(this, Module)));
            }
        }

        private GalaSoft.MvvmLight.Command.RelayCommand _dlFileCommand;

        public GalaSoft.MvvmLight.Command.RelayCommand DownloadFileCommand
        {
            get
            {
                return _dlFileCommand ?? (_dlFileCommand = new GalaSoft.MvvmLight.Command.RelayCommand(() => _foeDonwloadDialogueService.ShowDialogue(this, Module)));
            }
        }
    }
}
