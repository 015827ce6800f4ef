/*
 * Represents a slave on either side of a wizard pair. It is built from a project module's config,
 * from a device found on the bus, or copied from another BusSlave to become a new module. Every
 * constructor goes through the private one, which registers validation rules for the custom name
 * and the two unit inputs. The unit numerator and denominator are each kept as a double and as
 * typed text that mirror each other: valid text sets the double, and setting the double rewrites
 * the text.
 */
using System.Linq;
using KsTuning;
using MvvmValidation;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning.RennoTo
{
    /// <summary>
    /// One slave of the add-slave wizard: a device found on the bus by ScanBus or a module saved in
    /// the project, with the choices the wizard makes for it (selected, the axis unit, the IO
    /// variables to create).
    /// </summary>
    public class BusSlave : PairSlave
    {
        private readonly IVariableNameValidator _variableNameValidator;
        private readonly ScanBusVM _scanBusVM;
        private bool _isSelected;
        private bool _isNewlyCreated;
        private double _numerator;
        /// <summary>
        /// The unit starts as 0 over 1 with matching text; a found axis then replaces the
        /// numerator, while a found device's denominator stays 1.
        /// </summary>
        private double _denominator = 1;
        private string _numeratorInput = "0";
        private string _denominatorInput = "1";
        private bool _isToCreateInputVariables;
        private bool _isToCreateOutputVariables;
        /// <summary>
        /// New IO variables default to BOOL for both directions.
        /// </summary>
        private IEC_Type? _selectedInputTypeVal = IEC_Type.BOOL;
        private IEC_Type? _selectedOutputTypeVal = IEC_Type.BOOL;

        private BusSlave(IVariableNameValidator variableNameValidator, ScanBusVM scanBusVM)
        {
            _variableNameValidator = variableNameValidator;
            _scanBusVM = scanBusVM;
            Validator.AddRule(nameof(CustomNameInput), () => ValidateNewName());
            // Both unit inputs must parse to a value above 0; for example, "0" or "-2" fails,
            // while "2.5" passes.
            Validator.AddRule(nameof(NumeratorInput), () => RuleResultHelper.AssertLarger0(NumeratorInput.ToDouble()));
            Validator.AddRule(nameof(DenominatorInput), () => RuleResultHelper.AssertLarger0(DenominatorInput.ToDouble()));
        }

        /// <summary>
        /// A module saved in the project.
        /// </summary>
        public BusSlave(IModuleConfig config, IVariableNameValidator variableNameValidator, ScanBusVM scanBusVM)
            : this(variableNameValidator, scanBusVM)
        {
            // Values come from each config field's ConfigValue; SlaveId and IsLocked are not set
            // for a project module.
            Name = config.Name.ConfigValue;
            VendorId = config.VendorId.ConfigValue;
            ProductCode = config.ProductCode.ConfigValue;
            RevisionNumber = config.RevisionNumber.ConfigValue;
            SerialNumber = config.SerialNumber.ConfigValue;
            CustomName = config.CustomNameConfigVal;
            OriginalIndex = config.Index.ConfigValue;
            AliasAddress = config.AliasAddress.ConfigValue;
            ExplicitId = config.ExplicitId.ConfigValue;
            Simulation = config.Simulation.ConfigValue;
            // The unit is read only from axis configs and the bit lengths only from IO configs;
            // other fields keep their defaults.
            IsAxis = config is IAxisConfig;
            if (config is IAxisConfig axisConfig)
            {
                Numerator = axisConfig.Unit.Numerator.ConfigValue;
                Denominator = axisConfig.Unit.Denominator.ConfigValue;
            }
            if (config is IModuleIoConfig ioConfig)
            {
                InputLengthInBit = ioConfig.InputLength.ConfigValue;
                OutputLengthInBit = ioConfig.OutputLength.ConfigValue;
            }
        }

        /// <summary>
        /// A device found on the bus.
        /// </summary>
        public BusSlave(ConnectedSlave slave, IVariableNameValidator variableNameValidator, ScanBusVM scanBusVM)
            : this(variableNameValidator, scanBusVM)
        {
            Name = slave.Name;
            SlaveId = slave.SlaveId;
            VendorId = slave.VendorId;
            ProductCode = slave.ProductCode;
            RevisionNumber = slave.RevisionNumber;
            SerialNumber = slave.SerialNumber;
            // The custom name starts as the device name, which the user may then edit.
            CustomName = slave.Name;
            OriginalIndex = slave.Index;
            AliasAddress = slave.AliasAddress;
            IsLocked = slave.IsLocked;
            IsAxis = slave is ConnectedAxis;
            // The encoder resolution becomes the numerator over a denominator of 1; for example, a
            // resolution of 131072 gives 131072/1.
            if (slave is ConnectedAxis axis)
                Numerator = axis.Resolution;
            if (slave is ConnectedIO io)
            {
                InputLengthInBit = io.InputLength;
                OutputLengthInBit = io.OutputLength;
            }
        }

        /// <summary>
        /// A new project module made from a found device: the same identity and name.
        /// </summary>
        public BusSlave(BusSlave slave)
            : this(slave._variableNameValidator, slave._scanBusVM)
        {
            // SlaveId, IsLocked, the selection and the IO variable choices are not copied, and
            // IsNewlyCreated stays false here.
            Name = slave.Name;
            VendorId = slave.VendorId;
            ProductCode = slave.ProductCode;
            RevisionNumber = slave.RevisionNumber;
            SerialNumber = slave.SerialNumber;
            CustomName = slave.CustomName;
            OriginalIndex = slave.OriginalIndex;
            AliasAddress = slave.AliasAddress;
            ExplicitId = slave.ExplicitId;
            Simulation = slave.Simulation;
            IsAxis = slave.IsAxis;
            Numerator = slave.Numerator;
            Denominator = slave.Denominator;
            InputLengthInBit = slave.InputLengthInBit;
            OutputLengthInBit = slave.OutputLengthInBit;
        }

        private RuleResult ValidateNewName()
        {
            // The name is first checked against the project, where current slaves' names are
            // allowed, and then against the other slaves in the scan.
            var result = _variableNameValidator.ValidateNewName_allowUsingCurrentSlavesNames(CustomNameInput, CustomName);
            if (!result.IsValid)
                return result;
            // Collects both sides of every axis and IO pair except this slave, so two rows of the
            // scan cannot take the same custom name.
            var pairs = _scanBusVM.AxisPairs.Cast<PairBase<BusSlave>>().Union(_scanBusVM.IoPairs);
            var names = pairs.SelectMany(a => new[] { a.Found, a.Saved }).Where(a => a != null && a != this).Select(a => a.CustomName);
            return VariableNameValidator.ValidateNotUsed(CustomNameInput, CustomName, names);
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => Set(ref _isSelected, value);
        }

        public override bool IsNewlyCreated
        {
            get => _isNewlyCreated;
            set => Set(ref _isNewlyCreated, value);
        }

        public override bool IsDisplayVariableNameAsCustomName => true;

        /// <summary>
        /// The axis unit: position units per Numerator encoder counts over Denominator.
        /// </summary>
        public double Numerator
        {
            get => _numerator;
            set
            {
                // Set returns true only on a change, which stops the loop: Numerator 2 sets the
                // text "2", whose setter assigns 2 again, and that Set returns false.
                if (Set(ref _numerator, value))
                    NumeratorInput = value.ToString();
            }
        }

        public double Denominator
        {
            get => _denominator;
            set
            {
                if (Set(ref _denominator, value))
                    DenominatorInput = value.ToString();
            }
        }

        /// <summary>
        /// The numerator as typed; a value above 0 becomes the Numerator.
        /// </summary>
        public string NumeratorInput
        {
            get => _numeratorInput;
            set
            {
                if (!Set(ref _numeratorInput, value))
                    return;
                // Only text that passes the rule reaches Numerator, so .Value is read only after a
                // successful parse. For example, typing "0" leaves the text invalid while
                // Numerator keeps its last valid value.
                if (Validator.ValidateCaller(nameof(NumeratorInput)).IsValid)
                    Numerator = value.ToDouble().Value;
            }
        }

        /// <summary>
        /// The denominator as typed; a value above 0 becomes the Denominator.
        /// </summary>
        public string DenominatorInput
        {
            get => _denominatorInput;
            set
            {
                if (!Set(ref _denominatorInput, value))
                    return;
                // Same as the numerator: invalid text stays in the input and Denominator keeps its
                // last valid value.
                if (Validator.ValidateCaller(nameof(DenominatorInput)).IsValid)
                    Denominator = value.ToDouble().Value;
            }
        }

        /// <summary>
        /// Ends an edit: the custom name and the unit inputs show their values again, dropping text that
        /// was not taken.
        /// </summary>
        public override void CancelEdit()
        {
            base.CancelEdit();
            // Rewriting the inputs from the doubles drops invalid text and runs validation again,
            // clearing its errors.
            NumeratorInput = Numerator.ToString();
            DenominatorInput = Denominator.ToString();
        }

        public bool IsToCreateInputVariables
        {
            get => _isToCreateInputVariables;
            set => Set(ref _isToCreateInputVariables, value);
        }

        public bool IsToCreateOutputVariables
        {
            get => _isToCreateOutputVariables;
            set => Set(ref _isToCreateOutputVariables, value);
        }

        /// <summary>
        /// Null is allowed, meaning no type is chosen; it starts as BOOL.
        /// </summary>
        public IEC_Type? SelectedInputTypeVal
        {
            get => _selectedInputTypeVal;
            set => Set(ref _selectedInputTypeVal, value);
        }

        public IEC_Type? SelectedOutputTypeVal
        {
            get => _selectedOutputTypeVal;
            set => Set(ref _selectedOutputTypeVal, value);
        }
    }
}
