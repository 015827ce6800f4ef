/*
 * Pushes a chosen module into the settings UI by building its process-data, properties and CoE
 * view models, and wraps any failure with the module's ident and name.
 */
using System;
using ESIParser;
using RennoLix.KINGSTAR.AppCore;

namespace ESIImport
{
    internal static class ModuleSelection
    {
        public static void UpdateSettingsUiByModule(SettingsUI settingsUI, ModuleType module)
        {
            try
            {
                settingsUI.ShowModule(new ModuleProcessDataVM(module.KS), new ModulePropertiesVM(module.KS, module), new ModuleCoeVM(module));
            }
            catch (Exception e)
            {
                throw new Exception("Failed to select module " + module.Type.ModuleIdent.ToUiHexText() + " " + module.Name, e);
            }
        }
    }
}
