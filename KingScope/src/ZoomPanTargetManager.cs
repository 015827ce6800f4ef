/*
 * Tracks the single channel or group that is the zoom/pan target and keeps every axis's flags in
 * line with it. A grouped channel given as the target is promoted to its group, and setting a
 * target marks it and all its children while clearing the previous one. With no target, all axes
 * are in zoom-pan-on-all mode, and that mode is pushed to every axis whenever it flips. Group
 * moves and channel add/remove events let a channel inherit or drop its group's target state.
 */
using System.Linq;

using System;
using System.ComponentModel;
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.Scope
{
    public class ZoomPanTargetManager : PropertyChangedBase,IZoomPanTargetManager, INotifyPropertyChanged
    {
        public ZoomPanTargetManager(IGroupChangedNotifier groupChangedNotifier,
            IChannelAddedRemovedNotifier channelAddedRemovedNotifier,
            IChannelsOwner channelsOwner)
        {
            _channelsOwner = channelsOwner;

            groupChangedNotifier.GroupChanged += OnGroupChanged;
            channelAddedRemovedNotifier.ChannelAddedRemoved += OnChannelAddedRemoved;

            // The starting state has no target, so every axis is unmarked and in all-mode.
            foreach (var channelOrGroup in _channelsOwner.GroupsAndChannels)
            {
                ToEditable(channelOrGroup).SetIsZoomPanTarget(false);
                ToEditable(channelOrGroup).SetInZoomPanOnAllMode(true);
            }
        }

        private void OnGroupChanged(object sender, GroupChangeEventArgs e)
        {
            switch (e.Type)
            {
                case GroupChangeType.AddedToGroup:
                    // A channel that was the target on its own hands the target up to its new
                    // group. Otherwise, joining a group that is already the target marks the
                    // channel.
                    if (e.Channel.IsZoomPanTarget)
                    {
                        ChangeZoomPanTarget(e.NewGroup);
                    }
                    else if (e.NewGroup.IsZoomPanTarget)
                    {
                        ToEditable(e.Channel).SetIsZoomPanTarget(true);
                    }
                    break;
                case GroupChangeType.RemovedFromGroup:
                    // GroupingManager removes the channel before raising GroupChanged, so the
                    // group's state here is the state after removal. A group reporting
                    // IsEmptyZommPanTargetGroup passes the target to the departing channel,
                    // otherwise the channel just loses the group's flag.
                    if (e.OriginalGroup.IsEmptyZommPanTargetGroup)
                    {
                        ChangeZoomPanTarget(e.Channel);
                    }
                    else if (e.OriginalGroup.IsZoomPanTarget)
                    {
                        ToEditable(e.Channel).SetIsZoomPanTarget(false);
                    }
                    break;
                case GroupChangeType.SwtichedToAnotherGroup:
                    // The target follows the channel from an old target group reported empty to
                    // its new group. Otherwise the channel takes the flag of whichever group it is
                    // in.
                    if (e.OriginalGroup.IsEmptyZommPanTargetGroup)
                    {
                        ChangeZoomPanTarget(e.NewGroup);
                    }
                    else if (e.NewGroup.IsZoomPanTarget)
                    {
                        ToEditable(e.Channel).SetIsZoomPanTarget(true);
                    }
                    else if (e.OriginalGroup.IsZoomPanTarget)
                    {
                        ToEditable(e.Channel).SetIsZoomPanTarget(false);
                    }
                    break;
            }
        }

        /// <summary>
        /// Deleting the target channel clears the target, which returns every axis to all-mode.
        /// </summary>
        private void OnChannelAddedRemoved(object sender, ChannelAddedRemovedEventArgs e)
        {
            //remove
            if (e.Channel.IsDeleted && e.Channel.IsZoomPanTarget)
            {
                //remove the removed channel
                ChangeZoomPanTarget(null);
            }
            //add
            else if (!e.Channel.IsDeleted)
            {
                // A restored channel takes the current mode.
                ToEditable(e.Channel).SetInZoomPanOnAllMode(IsInZoomPanOnAllMode);
            }
        }

        public IYAxis ZoomPanTarget => _zoomPanTarget;
        public void ChangeZoomPanTarget(IYAxis newTargetOrItsChild)
        {
            // Example: passing channel 3 while it sits in G1 makes G1 the target. Null stays null
            // and means no target.
            IYAxis newTarget = newTargetOrItsChild?.Parent != null ? newTargetOrItsChild.Parent : newTargetOrItsChild;
            if (ReferenceEquals(_zoomPanTarget, newTarget))
                return;
            // The mode flips only when the target goes from null to non-null or back, so it is
            // captured before the change.
            var oldInZoomPanOnAllMode = IsInZoomPanOnAllMode;
            // Old flags are cleared before new ones are set. This way, a channel that was the
            // target and now belongs to the new target group ends up marked.
            RemoveTargets(_zoomPanTarget);
            _zoomPanTarget = newTarget;
            AddTargets(_zoomPanTarget);
            if (IsInZoomPanOnAllMode != oldInZoomPanOnAllMode)
            {
                foreach (var channelOrGroup in _channelsOwner.GroupsAndChannels.OfType<IZoomPanInfoEditable>())
                {
                    channelOrGroup.SetInZoomPanOnAllMode(IsInZoomPanOnAllMode);
                }
            }
            // Change notification is raised only for ZoomPanTarget, not for IsInZoomPanOnAllMode.
            RaisePropertyChanged(nameof(ZoomPanTarget));
        }
        private void RemoveTargets(IYAxis target)
        {
            if (target == null) return;
            foreach (var channelOrGroup in target.SelfAndChildren)
            {
                ToEditable(channelOrGroup).SetIsZoomPanTarget(false);
            }
        }
        private void AddTargets(IYAxis newTarget)
        {
            if (newTarget == null) return;
            foreach (var channelOrGroup in newTarget.SelfAndChildren)
            {
                ToEditable(channelOrGroup).SetIsZoomPanTarget(true);
            }
        }
        public bool IsInZoomPanOnAllMode=> ZoomPanTarget == null;

        /// <summary>
        /// An axis that does not implement IZoomPanInfoEditable makes this cast throw
        /// InvalidCastException.
        /// </summary>
        private IZoomPanInfoEditable ToEditable(IYAxis axis)
        {
            //make the cast explicit
            return (IZoomPanInfoEditable)axis;
        }

        private readonly IChannelsOwner _channelsOwner;
        private IYAxis _zoomPanTarget;
    }
}
