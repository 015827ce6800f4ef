/*
 * Wraps one device slave for the matching wizard, built from loaded project module data, from an
 * axis or IO model, or as a copy of another instance. The constructors that take a
 * DeviceMatchingVM register a validation rule on CustomNameInput, and that rule reads the view
 * model's axis and IO pairs, so a new custom name is checked against every name already used on
 * either side of any pair. Axis versus IO is recorded in IsAxis, and only IO slaves get input and
 * output bit lengths.
 */
using RennoLix.KINGSTAR.ProjectLoader;
using System;
using System.Linq;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.TuningCore;
using MvvmValidation;
using KsLanguage;

namespace KsTuning
{
    public class DevSlave : PairSlave
    {
        private readonly DeviceMatchingVM _deviceMatchingVM;
        private readonly IVariableNameValidator _variableNameValidator;

        private DevSlave(DeviceMatchingVM deviceMatchingVM, IVariableNameValidator variableNameValidator)
        {
            _deviceMatchingVM = deviceMatchingVM;
            _variableNameValidator = variableNameValidator;
            // The lambda defers the check until validation runs, so it sees the pairs as they are
            // at that moment rather than when this slave was built.
            Validator.AddRule(nameof(CustomNameInput), () => ValidateNewName());
        }

        private RuleResult ValidateNewName()
        {
            // The general name check runs first and its failure is returned as is; only a name
            // that passes it goes on to the uniqueness check.
            var res = _variableNameValidator.ValidateNewName_allowUsingCurrentSlavesNames(CustomNameInput, CustomName);
            if (!res.IsValid) return res;
            // Union merges the axis and IO pairs, so a name is compared across both lists.
            var allPairs = _deviceMatchingVM.AxisPairs.Union(_deviceMatchingVM.IoPairs);
            var foundNames = allPairs.Where(a => a.Found != null).Select(a => a.Found.CustomName);
            var savedNames = allPairs.Where(a => a.Saved != null).Select(a => a.Saved.CustomName);
            // Found and saved names are pooled into one set, and the current CustomName is passed
            // along with the input to ValidateNotUsed.
            return VariableNameValidator.ValidateNotUsed(CustomNameInput, CustomName, foundNames.Union(savedNames));
        }

        public DevSlave(ModuleData slave, DeviceMatchingVM deviceMatchingVM, IVariableNameValidator variableNameValidator)
            : this(deviceMatchingVM, variableNameValidator)
        {
            Name = slave.Name;
            SlaveId = slave.SlaveId;
            VendorId = slave.VendorId;
            ProductCode = slave.ProductCode;
            RevisionNumber = slave.RevisionNumber;
            SerialNumber = slave.SerialNumber;
            CustomName = slave.CustomName;
            OriginalIndex = slave.Index;
            AliasAddress = slave.AliasAddress;
            ExplicitId = slave.ExplicitId;
            Simulation = slave.Simulation;
            // A slave built from loaded data always starts unlocked.
            IsLocked = false;
            // Module data that is neither AxisData nor IoModuleData leaves IsAxis at its existing
            // value and sets no bit lengths.
            if (slave is AxisData)
            {
                IsAxis = true;
            }
            else if (slave is IoModuleData ioModuleData)
            {
                IsAxis = false;
                InputLengthInBit = ioModuleData.InputLength;
                OutputLengthInBit = ioModuleData.OutputLength;
            }
        }

        /// <summary>
        /// Copies the identity fields shared by axes and IO modules; unlike the ModuleData
        /// constructor it sets neither CustomName nor IsLocked. It is reached only through the
        /// typed axis and IO constructors below.
        /// </summary>
        private DevSlave(IModuleModel module, DeviceMatchingVM deviceMatchingVM, IVariableNameValidator variableNameValidator)
            : this(deviceMatchingVM, variableNameValidator)
        {
            Name = module.Name;
            SlaveId = module.SlaveId;
            VendorId = module.VendorId;
            ProductCode = module.ProductCode;
            RevisionNumber = module.RevisionNumber;
            SerialNumber = module.SerialNumber;
            OriginalIndex = module.Index;
            AliasAddress = module.AliasAddress;
            ExplicitId = module.ExplicitId;
            Simulation = module.Simulation;
        }

        /// <summary>
        /// The cast selects the private IModuleModel constructor before the slave is marked as an
        /// axis.
        /// </summary>
        public DevSlave(IAxisModel axis, DeviceMatchingVM deviceMatchingVM, IVariableNameValidator variableNameValidator)
            : this((IModuleModel)axis, deviceMatchingVM, variableNameValidator)
        {
            IsAxis = true;
        }

        public DevSlave(IIoModel io, DeviceMatchingVM deviceMatchingVM, IVariableNameValidator variableNameValidator)
            : this((IModuleModel)io, deviceMatchingVM, variableNameValidator)
        {
            // IO slaves take their input and output lengths from the model; axis slaves keep the
            // defaults.
            IsAxis = false;
            InputLengthInBit = io.InputLength;
            OutputLengthInBit = io.OutputLength;
        }

        /// <summary>
        /// Copies values field by field, including OriginalIndex, which Save in DeviceMatchingVM
        /// uses to find the source module data; IsLocked is reset to false rather than copied.
        /// </summary>
        public DevSlave(DevSlave slave)
        {
            Name = slave.Name;
            SlaveId = slave.SlaveId;
            VendorId = slave.VendorId;
            ProductCode = slave.ProductCode;
            RevisionNumber = slave.RevisionNumber;
            SerialNumber = slave.SerialNumber;
            CustomName = slave.CustomName;
            OriginalIndex = slave.OriginalIndex;
            AliasAddress = slave.AliasAddress;
            ExplicitId = slave.ExplicitId;
            Simulation = slave.Simulation;
            IsLocked = false;
            IsAxis = slave.IsAxis;
            InputLengthInBit = slave.InputLengthInBit;
            OutputLengthInBit = slave.OutputLengthInBit;
            IsIoLengthVisible = slave.IsIoLengthVisible;
            _deviceMatchingVM = slave._deviceMatchingVM; // copy reference
        }

        private bool _isNewlyCreated;
        /// <summary>
        /// Is this a copy of another DevSlave or a newly created one
        /// </summary>
        public override bool IsNewlyCreated
        {
            get => _isNewlyCreated;
            set
            {
                // Setting the same value returns early, so no notification is raised.
                if (_isNewlyCreated == value)
                {
                    return;
                }
                _isNewlyCreated = value;
                RaisePropertyChanged(nameof(IsNewlyCreated));
            }
        }

        /// <summary>
        /// Always true for this slave type.
        /// </summary>
        public override bool IsDisplayVariableNameAsCustomName => true;
    }
}
