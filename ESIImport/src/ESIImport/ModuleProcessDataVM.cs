/*
 * Edits a module's input and output process-data lengths. Each length is a Setting<int> validated
 * to lie between 0 and 10000, seeded from the module's current value, and bound to a string input
 * property. Through the BindSetting callback, an accepted value is written back to the module.
 * Settings is assigned last, once both settings exist.
 */
using ESIParser;
using RennoLix.KINGSTAR.AppCore;
using MvvmValidation;

namespace ESIImport {
	public class ModuleProcessDataVM : InputErrorRevertableVM {
		public ModuleProcessDataVM(KSModuleInfo module) {
			_module = module;
			// IncludeLimit.MinAndMax makes both limits valid, so 0 and 10000 pass while 10001
			// fails.
			InputLength = Setting<int>.CreateIntSetting(nameof(InputLength), input => RuleResultHelper.AssertBetween_andNotNull(input.ToInt(), 0, 10000, IncludeLimit.MinAndMax));
			InputLength.SetConfigAndInput(_module.InputLength);
			// The lambda captures _module, so accepted edits change the KSModuleInfo passed in
			// rather than a copy held here.
			BindSetting<int>(InputLength, nameof(InputLengthInput), newValue => _module.InputLength = newValue);

			OutputLength = Setting<int>.CreateIntSetting(nameof(OutputLength), input => RuleResultHelper.AssertBetween_andNotNull(input.ToInt(), 0, 10000, IncludeLimit.MinAndMax));
			OutputLength.SetConfigAndInput(_module.OutputLength);
			BindSetting<int>(OutputLength, nameof(OutputLengthInput), newValue => _module.OutputLength = newValue);

			Settings = TextSettingsOwnerHelper.GetSettings(this);
		}

		private readonly KSModuleInfo _module;
		#region InputLength
		public Setting<int> InputLength { get; }

		private string _inputLengthInput;
		public string InputLengthInput {
			get { return _inputLengthInput; }
			set {
				if(_inputLengthInput == value) return;
				_inputLengthInput = value;
				RaisePropertyChanged(nameof(InputLengthInput));
			}
		}
		#endregion InputLength
		#region OutputLength
		public Setting<int> OutputLength { get; }

		private string _outputLengthInput;
		public string OutputLengthInput {
			get { return _outputLengthInput; }
			set {
				if(_outputLengthInput == value) return;
				_outputLengthInput = value;
				RaisePropertyChanged(nameof(OutputLengthInput));
			}
		}
		#endregion OutputLength
	}
}
