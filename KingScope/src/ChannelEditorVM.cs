/*
 * Backs the add/edit channel dialog. It holds the three sub-editor view models and the modifier
 * that applies their choices, and keeps the chosen channel group (none or 1–4) in one field that
 * five checkbox-style properties read and write. The OK command passes the add/edit flag and the
 * chosen group to the modifier's AddOrEditChannelBySelection. The same add/edit flag switches the
 * title and button wording.
 */
using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using KsLanguage;
using GalaSoft.MvvmLight.Command;

namespace RennoLix.KINGSTAR.Scope
{
    public class ChannelEditorVM : PropertyChangedBase
    {
        #region Fields

        private readonly bool _isAdding;

        private RelayCommand _okCommand;
        private ChannelGroupId _selectedGroupId;

        #endregion Fields

        #region Constructors

        public ChannelEditorVM(bool isAdding, Channel channel, IChannelModifier modifier,
            ILogTypeSelectionVM logTypeSelectionVM, IDeviceSourceEditorVM deviceSourceEditorVM,
            IUserVariableEditorVM userVariableEditorVM)
        {
            _isAdding = isAdding;

            Modifier = modifier;
            LogTypeSelectionVM = logTypeSelectionVM;
            DeviceSourceEditorVM = deviceSourceEditorVM;
            UserVariableEditorVM = userVariableEditorVM;
            // A channel with no parent group starts at id 0; otherwise the parent group's Id is
            // cast straight to ChannelGroupId.
            _selectedGroupId = (ChannelGroupId)(channel.ParentGroup == null ? 0 : channel.ParentGroup.Id);
        }

        #endregion Constructors

        #region Properties

        public ILogTypeSelectionVM LogTypeSelectionVM { get; }

        public IDeviceSourceEditorVM DeviceSourceEditorVM { get; }

        public IUserVariableEditorVM UserVariableEditorVM { get; }
        public IChannelModifier Modifier { get; }

        #endregion Properties

        #region Editing

        /// <summary>
        /// Created on first access and then reused; the lambda reads _selectedGroupId when the
        /// command runs, so it always applies the group chosen last, not the one set at
        /// construction.
        /// </summary>
        public RelayCommand OkCommand => _okCommand ??
            (_okCommand = new RelayCommand(() => Modifier.AddOrEditChannelBySelection(_isAdding, _selectedGroupId)));

        /// <summary>
        /// Setting false never changes the selection; only setting true moves it here. For example,
        /// with group 2 selected, setting this to true stores One and raises a change notice for
        /// IsGroup1Checked alone.
        /// </summary>
        public bool IsGroup1Checked
        {
            get { return _selectedGroupId == ChannelGroupId.One; }
            set
            {
                if (IsGroup1Checked == value)
                    return;

                if (value)
                    _selectedGroupId = ChannelGroupId.One;

                RaisePropertyChanged("IsGroup1Checked");
            }
        }

        public bool IsGroup2Checked
        {
            get { return _selectedGroupId == ChannelGroupId.Two; }
            set
            {
                if (IsGroup2Checked == value)
                    return;

                if (value)
                    _selectedGroupId = ChannelGroupId.Two;

                RaisePropertyChanged("IsGroup2Checked");
            }
        }

        public bool IsGroup3Checked
        {
            get { return _selectedGroupId == ChannelGroupId.Three; }
            set
            {
                if (IsGroup3Checked == value)
                    return;

                if (value)
                    _selectedGroupId = ChannelGroupId.Three;

                RaisePropertyChanged("IsGroup3Checked");
            }
        }

        public bool IsGroup4Checked
        {
            get { return _selectedGroupId == ChannelGroupId.Four; }
            set
            {
                if (IsGroup4Checked == value)
                    return;

                if (value)
                    _selectedGroupId = ChannelGroupId.Four;

                RaisePropertyChanged("IsGroup4Checked");
            }
        }

        public bool IsGroupNoneChecked
        {
            get { return _selectedGroupId == ChannelGroupId.NA; }
            set
            {
                if (IsGroupNoneChecked == value)
                    return;

                if (value)
                    _selectedGroupId = ChannelGroupId.NA;

                RaisePropertyChanged("IsGroupNoneChecked");
            }
        }

        #endregion

        #region Design binding

        /// <summary>
        /// These strings are fixed for the dialog's lifetime because _isAdding is readonly.
        /// </summary>
        public string Title => _isAdding ? LAN.ADD_CHANNEL : LAN.EDIT_CHANNEL;
        public string Group1Text => LAN.GROUP + " 1";
        public string Group2Text => LAN.GROUP + " 2";
        public string Group3Text => LAN.GROUP + " 3";
        public string Group4Text => LAN.GROUP + " 4";
        public string OkButtonText => _isAdding ? LAN.ADD : LAN.APPLY;

        #endregion
    }
}
