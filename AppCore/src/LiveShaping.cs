/*
 * Turns on WPF live sorting, grouping or filtering for a collection view, so the view reorders,
 * regroups or refilters items when the named item properties change. Each method first checks that
 * the view implements ICollectionViewLiveShaping and allows that kind of change. If not, it calls
 * KDebugger.ThrowExceptionIfDebugOrUnitTest and returns without altering the view.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace RennoLix.KINGSTAR.AppCore
{
    public static class LiveShaping
    {
        public static void ActiveLiveSorting(ICollectionView collectionView, IEnumerable<string> involvedProperties)
        {
            if (!(collectionView is ICollectionViewLiveShaping liveShapingView))
            {
                KDebugger.ThrowExceptionIfDebugOrUnitTest();
                return;
            }

            if (!liveShapingView.CanChangeLiveSorting)
            {
                KDebugger.ThrowExceptionIfDebugOrUnitTest();
                return;
            }

            // The names are appended to whatever the view already holds, and live sorting is
            // switched on only after the list is filled.
            foreach (var property in involvedProperties)
            {
                liveShapingView.LiveSortingProperties.Add(property);
            }

            liveShapingView.IsLiveSorting = true;
        }

        /// <summary>
        /// Same steps as ActiveLiveSorting, applied to the grouping property list and flag.
        /// </summary>
        public static void ActiveLiveGrouping(ICollectionView collectionView, IEnumerable<string> involvedProperties)
        {
            if (!(collectionView is ICollectionViewLiveShaping liveShapingView))
            {
                KDebugger.ThrowExceptionIfDebugOrUnitTest();
                return;
            }

            if (!liveShapingView.CanChangeLiveGrouping)
            {
                KDebugger.ThrowExceptionIfDebugOrUnitTest();
                return;
            }

            foreach (var property in involvedProperties)
            {
                liveShapingView.LiveGroupingProperties.Add(property);
            }

            liveShapingView.IsLiveGrouping = true;
        }

        /// <summary>
        /// Same steps again for filtering; the names only tell the view when to re-run its existing
        /// filter.
        /// </summary>
        public static void ActiveLiveFiltering(ICollectionView collectionView, IEnumerable<string> involvedProperties)
        {
            if (!(collectionView is ICollectionViewLiveShaping liveShapingView))
            {
                KDebugger.ThrowExceptionIfDebugOrUnitTest();
                return;
            }

            if (!liveShapingView.CanChangeLiveFiltering)
            {
                KDebugger.ThrowExceptionIfDebugOrUnitTest();
                return;
            }

            foreach (var property in involvedProperties)
            {
                liveShapingView.LiveFilteringProperties.Add(property);
            }

            liveShapingView.IsLiveFiltering = true;
        }
    }
}
