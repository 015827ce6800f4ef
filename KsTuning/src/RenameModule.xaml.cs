/*
 * A dialog for changing a module configuration's custom name, and Escape closes it. Confirming an
 * unchanged name just closes the dialog. When IsAxelOffline is true, a three-way box lets the user
 * pick RefactorCustomName, RenameCustomName, or neither. Otherwise the new name is written
 * straight to the CustomName ConfigValue.
 */
using System.Windows;
using System.Windows.Input;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;
using KsLanguage;
using KsTuning.RennoTo;
using RennoLix.KINGSTAR.TuningCore.LogicLab;

namespace KsTuning
{
    /// <summary>
    /// 重命名受控设备的界面
    /// </summary>
    public partial class RenameModule: Window
    {
        public RenameModule(IModuleConfig module)
        {
            InitializeComponent();
            DataContext = new RenameModuleVM(module, Locator.VariableNameValidator);
            PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.Escape)
                    Close();
            };
        }

        private RenameModuleVM VM => DataContext as RenameModuleVM;
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // String == is an ordinal, case-sensitive comparison, so a change in letter case alone
            // counts as a new name.
            if (VM.ModuleConfig.CustomName.ConfigValue == VM.CustomNameInput)
            {
                Close();
                return;
            }
            if (Locator.Configuration.IsAxelOffline)
            {
                var result = KMessageBox.Show(Locator.MainWindow, LAN.DO_U_WANT_TO_REFACTOR_VAR_NAME, MessageBoxButton.YesNoCancel,
                    LAN.REFACTOR_AND_SAVE, LAN.ONLY_VAR_RENAMED, LAN.CANCEL_RENAME, true, null);
                // The refactor object is created before the answer is checked, so it exists even
                // when the user cancels.
                VarNameRefactorBase refactor = RennoToLocator.VarNameRefactorFactory.Create(VM.ModuleConfig);
                if (result == MessageBoxResult.Yes)
                {
                    refactor.RefactorCustomName(VM.CustomNameInput);
                }
                else if(result == MessageBoxResult.No)
                {
                    refactor.RenameCustomName(VM.CustomNameInput);
                }
                // The window closes whatever the answer, including Cancel, and the direct
                // assignment below is skipped in this branch.
                Close();
                return;
            }
            VM.ModuleConfig.CustomName.ConfigValue = VM.CustomNameInput;
            Close();
        }

    }
}
