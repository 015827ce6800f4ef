/*
 * Holds the text for renaming a cam profile and applies it when the user confirms. The constructor
 * fills the input with the profile's current name and registers a validation rule that checks the
 * input against that name, and the NameInput setter runs this rule again after each change. OK
 * writes the name straight to the profile when the configuration's IsAxelOffline flag is false.
 * Otherwise it asks the user whether to refactor or only rename, and passes the input to a
 * refactor object that the factory builds for this profile.
 */
using System;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;
using RennoLix.KINGSTAR.TuningCore.LogicLab;
using KsLanguage;

namespace KsTuning
{
    public class RenameCamVM : ValidatableViewModel
    {
        private readonly ICamProfile _camProfile;
        private readonly IKMessageBoxService _messageBoxService;
        private readonly IVarNameRefactorFactory _varNameRefactorFactory;
        private readonly IConfiguration _configuration;

        private string _nameInput;

        public RenameCamVM(ICamProfile camProfile, IVariableNameValidator variableNameValidator,
            IVarNameRefactorFactory varNameRefactorFactory, IKMessageBoxService messageBoxService, IConfiguration configuration)
        {
            _camProfile = camProfile;
            _nameInput = _camProfile.Name;
            _messageBoxService = messageBoxService;
            _varNameRefactorFactory = varNameRefactorFactory;
            _configuration = configuration;
            // The lambda runs at validation time, so it reads the NameInput and profile name
            // current at that moment, not the values from construction.
            Validator.AddRule(nameof(NameInput), () => variableNameValidator.ValidateNewName(NameInput, _camProfile.Name));
        }

        public string NameInput
        {
            get { return _nameInput; }
            set
            {
                // An identical string, compared ordinally, skips both the change notification and
                // revalidation, so only real edits trigger them.
                if (string.Equals(_nameInput, value, StringComparison.Ordinal))
                {
                    return;
                }

                _nameInput = value;
                RaisePropertyChanged(nameof(NameInput));
                Validator.ValidateCaller("NameInput");
            }
        }

        public void OK()
        {
            // When the flag is false, the name goes straight to the profile and no dialog is
            // shown.
            if (!_configuration.IsAxelOffline)
            {
                _camProfile.Name = NameInput;
                return;
            }
            // This is a three-way choice. Yes refactors, No only renames, and any other result
            // leaves the profile unchanged.
            var result = _messageBoxService.ShowDialogue(LAN.DO_U_WANT_TO_REFACTOR_VAR_NAME, System.Windows.MessageBoxButton.YesNoCancel, LAN.REFACTOR_AND_SAVE, LAN.ONLY_VAR_RENAMED,
                LAN.CANCEL_RENAME);
            var varNameRefactor = _varNameRefactorFactory.Create(_camProfile);
            if (result == System.Windows.MessageBoxResult.Yes)
            {
                varNameRefactor.RefactorCustomName(NameInput);
            }
            else if (result == System.Windows.MessageBoxResult.No)
            {
                varNameRefactor.RenameCustomName(NameInput);
            }
            else
            {
                // Cancel, or any other result, cancels the rename: neither rename call is made.
                return;
            }
        }
    }
}
