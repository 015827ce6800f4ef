/*
 * View models for editing a module's custom name, plus an attribute that tags a parameter with a
 * NumberType. The base class holds the module and the typed name and revalidates on each change.
 * Each subclass registers one rule for that name: one checks it against all slave variable names,
 * and the other against the PLC variable rules of a framework object.
 */
using System;
using MvvmValidation;

namespace KsTuning
{
    #region number type label
    /// <summary>
    /// NumberTypeAttribute를 각 parameter에게 설정해주어서, NetworkType이
    /// CiA301인 경우에만 Number라벨을 보여줄 수 있도록 한다.
    /// </summary>
    /// <param name="type">해당 Parameter가 가지는 NumberType</param>
    public class NumberTypeAttribute : Attribute
    {
        public NumberTypeAttribute(NumberType type)
        {
            Type = type;
        }
        public NumberType Type { get; set; }
    }
    #endregion

    public abstract class RenameModuleBase : ValidatableViewModelBase
    {
        #region module_config
        private IModuleConfig _moduleConfig;

        public IModuleConfig ModuleConfig
        {
            get { return _moduleConfig; }
            set
            {
                if (Equals(_moduleConfig, value))
                    return;

                _moduleConfig = value;
                RaisePropertyChanged("ModuleConfig");
            }
        }
        #endregion

        #region custom_name
        private string _customNameInput;
        public string CustomNameInput
        {
            get
            {
                return _customNameInput;
            }
            set
            {
                // The comparison is ordinal, so a change in case alone still counts as a new name
                // and triggers validation.
                if (string.Equals(_customNameInput, value, StringComparison.Ordinal))
                    return;
                _customNameInput = value;
                RaisePropertyChanged("CustomNameInput");
                Validator.ValidateCaller("CustomNameInput");
                // This is raised after validation so that bindings re-read IsOKButtonEnabled once
                // HasErrors reflects the new input.
                RaisePropertyChanged("IsOKButtonEnabled");
            }
        }
        public bool IsOKButtonEnabled
        {
            get { return !HasErrors; }
        }
        #endregion custom_name
    }

    #region TxRenameViewModel
    public class TxRenameModuleVM : RenameModuleBase
    {
        public TxRenameModuleVM(IModuleConfig module, ISlaves slaves)
        {
            ModuleConfig = module;
            var currentName = module.CustomName.ConfigValue;
            // The initial name is assigned before the rule is added, so this assignment runs no
            // name rule.
            CustomNameInput = currentName;
            this.Validator.AddRule("CustomNameInput", () =>
            {
                // Slave variable names are fetched each time the rule runs. The name captured at
                // construction, not the latest input, is passed as the current name.
                var allnames = slaves.GetAllVarNames();
                return VarNameValidator.ValidateNewNameForVariable(CustomNameInput, currentName, allnames);
            });
        }
    }
    #endregion

    #region AfRenameViewModel
    public class AfRenameModuleVM : RenameModuleBase
    {
        private RennoTo.AlFramework _alframework;

        public AfRenameModuleVM(IModuleConfig module, RennoTo.AlFramework alframework)
        {
            _alframework = alframework;
            ModuleConfig = module;
            var currentName = module.CustomName.ConfigValue;
            CustomNameInput = currentName;
            this.Validator.AddRule("CustomNameInput", () =>
            {
                return RennoTo.PlcVarNameValidator.ValidatePlcVarName(alframework, CustomNameInput, false, currentName);
            });
        }
    }
    #endregion

}
