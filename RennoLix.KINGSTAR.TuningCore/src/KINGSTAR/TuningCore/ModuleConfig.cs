/*
 * Holds the editable settings shared by module configurations and the change plumbing around them.
 * The constructor builds each Setting with its diff and error gates and validator hooks, mirrors a
 * few setting values into plain bindable properties, and wires cross-setting rules and messenger
 * broadcasts. A subclass then copies values from a live module through UpdateValuesByModule and
 * UpdateValues. Finally it calls WatchInnerConfigChange, which uses the reflection walk in
 * GetInnerSettings to funnel setting changes, variable-collection changes and non-setting messages
 * into one ModuleConfigChanged event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.TuningCore {
    public abstract class ModuleConfig : PropertyChangedBase, IModuleConfig, IModuleComparisonInfo {
        readonly IConfigToolSettings _configToolSettings;
        /// <summary>
        /// Built from this instance by the factory; its methods are handed to the Index, length and
        /// Alias settings as text validators and related-validation triggers.
        /// </summary>
        readonly IModuleConfigValidator _validator;
        
        public abstract ModuleType ModuleType { get; }

        /// <summary>
        /// Joins parent and child names in GetName, e.g. "Unit" and "Numerator" give
        /// "Unit/Numerator".
        /// </summary>
        const string NESTED_CONFIG_SEPARATOR = "/";

        /// <summary>
        /// IndexConfigVal, AliasConfigVal, AliasActualVal and CustomNameConfigVal are mirrors fed
        /// from settings in the constructor; their setters skip equal values, so PropertyChanged
        /// fires only on a real change.
        /// </summary>
        int _indexConfigVal;
        public int IndexConfigVal {
            get { return _indexConfigVal; }
            protected set {
                if (_indexConfigVal == value) return;
                _indexConfigVal = value;
                RaisePropertyChanged(nameof(IndexConfigVal));
            }
        }

        int _aliasConfigVal;
        public int AliasConfigVal {
            get { return _aliasConfigVal; }
            protected set {
                if (_aliasConfigVal == value) return;
                _aliasConfigVal = value;
                RaisePropertyChanged(nameof(AliasConfigVal));
            }
        }

        int _aliasActualVal;
        public int AliasActualVal {
            get { return _aliasActualVal; }
            protected set {
                if (_aliasActualVal == value) return;
                _aliasActualVal = value;
                RaisePropertyChanged(nameof(AliasActualVal));
            }
        }

        string _customNameConfigVal;
        public string CustomNameConfigVal {
            get { return _customNameConfigVal; }
            protected set {
                // Ordinal comparison: names that differ only in case count as a change.
                if (string.Equals(_customNameConfigVal, value, StringComparison.Ordinal)) return;
                _customNameConfigVal = value;
                RaisePropertyChanged(nameof(CustomNameConfigVal));
            }
        }

        ObservableCollection<IInputVar> _inputVariables = new ObservableCollection<IInputVar>();
        public ObservableCollection<IInputVar> InputVariables {
            get { return _inputVariables; }
            set {
                // ObservableCollection does not override Equals, so assigning a different instance
                // raises the change even when the items match.
                if (Equals(_inputVariables, value)) return;
                _inputVariables = value;
                RaisePropertyChanged(nameof(InputVariables));
            }
        }

        ObservableCollection<IOutputVar> _outputVariables = new ObservableCollection<IOutputVar>();
        public ObservableCollection<IOutputVar> OutputVariables {
            get { return _outputVariables; }
            set {
                if (Equals(_outputVariables, value)) return;
                _outputVariables = value;
                RaisePropertyChanged(nameof(OutputVariables));
            }
        }

        ObservableCollection<ISdoInitCommand> _sdoInitCommands = new ObservableCollection<ISdoInitCommand>();
        public ObservableCollection<ISdoInitCommand> SdoInitCommands {
            get { return _sdoInitCommands; }
            set {
                if (Equals(_sdoInitCommands, value)) return;
                _sdoInitCommands = value;
                RaisePropertyChanged(nameof(SdoInitCommands));
            }
        }

        /// <summary>
        /// Has no backing field; the Prohibited.ConfigChanged handler in the constructor raises its
        /// change notice.
        /// </summary>
        public bool NonProhibitedConfigVal {
            get { return !Prohibited.ConfigValue; }
        }

        /// <summary>
        /// DictionaryFromSdoInfo false gives ESIDatabase and true gives SdoInformation; the setter
        /// stores true only for SdoInformation, false for any other value.
        /// </summary>
        public SdoSource SdoSourceConfigVal {
            get { return !DictionaryFromSdoInfo.ConfigValue ? SdoSource.ESIDatabase : SdoSource.SdoInformation; }
            set {
                DictionaryFromSdoInfo.ConfigValue = value == SdoSource.SdoInformation;
                RaisePropertyChanged(nameof(SdoSourceConfigVal));
            }
        }

        protected ModuleConfig(IOnlineInfo onlineInfo, string customName, ModuleConfigValidatorFactory moduleConfigValidatorFactory, IConfigToolSettings configToolSettings) {
            _configToolSettings = configToolSettings;
            // Most settings share the offline diff gate and EnableError, while Alias uses gates
            // that also depend on alias support.
            IDisableDiffInfo disableDiffWhenOffline = new DisableDiffWhenOffline(onlineInfo);
            IDisableDiffInfo disableDiffWhenOfflineOrAliasNotSupported = new DisableDiffWhenOfflineOrAliasNotSupported(onlineInfo, configToolSettings);
            IDisableErrorInfo enableError = new EnableError();

            // The validator must exist before the settings below, because their validation
            // callbacks are its methods.
            _validator = moduleConfigValidatorFactory.Create(this);

            CustomName = new Setting<string>(disableDiffWhenOffline, enableError, nameof(CustomName));
            // Set before WatchInnerConfigChange is hooked, so this initial value raises no
            // ModuleConfigChanged.
            CustomName.ConfigValue = customName;
            Simulation = new Setting<bool>(disableDiffWhenOffline, enableError, nameof(Simulation));
            Index = new Setting<int>(disableDiffWhenOffline, enableError, nameof(Index), KNullableHelper.ToNullableInt(),
                textInputValidator: _validator.Validate_Index,
                triggerRelatedValidations: _validator.TriggerValidation_AllIndexes);


            // Both lengths start with a config value of 32; IoConfig later overwrites them from
            // its module.
            InputLength = new Setting<uint>(disableDiffWhenOffline, enableError, nameof(InputLength), KNullableHelper.ToNullableUInt(),
                textInputValidator: _validator.Validate_InputLenght) { ConfigValue = 32 };
            OutputLength = new Setting<uint>(disableDiffWhenOffline, enableError, nameof(OutputLength), KNullableHelper.ToNullableUInt(),
                textInputValidator: _validator.Validate_OutputLenght) { ConfigValue = 32 };
            // Starts true and is afterwards kept as the inverse of Prohibited by the handler
            // below.
            IsIncludedForExport = new Setting<bool>(disableDiffWhenOffline, enableError, nameof(IsIncludedForExport)) { ConfigValue = true };

            // Only Alias takes DisableErrorWhenAliasNotSupported, so its errors are disabled when
            // alias support is off, the same case in which UpdateValuesByModule skips it.
            Alias = new Setting<int>(disableDiffWhenOfflineOrAliasNotSupported, new DisableErrorWhenAliasNotSupported(configToolSettings), nameof(Alias), KNullableHelper.ToNullableInt(),
                textInputValidator: _validator.Validate_Alias,
                triggerRelatedValidations: _validator.TriggerValidation_AllAliases);

            Name = new Setting<string>(disableDiffWhenOffline, enableError, nameof(Name));
            ProductCode = new Setting<uint>(disableDiffWhenOffline, enableError, nameof(ProductCode));
            RevisionNumber = new Setting<uint>(disableDiffWhenOffline, enableError, nameof(RevisionNumber));
            SerialNumber = new Setting<uint>(disableDiffWhenOffline, enableError, nameof(SerialNumber));
            VendorId = new Setting<uint>(disableDiffWhenOffline, enableError, nameof(VendorId));
            SlaveId = new Setting<int>(disableDiffWhenOffline, enableError, nameof(SlaveId));
            SlotId = new Setting<int>(disableDiffWhenOffline, enableError, nameof(SlotId));
            AliasAddress = new Setting<ushort>(disableDiffWhenOffline, enableError, nameof(AliasAddress));
            ExplicitId = new Setting<ushort>(disableDiffWhenOffline, enableError, nameof(ExplicitId));
            PhysAddress = new Setting<ushort>(disableDiffWhenOffline, enableError, nameof(PhysAddress));
            Prohibited = new Setting<bool>(disableDiffWhenOffline, enableError, nameof(Prohibited));
            DictionaryFromSdoInfo = new Setting<bool>(disableDiffWhenOffline, enableError, nameof(DictionaryFromSdoInfo));

            // Each call names a mirror property here and the setting property that feeds it, so
            // the settings must already exist.
            this.SyncFromSource(nameof(IndexConfigVal),
                                Index, nameof(Index.ConfigValue));

            this.SyncFromSource(nameof(AliasConfigVal),
                                Alias, nameof(Alias.ConfigValue));

            this.SyncFromSource(nameof(AliasActualVal),
                                Alias, nameof(Alias.ActualValue));

            this.SyncFromSource(nameof(CustomNameConfigVal),
                                CustomName, nameof(CustomName.ConfigValue));

            // An Index config change is broadcast with this config as payload; an Alias config
            // change sends a message with no payload.
            Index.PropertyChanged += (s, e) => {
                if (e.PropertyName == nameof(Index.ConfigValue)) { Messenger.Default.Send(new ModuleConfigIndexChanged(this)); }
            };

            Alias.PropertyChanged += (s, e) => {
                if (e.PropertyName == nameof(Alias.ConfigValue)) { Messenger.Default.Send(new ModuleConfigAliasChanged()); };
            };

            // Keeps export inclusion opposite to Prohibited: Prohibited true sets
            // IsIncludedForExport false, and the derived NonProhibitedConfigVal is re-announced.
            Prohibited.ConfigChanged += (s, e) => {
                IsIncludedForExport.ConfigValue = !Prohibited.ConfigValue;
                RaisePropertyChanged(nameof(NonProhibitedConfigVal));
            };

            // SdoSourceConfigVal is computed from this flag, so each change to it is re-announced
            // here.
            DictionaryFromSdoInfo.ConfigChanged += (s, e) => {
                RaisePropertyChanged(nameof(SdoSourceConfigVal));
            };
        }


        public Setting<bool> Simulation { get; }
        public Setting<int> Index { get; }
        public Setting<string> CustomName { get; }
        public Setting<uint> InputLength { get; }
        public Setting<uint> OutputLength { get; }
        public Setting<bool> IsIncludedForExport { get; }

        public Setting<int> Alias { get; }
        public Setting<string> Name { get; }
        public Setting<uint> ProductCode { get; }
        public Setting<uint> RevisionNumber { get; }
        public Setting<uint> SerialNumber { get; }
        public Setting<uint> VendorId { get; }
        public Setting<int> SlaveId { get; }
        public Setting<int> SlotId { get; }
        public Setting<ushort> AliasAddress { get; }
        public Setting<ushort> ExplicitId { get; }
        public Setting<ushort> PhysAddress { get; }
        public Setting<bool> Prohibited { get; }
        public Setting<bool> DictionaryFromSdoInfo { get; }

        /// <summary>
        /// Copies identity and address values from a module into the matching settings, each
        /// through UpdateValues with the same target. CustomName, the lengths, IsIncludedForExport,
        /// Prohibited and DictionaryFromSdoInfo are not touched here.
        /// </summary>
        protected void UpdateValuesByModule(IModuleModel module, UpdateTarget updateTarget) {

            UpdateValues(Simulation, module.Simulation, updateTarget);
            UpdateValues(Index, module.Index, updateTarget);

            // With alias support off, Alias keeps whatever values it already had instead of taking
            // the module's.
            if( _configToolSettings.IsAliasSupportEnabledProcessCache) {
                UpdateValues(Alias, module.Alias, updateTarget);
            }
            
            UpdateValues(Name, module.Name, updateTarget);
            UpdateValues(ProductCode, module.ProductCode, updateTarget);
            UpdateValues(RevisionNumber, module.RevisionNumber, updateTarget);
            UpdateValues(SerialNumber, module.SerialNumber, updateTarget);
            UpdateValues(VendorId, module.VendorId, updateTarget);
            UpdateValues(SlaveId, module.SlaveId, updateTarget);
            UpdateValues(SlotId, module.SlotId, updateTarget);
            UpdateValues(AliasAddress, module.AliasAddress, updateTarget);
            UpdateValues(ExplicitId, module.ExplicitId, updateTarget);
            UpdateValues(PhysAddress, module.PhysAddress, updateTarget);
        }



        /// <summary>
        /// Picks which parts of a setting receive the value: ActualValue alone, config and input
        /// via SetConfigAndInput, or actual, config and input via SetActualConfigAndInput; any
        /// other UpdateTarget throws NotSupportedException.
        /// </summary>
        protected static void UpdateValues<T>(Setting<T> setting, T value, UpdateTarget updateTarget) where T : IEquatable<T> {
            switch (updateTarget) {
                case UpdateTarget.ActualValue:
                    setting.ActualValue = value;
                    break;
                case UpdateTarget.ConfigInput:
                    setting.SetConfigAndInput(value);
                    break;
                case UpdateTarget.ConfigInputAndActual:
                    setting.SetActualConfigAndInput(value);
                    break;
                default:
                    throw new NotSupportedException();
            }
        }


        public static string GetName(string parentName, string name) {
            return parentName + NESTED_CONFIG_SEPARATOR + name;
        }

        #region Implementation of IModuleComparisonInfo
        /// <summary>
        /// These comparison values read config values rather than actual values.
        /// </summary>
        uint IModuleComparisonInfo.VendorId { get { return VendorId.ConfigValue; } }
        uint IModuleComparisonInfo.ProductCode { get { return ProductCode.ConfigValue; } }
        ushort IModuleComparisonInfo.AliasAddress { get { return AliasAddress.ConfigValue; } }
        ushort IModuleComparisonInfo.ExplicitId { get { return ExplicitId.ConfigValue; } }
        int IModuleComparisonInfo.Index { get { return Index.ConfigValue; } }
        #endregion

        #region Event ModuleConfigChanged
        public event ModuleConfigChangedEventHandler ModuleConfigChanged;
        /// <summary>
        /// Returns early when nothing is subscribed, so raising before any listener attaches does
        /// nothing.
        /// </summary>
        protected void RaiseModuleConfigChanged(string settingName, object originalValue) {
            if (ModuleConfigChanged == null) return;
            ModuleConfigChanged(this, new ModuleConfigChangedEventArgs(this, settingName, originalValue));
        }

        #endregion

        #region Trigger ModuleConfigChanged on inner config's SettingConfigChanged event
        /// <summary>
        /// Must run after every setting and settings container is assigned, since GetInnerSettings
        /// reads the properties at call time, and settings created later are not hooked. Callers
        /// run it after their initial value copy, so that copy raises nothing.
        /// </summary>
        protected void WatchInnerConfigChange() {
            foreach (ISettingState setting in this.GetInnerSettings()) {
                // Forwards the name and original value carried by the setting's event.
                setting.ConfigChanged += (s, e) => {
                    RaiseModuleConfigChanged(e.SettingName, e.OriginalValue);
                };
            }

            // A ModuleNonSettingConfigChanged message from any sender marks this config changed,
            // with an empty setting name and null original value; the message content is ignored.
            Messenger.Default.Register<ModuleNonSettingConfigChanged>(this, (_) => {
                RaiseModuleConfigChanged("", null);
            });

			// Adding, removing or replacing items in the variable or SDO command collections also
			// raises a change with an empty name and null value.
			InputVariables.CollectionChanged += Variable_CollectionChanged;
			OutputVariables.CollectionChanged += Variable_CollectionChanged;
			SdoInitCommands.CollectionChanged += Variable_CollectionChanged;

			// A newly assigned collection is not yet hooked, so when any of the three properties
			// is reassigned, the current collections are hooked again.
			PropertyChanged += (s, e) => {
				if (e.PropertyName == nameof(InputVariables) || e.PropertyName == nameof(OutputVariables) || e.PropertyName == nameof(SdoInitCommands)) {
					InputVariables.CollectionChanged += Variable_CollectionChanged;
					OutputVariables.CollectionChanged += Variable_CollectionChanged;
					SdoInitCommands.CollectionChanged += Variable_CollectionChanged;
				}
			};
        }

	    private void Variable_CollectionChanged(object s, NotifyCollectionChangedEventArgs e)
	    {
		    RaiseModuleConfigChanged("", null);
	    }
	    #endregion
    }


    /// <summary>
    /// Finds the settings an object owns by reflection, breadth-first. Starting from the target,
    /// each public property whose declared type implements ISettingState is read and collected.
    /// Each property whose type implements ISettingsContainer is read and queued for the same scan.
    /// For a config that exposes a UnitConfig property, the config's own settings come first, then
    /// the UnitConfig's Numerator, Denominator and Invert.
    /// </summary>
    public static class SettingsOwnerHelper {

        public static IEnumerable<ISettingState> GetInnerSettings(this object target) {
            var innerSettings = new List<ISettingState>();
            var queue = new Queue<object>();
            queue.Enqueue(target);

            while (queue.Count > 0) {
                var current = queue.Dequeue();

                Func<System.Reflection.PropertyInfo, bool> isSettingProp =
                     (a) => {
                         return a.PropertyType.GetInterfaces().Contains(typeof(ISettingState));
                     };

                Func<System.Reflection.PropertyInfo, bool> isSettingsContainer =
                    (a) => {
                        return a.PropertyType.GetInterfaces().Contains(typeof(ISettingsContainer));
                    };

                var props = current.GetType().GetProperties();

                var innerSettingProps = props.Where(isSettingProp);
                // Values are read by property name through GetPropertyValue, in the order
                // reflection lists the properties.
                innerSettings.AddRange(innerSettingProps.Select(a => (ISettingState)current.GetPropertyValue(a.Name)));

                var innerSettingsContainers = props.Where(isSettingsContainer);
                foreach (var container in innerSettingsContainers.Select(a => current.GetPropertyValue(a.Name))) {
                    queue.Enqueue(container);
                }
            }

            // The list is built eagerly, so later property reassignments are not reflected in it.
            return innerSettings;
        }
    }


}
