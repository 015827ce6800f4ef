/*
 * Edits a module's display name and supplies a header text built from the module's basic ESI info.
 * The name must be non-empty and at most 64 characters; it is held as a KString and written back
 * to _module.DisplayName through the bound callback.
 */
using ESIParser;
using RennoLix.KINGSTAR.AppCore;
using MvvmValidation;

namespace ESIImport {
	public class ModulePropertiesVM : InputErrorRevertableVM {
		public ModulePropertiesVM(KSModuleInfo module, IBasicEsiModuleInfo basicInfo) {
			_module = module;
			_basicInfo = basicInfo;
			DisplayName = Setting<KString>.CreateStringSetting(nameof(DisplayName), input => RuleResultHelper.AssertStringIsNotEmptyAndNotExceedMaxLength(input, 64));
			DisplayName.SetConfigAndInput(new KString() { Value = _module.DisplayName });
			BindSetting<KString>(DisplayName, nameof(DisplayNameInput), newValue => _module.DisplayName = newValue.Value);
			// Only changes to Name are watched, so a change to ModuleIdent alone does not refresh
			// the header.
			_basicInfo.DoWhenPropertyChanged(() => RaisePropertyChanged(nameof(PropertiesHeader)), nameof(IBasicEsiModuleInfo.Name));

			Settings = TextSettingsOwnerHelper.GetSettings(this);
		}

		private readonly KSModuleInfo _module;
		private readonly IBasicEsiModuleInfo _basicInfo;
		#region DisplayName
		public Setting<KString> DisplayName { get; }

		private string _displayNameInput;
		public string DisplayNameInput {
			get { return _displayNameInput; }
			set {
				if(_displayNameInput == value) return;
				_displayNameInput = value;
				RaisePropertyChanged(nameof(DisplayNameInput));
			}
		}
		#endregion DisplayName
		/// <summary>
		/// The header is formatted from the localized template on every read, using Name and
		/// ModuleIdent shown as UI hex text.
		/// </summary>
		public string PropertiesHeader => string.Format(KsLanguage.LAN.SETTING_OF_MODULE, _basicInfo.Name, _basicInfo.ModuleIdent.ToUiHexText());
	}
}
