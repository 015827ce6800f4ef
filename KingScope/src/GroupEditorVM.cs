/*
 * View model for the group editor, holding the channels owner and its view model (both set once by
 * the constructor) and a command that ungroups every channel not marked deleted.
 */
using System.Linq;
using GalaSoft.MvvmLight.Command;

namespace RennoLix.KINGSTAR.Scope {
    /// <summary>
    /// (child) view model for GroupEditor
    /// </summary>
    public class GroupEditorVM : RennoLix.KINGSTAR.AppCore.ValidatableViewModelBase {
        public GroupEditorVM(IChannelsOwner channelsOwner, ChannelsOwnerVM managerVM) {
            ChannelsOwner = channelsOwner;
            ChannelsOwnerVM = managerVM;
        }


        private IChannelsOwner _channelsOwner;
        public IChannelsOwner ChannelsOwner {
            get { return _channelsOwner; }
            private set {
                if (Equals(_channelsOwner, value)) {
                    return;
                }

                _channelsOwner = value;
                // The command reads ChannelsOwner only when it runs, so bindings to the command
                // are notified whenever the owner changes.
                RaisePropertyChanged(nameof(RemoveAllChannelsFromGroupCommand));
                RaisePropertyChanged(nameof(ChannelsOwner));
            }
        }

        private ChannelsOwnerVM _channelsOwnerVM;
        public ChannelsOwnerVM ChannelsOwnerVM {
            get { return _channelsOwnerVM; }
            private set {
                if (Equals(_channelsOwnerVM, value)) {
                    return;
                }

                _channelsOwnerVM = value;
                RaisePropertyChanged(nameof(ChannelsOwnerVM));
            }
        }

        private RelayCommand _removeAllChannelsFromGroupCommand;
        public RelayCommand RemoveAllChannelsFromGroupCommand {
            get {
                // Created on first access and cached, so the same command instance is returned
                // afterwards.
                return _removeAllChannelsFromGroupCommand ?? (_removeAllChannelsFromGroupCommand = new RelayCommand(
                    () => {
                        // Deleted channels keep their group; only the others get a null parent
                        // group, which is how a channel counts as ungrouped.
                        foreach (var channel in ChannelsOwner.Channels.Where(d => !d.IsDeleted)) {
                            channel.ParentGroup = null;
                        }
                    }));
            }
        }
    }
}
