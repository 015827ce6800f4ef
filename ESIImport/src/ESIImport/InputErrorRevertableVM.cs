/*
 * A base view model that exposes a set of text settings and reverts their inputs by passing itself
 * to RevertableUIHelper.
 */
using System.Collections.Generic;
using RennoLix.KINGSTAR.AppCore;

namespace ESIImport
{
    public class InputErrorRevertableVM : ValidatableViewModelBase, ITextSettingsOwner, IRevertableUI
    {
        public IEnumerable<ITextSetting> Settings
        {
            get => _settings;
            protected set
            {
                // Assigning an equal value raises no change notification.
                if (Equals(_settings, value))
                    return;
                _settings = value;
                RaisePropertyChanged(nameof(Settings));
            }
        }

        public void RevertTextInputs()
        {
            RevertableUIHelper.RevertTextInputs(this);
        }

      

        private IEnumerable<ITextSetting> _settings;

    }
}
