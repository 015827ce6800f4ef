/*
 * A view model for a device panel that shows the selected axis's actual position, velocity and
 * torque as formatted strings, shows whether station aliases are enabled, and offers commands to
 * write the selected module's configured alias to the module and to clear its prohibited flag.
 * UpdateUiValues refreshes the three readouts, and the view model takes part in those refreshes
 * only while it is registered with the updatables repository. It registers when the panel becomes
 * visible and unregisters when hidden. Selecting axis testing also unregisters it, and deselecting
 * it registers it again. The alias state mirrors the subsystem configuration's Alias value through
 * a change subscription.
 */
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.TuningCore;
using KsLanguage;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace KsTuning
{
    public class DevicePanelVM : ValidatableViewModel, IUiValuesUpdatable
    {
        private readonly IUiUpdatablesRepository _uiUpdatablesRepository;
        private readonly ISubsystemConfig _subsystemConfig;


        public DevicePanelVM(IModules modules, IModuleLists moduleLists, FunctionSelection functionsVM,
           IUiUpdatablesRepository uiUpdatablesRepository,
           ISubsystemConfig subsystemConfig, IConfigToolSettings configToolSettings)
        {
            Modules = modules;
            ModuleLists = moduleLists;
            FunctionSelection = functionsVM;
            _uiUpdatablesRepository = uiUpdatablesRepository;
            _subsystemConfig = subsystemConfig;
            ConfigToolSettings = configToolSettings;

            // The handler is attached to the FunctionSelection passed in here. It reacts only to
            // IsAxisTestingSelected: selecting axis testing stops this panel's value refreshes,
            // and clearing it resumes them.
            FunctionSelection.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(FunctionSelection.IsAxisTestingSelected))
                {
                    if (FunctionSelection.IsAxisTestingSelected)
                        _uiUpdatablesRepository.Remove(this);
                    else
                        _uiUpdatablesRepository.Add(this);
                }
            };

            // Copying the current value first makes the status text correct before any change
            // event arrives. After that, the subscription below keeps it in step.
            IsAliasEnabled = _subsystemConfig.Alias.ActualValue;
            _subsystemConfig.Alias.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(_subsystemConfig.Alias.ActualValue))
                    IsAliasEnabled = _subsystemConfig.Alias.ActualValue;
            };
        }

        private IModules _modules;
        public IModules Modules
        {
            get { return _modules; }
            set
            {
                // The equality guard skips notifications when the same instance is assigned again.
                if (Equals(_modules, value))
                    return;

                _modules = value;

                // Both commands read Modules when they execute, not when they are created, so the
                // cached command instances stay valid after Modules is replaced. Raising their
                // names only prompts bindings to fetch them again.
                RaisePropertyChanged(nameof(WriteAliasCommand));
                RaisePropertyChanged(nameof(AllowUseCommand));
                RaisePropertyChanged(nameof(Modules));
            }
        }

        private IModuleLists _moduleLists;
        public IModuleLists ModuleLists
        {
            get { return _moduleLists; }
            set
            {
                if (Equals(_moduleLists, value))
                    return;

                _moduleLists = value;

                RaisePropertyChanged(nameof(ModuleLists));
            }
        }

        private FunctionSelection _functionSelection;
        public FunctionSelection FunctionSelection
        {
            get { return _functionSelection; }
            set
            {
                if (Equals(_functionSelection, value))
                    return;

                _functionSelection = value;
                RaisePropertyChanged(nameof(FunctionSelection));
            }
        }
        public IConfigToolSettings ConfigToolSettings { get; }

        private bool _isAliasEnabled;
        public bool IsAliasEnabled
        {
            get { return _isAliasEnabled; }

            private set
            {
                if (_isAliasEnabled == value)
                    return;

                _isAliasEnabled = value;
                // The two display strings are derived from IsAliasEnabled, so their notifications
                // are raised together with its own.
                RaisePropertyChanged(nameof(AliasEnableStatus));
                RaisePropertyChanged(nameof(AliasEnableStatusToolTip));
                RaisePropertyChanged(nameof(IsAliasEnabled));
            }
        }

        public string AliasEnableStatus
        {
            get
            {
                return IsAliasEnabled ? LAN.ALIAS_ENABLED : LAN.ALIAS_DISABLED;
            }
        }
        public string AliasEnableStatusToolTip
        {
            get
            {
                return IsAliasEnabled ? LAN.ALIAS_ENABLED_HELP : LAN.ALIAS_DISABLED_HELP;
            }
        }

        private string _actualPosition;
        public string ActualPosition
        {
            get { return _actualPosition; }
            private set
            {
                // Ordinal comparison means only a real text change raises PropertyChanged.
                // Repeated refreshes that format to the same string cause no binding update.
                if (string.Equals(_actualPosition, value, StringComparison.Ordinal))
                    return;

                _actualPosition = value;
                RaisePropertyChanged(nameof(ActualPosition));
            }
        }

        private string _actualVelocity;
        public string ActualVelocity
        {
            get { return _actualVelocity; }
            private set
            {
                if (string.Equals(_actualVelocity, value, StringComparison.Ordinal))
                    return;

                _actualVelocity = value;
                RaisePropertyChanged(nameof(ActualVelocity));
            }
        }

        private string _actualTorque;
        public string ActualTorque
        {
            get { return _actualTorque; }
            private set
            {
                if (string.Equals(_actualTorque, value, StringComparison.Ordinal))
                    return;

                _actualTorque = value;
                RaisePropertyChanged(nameof(ActualTorque));
            }
        }

        public override void OnVisible()
        {
            //注册管理值更新类
            _uiUpdatablesRepository.Add(this);
        }

        public override Task OnHidden()
        {
            //注销管理值更新类
            _uiUpdatablesRepository.Remove(this);
            return Task.CompletedTask;
        }

        /// <summary>
        /// With no axis selected, or the slave state unknown, the method returns early and the
        /// previous strings stay on screen.
        /// </summary>
        public void UpdateUiValues()
        {
            if (Modules.SelectedAxis == null || Modules.SelectedAxis.Axis.SlaveState == EthercatState.ecatUnknown)
                return;

            // All three readouts use the same format string from AppConfig, so they always show
            // the same precision.
            ActualPosition = Modules.SelectedAxis.Axis.ControlStatus.ActualPosition.ToString(AppConfig.AxisStatusTopRightValuesFormat);
            ActualVelocity = Modules.SelectedAxis.Axis.ControlStatus.ActualVelocity.ToString(AppConfig.AxisStatusTopRightValuesFormat);
            ActualTorque = Modules.SelectedAxis.Axis.ControlStatus.ActualTorque.ToString(AppConfig.AxisStatusTopRightValuesFormat);
        }

        /// <summary>
        /// 写入站点别名
        /// </summary>
        public RelayCommand WriteAliasCommand
        {
            get
            {
                // The command is created on first access and cached, so every later read returns
                // the same instance.
                return _writeAliasCommand ?? (_writeAliasCommand = new RelayCommand(() =>
                {
                    try
                    {
                        // Copies the module configuration's Alias ConfigValue onto the module
                        // itself. Any exception, including one from a missing selection, is
                        // reported in an error box instead of propagating.
                        Modules.SelectedModule.Module.Alias = Modules.SelectedModule.ModuleConfig.Alias.ConfigValue;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, LAN.ERROR, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }));
            }
        }
        private RelayCommand _writeAliasCommand;

        /// <summary>
        /// 获取控制权
        /// </summary>
        public RelayCommand AllowUseCommand
        {
            get
            {
                return _allowUseCommand ?? (_allowUseCommand = new RelayCommand(() =>
                {
                    // Setting Prohibited's ConfigValue to false is the whole action. Unlike
                    // WriteAliasCommand, it has no exception handling.
                    Modules.SelectedModule.ModuleConfig.Prohibited.ConfigValue = false;
                }));
            }
        }
        private RelayCommand _allowUseCommand;

        /// <summary>
        /// The two comment paragraphs are separated by one blank line, because two newlines are
        /// inserted between them.
        /// </summary>
        public string AxisModeComment =>
  LAN.AXIS_MODE_COMMENT_P1 + Environment.NewLine + Environment.NewLine + LAN.AXIS_MODE_COMMENT_P2;
    }


}
