/*
 * Module counterpart of the device view model: shows a module's CoE init commands as
 * ModuleCmdEditVM rows in UserCmds, but only while the module's mailbox reports CoE support.
 * IsCoeSupported reads and toggles that flag in the model, creating the mailbox when needed and
 * asking the user before removing existing commands when support is turned off.
 * CreateInitCmdListIfCoeSupported builds rows and subscribes once per InitCmds instance; adds and
 * removals then go through the model, and _isSorting mutes the handler while SortCmdsByEditVMs
 * rewrites it.
 */
using System.Linq;
using System.Windows;
using RennoLix.KINGSTAR.AppCore;
using ESIParser;
using GalaSoft.MvvmLight.Command;
using KsLanguage;

namespace ESIImport
{
    public class ModuleCoeVM : PropertyChangedBase
    {
        private readonly ModuleType _module;
        /// <summary>
        /// True only while SortCmdsByEditVMs rewrites InitCmds, so the handler skips those events.
        /// </summary>
        private bool _isSorting;
        private SmartCollection<ModuleCmdEditVM> _userCmds = new SmartCollection<ModuleCmdEditVM>();
        private RelayCommand<object> _removeCommand;
        /// <summary>
        /// Holds the InitCmds instance already subscribed to, so repeated calls never attach a
        /// second handler to the same collection.
        /// </summary>
        private object _subscribedInitCmds;

        public ModuleCoeVM(ModuleType module)
        {
            _module = module;
            CreateInitCmdListIfCoeSupported();
        }

        public bool IsCoeSupported
        {
            get
            {
                return _module.Mailbox?.IsCoeSupported ?? false;
            }

            set
            {
                if (IsCoeSupported == value)
                {
                    return;
                }

                if (!value && _module.DefaultAndUserInitCmds.Any())
                {
                    // Cancel leaves the model untouched but still raises PropertyChanged, so a
                    // bound checkbox reverts to the unchanged value.
                    if (MessageBox.Show(LAN.REMOVE_INIT_CMDS_WARNING, LAN.WARNING, MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                    {
                        RaisePropertyChanged(nameof(IsCoeSupported));
                        return;
                    }

                    _module.RemoveDefaultAndUserInitCmds();
                }

                if (value)
                {
                    // A missing mailbox is created only when enabling; turning support off never
                    // creates one.
                    if (_module.Mailbox == null)
                    {
                        _module.Mailbox = new ModuleTypeMailbox();
                    }

                    _module.Mailbox.IsCoeSupported = true;
                    CreateInitCmdListIfCoeSupported();
                }
                else
                {
                    if (_module.Mailbox?.IsCoeSupported ?? false)
                    {
                        _module.Mailbox.IsCoeSupported = false;
                    }
                }

                RaisePropertyChanged(nameof(IsCoeSupported));
            }
        }

        private void CreateInitCmdListIfCoeSupported()
        {
            if (!IsCoeSupported)
            {
                return;
            }

            // Makes sure an init command list exists before rows are built and the handler is
            // attached.
            if (_module.InitCmds == null)
            {
                _module.Mailbox.CoeInstance.InitCmd = new SmartCollection<ModuleMailboxCoEInitCmd>();
            }

            _module.DefaultAndUserInitCmds.Select(cmd => new ModuleCmdEditVM(cmd, UserCmds)).ForEach(editVM => UserCmds.Add(editVM));

            // Same collection as last time means the handler is already attached, so only the rows
            // above were added.
            if (ReferenceEquals(_subscribedInitCmds, _module.InitCmds))
            {
                return;
            }

            _subscribedInitCmds = _module.InitCmds;

            _module.InitCmds.ItemAddedRemoved += (s, e) =>
            {
                if (_isSorting)
                {
                    return;
                }

                foreach (ModuleMailboxCoEInitCmd newCmd in e.NewItems)
                {
                    UserCmds.Add(new ModuleCmdEditVM(newCmd, UserCmds));
                }

                var removeVMs = UserCmds.Where(cmd => e.OldItems.Contains(cmd.Model)).ToList();
                UserCmds.RemoveRange(removeVMs);
            };
        }

        public SmartCollection<ModuleCmdEditVM> UserCmds
        {
            get { return _userCmds; }
            set
            {
                if (Equals(_userCmds, value))
                {
                    return;
                }

                _userCmds = value;
                RaisePropertyChanged(nameof(UserCmds));
            }
        }

        public void SortCmdsByEditVMs()
        {
            _isSorting = true;
            // Every row is added back into InitCmds in row order, including rows that were built
            // from DefaultAndUserInitCmds.
            _module.RemoveDefaultAndUserInitCmds();
            foreach (var editVM in UserCmds)
            {
                _module.InitCmds.Add(editVM.ModuleCmd);
            }

            _isSorting = false;
        }

        public void AddInitCommand()
        {
            // The new command carries one zero data byte and Transition "PS"; its row is added by
            // the InitCmds handler once that list is subscribed.
            _module.InitCmds.Add(new ModuleMailboxCoEInitCmd
            {
                Data = new CoEInitCmdData
                {
                    Data = new System.Collections.ObjectModel.ObservableCollection<byte> { 0 }
                },
                Transition = "PS"
            });
        }

        /// <summary>
        /// Created lazily once; the argument is taken as a ModuleCmdEditVM row, and removing its
        /// command from InitCmds lets the handler drop the row.
        /// </summary>
        public RelayCommand<object> RemoveCommand => _removeCommand ?? (_removeCommand = new RelayCommand<object>(arg =>
        {
            var editVM = arg as ModuleCmdEditVM;
            _module.InitCmds.Remove(editVM.ModuleCmd);
        }));
    }
}
