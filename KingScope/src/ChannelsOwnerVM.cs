/*
 * Wraps a channels owner in WPF collection views for binding. One view shows the owner's whole
 * channel list, filtered to channels that have no parent group and are not deleted. Four more
 * views cover the channel lists of the first four groups, each sorted by Id ascending. Live
 * filtering and sorting re-run when the named properties change, and any change to a group's
 * channel collection also refreshes all four group views. The constructor indexes Groups 0 to 3,
 * so the owner must supply at least four groups.
 */
using System.ComponentModel;
using System.Windows.Data;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;

namespace RennoLix.KINGSTAR.Scope
{
    /// <summary>
    /// View model for showing current channels from KS.
    /// </summary>        
    public class ChannelsOwnerVM
    {
        private readonly IChannelsOwner ChannelsOwner;

        /// <summary>
        /// Initialize view model.
        /// </summary>
        /// <param name="manager">Channels manager</param>
        public ChannelsOwnerVM(IChannelsOwner manager)
        {
            ChannelsOwner = manager;

            // A CollectionViewSource builds its own view over Channels, so the filter below
            // applies to this view rather than through GetDefaultView.
            _ungroupedChannelsSource = new CollectionViewSource() { Source = ChannelsOwner.Channels };
            UngroupedChannels = _ungroupedChannelsSource.View;
            // A channel passes only when ParentGroup is null and IsDeleted is false; the casts
            // assume every item in Channels is a Channel.
            UngroupedChannels.Filter = d => ((Channel)d).ParentGroup == null && !((Channel)d).IsDeleted;
            // The names are passed as strings, so they must match Channel's property names
            // exactly, or moving a channel into a group or deleting it will not update this view.
            LiveShaping.ActiveLiveFiltering(UngroupedChannels, new[] { "ParentGroup", "IsDeleted" });

            // GetDefaultView returns the collection's shared default view, so the sort added below
            // also shows wherever the same group collection is bound directly.
            Group1SortedChannels = CollectionViewSource.GetDefaultView(ChannelsOwner.Groups[0].Channels);
            Group2SortedChannels = CollectionViewSource.GetDefaultView(ChannelsOwner.Groups[1].Channels);
            Group3SortedChannels = CollectionViewSource.GetDefaultView(ChannelsOwner.Groups[2].Channels);
            Group4SortedChannels = CollectionViewSource.GetDefaultView(ChannelsOwner.Groups[3].Channels);

            addSorting(Group1SortedChannels);
            addSorting(Group2SortedChannels);
            addSorting(Group3SortedChannels);
            addSorting(Group4SortedChannels);

            // Subscribes on every group, not only the first four, so a change in any group's
            // collection refreshes all four sorted views; the cast assumes each Channels
            // collection raises collection-change events.
            foreach (var group in ChannelsOwner.Groups)
            {
                ((System.Collections.Specialized.INotifyCollectionChanged)group.Channels).CollectionChanged += Channels_CollectionChanged;
            }
        }

        /// <summary>
        /// Channels in KS environmont.
        /// </summary>
        public ICollectionView UngroupedChannels { get; private set; }
        private readonly CollectionViewSource _ungroupedChannelsSource;

        public ICollectionView Group1SortedChannels { get; private set; }

        public ICollectionView Group2SortedChannels { get; private set; }

        public ICollectionView Group3SortedChannels { get; private set; }

        public ICollectionView Group4SortedChannels { get; private set; }

        /// <summary>
        /// Sorts ascending by Id and turns on live sorting for Id, so a channel whose Id changes is
        /// moved without a manual refresh.
        /// </summary>
        private void addSorting(ICollectionView sortedChannels)
        {
            // First sorting priority in this application
            sortedChannels.SortDescriptions.Add(new SortDescription("Id", ListSortDirection.Ascending));

            LiveShaping.ActiveLiveSorting(sortedChannels, new string[] { "Id" });
        }

        // Update and sort
        private void Channels_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // All four views are refreshed whichever group raised the event; Refresh rebuilds a
            // view and reapplies its sort.
            if (Group1SortedChannels != null)
            {
                Group1SortedChannels.Refresh();
            }

            if (Group2SortedChannels != null)
            {
                Group2SortedChannels.Refresh();
            }

            if (Group3SortedChannels != null)
            {
                Group3SortedChannels.Refresh();
            }

            if (Group4SortedChannels != null)
            {
                Group4SortedChannels.Refresh();
            }
        }

        /// <summary>
        /// The localized group word, a space, then the number; for example, "Group" becomes "Group
        /// 1".
        /// </summary>
        public string Group1Text
        {
            get { return LAN.GROUP + " 1"; }
        }
        public string Group2Text
        {
            get { return LAN.GROUP + " 2"; }
        }
        public string Group3Text
        {
            get { return LAN.GROUP + " 3"; }
        }
        public string Group4Text
        {
            get { return LAN.GROUP + " 4"; }
        }
    }
}
