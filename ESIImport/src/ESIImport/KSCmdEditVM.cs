/*
 * Wraps a KSCoEInitCommand as an editable row, adding a display text for its access mode and a
 * command that edits that mode in a modal dialog.
 */
using System.Collections;
using System.Windows;
using ESIBase;
using ESIParser;
using GalaSoft.MvvmLight.Command;
using KsLanguage;

namespace ESIImport
{
    public class KSCmdEditVM : CmdEditVM
    {
        private RelayCommand _editAccessModesCommand;

        public KSCmdEditVM(KSCoEInitCommand cmd, IList allCommands)
            : base(cmd, allCommands)
        {
            KSCmd = cmd;
        }

        public KSCoEInitCommand KSCmd { get; }

        public string AccessModesText
        {
            get
            {
                // An AccessMode of -1 shows as the localized ALL text; any other value is
                // formatted by AccessModeType with trailing spaces trimmed.
                if (KSCmd.AccessMode == -1)
                {
                    return LAN.ALL;
                }

                return new AccessModeType(KSCmd.AccessMode).ToString().TrimEnd(' ');
            }
        }

        public RelayCommand EditAccessModesCommand => _editAccessModesCommand ?? (_editAccessModesCommand = new RelayCommand(() =>
        {
            var dialog = new COECustomAccessModes();
            dialog.AccessMode = new AccessModeType(KSCmd.AccessMode);
            dialog.Owner = Application.Current.MainWindow;
            dialog.ShowDialog();

            // The dialog's value is written back however the dialog was closed, then
            // AccessModesText is raised so bound views re-read it.
            KSCmd.AccessMode = dialog.AccessMode.Val;
            RaisePropertyChanged("AccessModesText");
        }));
    }
}
