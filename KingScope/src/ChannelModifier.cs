/*
 * Writes the choices gathered by the log-type, device and user-variable selections into one
 * channel, and reports whether those choices are complete enough to apply. The constructor ties
 * changes in the log type, the device selection's validity and the chosen user variable to the
 * IsModificationAllowed notice. AddOrEditChannelBySelection copies every field and then sets the
 * parent group; any exception marks the channel deleted instead.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using System;

namespace RennoLix.KINGSTAR.Scope
{
    public class ChannelModifier : PropertyChangedBase, IChannelModifier
    {
        #region Fields

        private readonly Channel _channel;
        private readonly IChannelsOwner _channelsOwner;

        private readonly ILogTypeSelection _typeSelection;
        private readonly IDeviceLogSelection _deviceLogSelection;
        private readonly IUserLogSelection _userLogSelection;

        #endregion Fields

        #region Constructors

        public ChannelModifier(Channel channel, IChannelsOwner channelsOwner,
            ILogTypeSelection typeSelection, IDeviceLogSelection deviceLogSelection, IUserLogSelection userLogSelection)
        {
            _channel = channel;
            _channelsOwner = channelsOwner;

            _typeSelection = typeSelection;
            _deviceLogSelection = deviceLogSelection;
            _userLogSelection = userLogSelection;

            this.RaiseNotificationWhenValueChanged(_typeSelection, "LogTypeSelected", "IsModificationAllowed");
            this.RaiseNotificationWhenValueChanged(_deviceLogSelection, "IsValid", "IsModificationAllowed");
            this.RaiseNotificationWhenValueChanged(_userLogSelection, "UserVariableSelected", "IsModificationAllowed");
        }

        #endregion Constructors

        #region Implement IChannelModifier

        public void AddOrEditChannelBySelection(bool isAdding, ChannelGroupId selectedGroupId)
        {
            // Fields are assigned one by one, so a throw partway leaves the earlier ones already
            // overwritten. For example, a log type outside the three handled ones makes
            // GetLogDataType throw after LogType and Variable are set, and the channel ends up
            // deleted.
            try
            {
                _channel.LogType = _typeSelection.LogTypeSelected;
                _channel.Variable = _deviceLogSelection.LogVariableSelected;
                _channel.LogDataType = GetLogDataType();
                // A missing offset is stored as 0.
                _channel.IoOffset = _deviceLogSelection.Offset.GetValueOrDefault();
                _channel.SlaveInfo = _deviceLogSelection.Slave;
                _channel.UserVariableInfo = _userLogSelection.UserVariableSelected;
                _channel.IsDeleted = false;
                SetParentGroup(selectedGroupId);

                // Only a newly added channel is forced visible; an edit keeps the channel's
                // current chart visibility.
                if (isAdding)
                    _channel.IsVisibleOnChart = true;
            }
            catch (Exception)
            {
                _channel.IsDeleted = true;
            }
        }

        /// <summary>
        /// Axis channels are always logged as double. IO uses the type picked in the device
        /// selection, and UserVariable uses the chosen variable's own type. Any other log type
        /// throws, which the caller turns into a deleted channel.
        /// </summary>
        private KsLogDataType GetLogDataType()
        {
            switch (_typeSelection.LogTypeSelected)
            {
                case LogType.Axis:
                    return KsLogDataType.logDouble;

                case LogType.IO:
                    return _deviceLogSelection.DataTypeSelected;

                case LogType.UserVariable:
                    return _userLogSelection.UserVariableSelected.Type;

                default: throw new NotSupportedException();
            }
        }

        private void SetParentGroup(ChannelGroupId selectedGroupId)
        {
            // Group ids map to Groups by index id − 1, so an id of 3 reads Groups[2], and 0 clears
            // the parent.
            _channel.ParentGroup = selectedGroupId == 0 ? null : _channelsOwner.Groups[(int)selectedGroupId - 1];
        }

        public bool IsModificationAllowed
        {
            get
            {
                // For Axis and IO, the device selection decides validity; for UserVariable, a
                // variable only has to be chosen.
                if (_typeSelection.LogTypeSelected != LogType.UserVariable)
                {
                    return _deviceLogSelection.IsValid;
                }
                else
                {
                    return _userLogSelection.UserVariableSelected != null;
                }
            }
        }

        #endregion Implement IChannelModifier
    }
}
