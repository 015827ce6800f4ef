/*
 * Holds the settings shared by module configurations, such as index, name, device identity and
 * process data lengths, each a Setting that validates text input through a validator made by the
 * factory. Subclasses fill the settings from a module through UpdateValuesByModule and
 * UpdateValues, then call WatchInnerSettingsConfigChange so that a config change in any setting
 * found by reflection is raised again as ModuleConfigChanged. A change to the index config value
 * is also broadcast through the MVVM Light messenger, and changes to the four identity settings
 * refresh IsSimulatedDevice.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Class;

namespace KsTuning
{
    public abstract class ModuleConfig : PropertyChangedBase, IModuleConfig, IModuleComparisonInfo
    {
        private IModuleConfigValidator _validator;
        private const string NESTED_CONFIG_SEPARATOR = "/";

        public abstract ModuleType ModuleType { get; }

        public ModuleConfig(IOnlineInfo onlineInfo, string customName, ModuleConfigValidatorFactory moduleConfigValidatorFactory)
        {
            // The validation lambdas below read _validator when they run, so it is set before the
            // settings that call it are built.
            _validator = moduleConfigValidatorFactory.Create(this);
            // One offline-diff object is shared by every setting of this config.
            var disableDiffWhenOffline = new DisableDiffWhenOffline(onlineInfo);
            CustomName = new Setting<string>(disableDiffWhenOffline, "CustomName");
            CustomName.ConfigValue = customName;

            Index = new Setting<int>(disableDiffWhenOffline, "Index", KNullableHelper.ToNullableInt(),
                                    d => _validator.Validate_Index(d));
            // Both lengths start at 32 until a module's values are copied in.
            InputLength = new Setting<uint>(disableDiffWhenOffline, "InputLength", KNullableHelper.ToNullableUInt(),
                                    d => _validator.Validate_InputLenght(d)){ConfigValue = 32};
            OutputLength = new Setting<uint>(disableDiffWhenOffline, "OutputLength", KNullableHelper.ToNullableUInt(),
                                    d => _validator.Validate_OutputLenght(d)){ConfigValue=32};

            #region 非界面设置用户无法修改的Setting
            IsIncludedForExport = new Setting<bool>(disableDiffWhenOffline, "IsIncludedForExport"){ConfigValue = true};
            Alias = new Setting<int>(disableDiffWhenOffline, "Alias");
            Name = new Setting<string>(disableDiffWhenOffline, "Name");
            ProductCode = new Setting<uint>(disableDiffWhenOffline, "ProductCode");
            RevisionNumber = new Setting<uint>(disableDiffWhenOffline, "RevisionNumber");
            SerialNumber = new Setting<uint>(disableDiffWhenOffline, "SerialNumber");
            VendorId = new Setting<uint>(disableDiffWhenOffline, "VendorId");
            SlaveId = new Setting<uint>(disableDiffWhenOffline, "SlaveId");
            EthercatAlias = new Setting<ushort>(disableDiffWhenOffline, "EthercatAlias");
            #endregion
            // The Index and CustomName config values are tied to IndexConfigVal and
            // CustomNameConfigVal through BindProperty; those properties have protected setters,
            // so only this class hierarchy writes them directly.
            this.BindProperty(Index, "ConfigValue", "IndexConfigVal", BindingMethod.Basic);
            this.BindProperty(CustomName, "ConfigValue", "CustomNameConfigVal", BindingMethod.Basic);

            // Any property change on these four identity settings, not only ConfigValue, raises a
            // change of IsSimulatedDevice, because that value is derived from all four.
            VendorId.PropertyChanged += DeviceInfo_PropertyChanged;
            ProductCode.PropertyChanged += DeviceInfo_PropertyChanged;
            RevisionNumber.PropertyChanged += DeviceInfo_PropertyChanged;
            SerialNumber.PropertyChanged += DeviceInfo_PropertyChanged;

            Index.PropertyChanged += Index_PropertyChanged;
        }

        /// <summary>
        /// Only a ConfigValue change is broadcast, and other index property changes are ignored;
        /// SlaveLists listens for this message to re-sort its ordered lists.
        /// </summary>
        private void Index_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ConfigValue":
                    Messenger.Default.Send(new ModuleConfigIndexChanged(this));
                    break;
            }
        }

        private void DeviceInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("IsSimulatedDevice");
        }

        private int _IndexConfigVal;
        public int IndexConfigVal
        {
            get { return _IndexConfigVal; }
            protected set
            {
                // Equal values return early, so no change notification is raised for an assignment
                // that changes nothing.
                if (_IndexConfigVal == value) return;
                _IndexConfigVal = value;
                RaisePropertyChanged("IndexConfigVal");
            }
        }

        private string _CustomNameConfigVal;
        public string CustomNameConfigVal
        {
            get { return _CustomNameConfigVal; }
            protected set
            {
                // string.Equals treats two nulls as equal, so assigning null to a null name raises
                // nothing.
                if (string.Equals(_CustomNameConfigVal, value)) return;
                _CustomNameConfigVal = value;
                RaisePropertyChanged("CustomNameConfigVal");
            }
        }

        /// <summary>
        /// True only when the vendor id, product code, revision and serial number config values are
        /// all zero; for example 0, 0, 0, 0 gives true, while a vendor id of 2 with the rest zero
        /// gives false.
        /// </summary>
        public bool IsSimulatedDevice
        {
            get { return VendorId.ConfigValue == 0 && ProductCode.ConfigValue == 0 && RevisionNumber.ConfigValue == 0 && SerialNumber.ConfigValue == 0; }
        }

        public Setting<int> Index { get; private set; }

        public Setting<string> CustomName { get; private set; }

        public Setting<int> Alias { get; private set; }

        public Setting<string> Name { get; private set; }

        public Setting<uint> ProductCode { get; private set; }

        public Setting<uint> RevisionNumber { get; private set; }

        public Setting<uint> SerialNumber { get; private set; }

        public Setting<uint> VendorId { get; private set; }

        public Setting<uint> SlaveId { get; private set; }

        public Setting<ushort> EthercatAlias { get; private set; }

        public Setting<uint> InputLength { get; private set; }

        public Setting<uint> OutputLength { get; private set; }

        public Setting<bool> IsIncludedForExport { get; private set; }

        /// <summary>
        /// The variable and SDO init command collections can be replaced as a whole; assigning the
        /// same instance again raises no change.
        /// </summary>
        private ObservableCollection<IInputVar> _inputVariables = new ObservableCollection<IInputVar>();
        public ObservableCollection<IInputVar> InputVariables
        {
            get { return _inputVariables; }
            set
            {
                if (Equals(_inputVariables, value)) return;
                _inputVariables = value;
                RaisePropertyChanged("InputVariables");
            }
        }

        private ObservableCollection<IOutputVar> _outputVariables = new ObservableCollection<IOutputVar>();
        public ObservableCollection<IOutputVar> OutputVariables
        {
            get { return _outputVariables; }
            set
            {
                if (Equals(_outputVariables, value)) return;
                _outputVariables = value;
                RaisePropertyChanged("OutputVariables");
            }
        }

        private ObservableCollection<ISdoInitCommand> _sdoInitCommands = new ObservableCollection<ISdoInitCommand>();
        public ObservableCollection<ISdoInitCommand> SdoInitCommands
        {
            get { return _sdoInitCommands; }
            set
            {
                if (Equals(_sdoInitCommands, value)) return;
                _sdoInitCommands = value;
                RaisePropertyChanged("SdoInitCommands");
            }
        }

        /// <summary>
        /// Copies the module's identity values into the matching settings; InputLength,
        /// OutputLength and CustomName are not touched here, so subclasses copy the lengths
        /// themselves.
        /// </summary>
        protected void UpdateValuesByModule(IModule module, bool updateActualValueOnly)
        {
            UpdateValues(Index, module.Index, updateActualValueOnly);
            UpdateValues(Alias, module.Alias, updateActualValueOnly);
            UpdateValues(Name, module.Name, updateActualValueOnly);
            UpdateValues(ProductCode, module.ProductCode, updateActualValueOnly);
            UpdateValues(RevisionNumber, module.RevisionNumber, updateActualValueOnly);
            UpdateValues(SerialNumber, module.SerialNumber, updateActualValueOnly);
            UpdateValues(VendorId, module.VendorId, updateActualValueOnly);
            UpdateValues(SlaveId, module.SlaveId, updateActualValueOnly);
            UpdateValues(EthercatAlias, module.EthercatAlias, updateActualValueOnly);
        }

        /// <summary>
        /// With updateActualValueOnly true, only ActualValue changes and the config and input
        /// values stay as they were; otherwise SetActualConfigAndInput writes the value to all of
        /// them.
        /// </summary>
        protected static void UpdateValues<T>(Setting<T> setting, T value, bool updateActualValueOnly) where T : IEquatable<T>
        {
            if (updateActualValueOnly)
                setting.ActualValue = value;
            else
                setting.SetActualConfigAndInput(value);
        }

        /// <summary>
        /// Joins the names with a slash, so GetName("Axis1", "Gain") gives "Axis1/Gain", and a null
        /// parent gives "/Gain".
        /// </summary>
        public static string GetName(string parentName, string name)
        {
            return string.Format("{0}{1}{2}", parentName, NESTED_CONFIG_SEPARATOR, name);
        }

        /// <summary>
        /// Comparison info reads the config values of these settings, not their actual values.
        /// </summary>
        uint IModuleComparisonInfo.VendorId { get { return VendorId.ConfigValue; } }

        uint IModuleComparisonInfo.ProductCode { get { return ProductCode.ConfigValue; } }

        ushort IModuleComparisonInfo.EthercatAlias { get { return EthercatAlias.ConfigValue; } }

        int IModuleComparisonInfo.Index { get { return Index.ConfigValue; } }

        public event ModuleConfigChangedEventHandler ModuleConfigChanged;

        protected void RaiseModuleConfigChanged(SettingConfigChangedEventArgs e)
        {
            // The handler is copied to a local first, so a subscriber leaving between the null
            // check and the call cannot cause a null reference.
            var fireEvent = ModuleConfigChanged;
            if (fireEvent == null) return;
            // The event carries this config and the name of the setting that changed.
            fireEvent(this, new ModuleConfigChangedEventArgs(this, e.SettingName));
        }

        /// <summary>
        /// This must run after every Setting property has been assigned, because it only hooks the
        /// settings reflection finds at that moment. Each call adds another handler, so calling it
        /// twice raises each change twice.
        /// </summary>
        protected void WatchInnerSettingsConfigChange()
        {
            var settings = SettingsOwnerHelper.GetInnerSettings(this);
            foreach (var setting in settings)
            {
                setting.ConfigChanged += (s, e) => RaiseModuleConfigChanged(e);
            }
        }
    }
}
