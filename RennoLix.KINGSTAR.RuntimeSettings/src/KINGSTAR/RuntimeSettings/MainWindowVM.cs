using RennoLix.KINGSTAR.AppCore;
using System;
using System.Collections.Generic;
using System.Linq;
using SupportedLanguages = KsLanguage.LanManager.SupportedLanguages;

namespace RennoLix.KINGSTAR.RuntimeSettings
{
    /// <summary>
    /// The window's own state: whether the real-time subsystem needs a restart for the changes
    /// made, and the language of the KINGSTAR tools, which takes effect when they start again.
    /// </summary>
    public class MainWindowVM : PropertyChangedBase
    {
        public MainWindowVM(IRtxConfigurator rtxConfigurator)
        {
            RtxConfigurator = rtxConfigurator;
        }

        public IRtxConfigurator RtxConfigurator { get; }

        public IList<BindingItem> Languages { get; } =
            Enum.GetValues(typeof(SupportedLanguages)).Cast<SupportedLanguages>().Select(e => e.ToBindingItem()).ToList();

        public SupportedLanguages SelectedLanguage
        {
            get => RegistryHelper.GetLanguageOrDefault();
            set
            {
                if (SelectedLanguage == value)
                {
                    return;
                }
                RegistryHelper.SetLanguage(value);
                RaisePropertyChanged(nameof(SelectedLanguage));
            }
        }
    }
}
