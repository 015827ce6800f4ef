/*
 * Lays found and saved slaves side by side in a fixed table of 300 pairs, one pair per slot index.
 * Create300Pairs builds the table and records the original found slaves. MatchByIndex then drops
 * each found and saved slave into the slot named by its OriginalIndex. The MatchByDevice variants
 * instead pin one side at its OriginalIndex and fit the other side around it. For the fitted side,
 * runs of consecutive slaves go where the longest run of device matches starts, leftovers are
 * appended after the last pinned slot, and a final pass may move leftovers back to their own
 * OriginalIndex.
 */
namespace KsTuning
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using RennoLix.KINGSTAR.TuningCore;

    public class PairMatcher<P, T> where P : PairBase<T>, new() where T : PairSlave
    {
        /// <summary>
        /// Table size; every OriginalIndex used for placement, and every appended slot, must fall
        /// in 0..299, otherwise the list indexer throws.
        /// </summary>
        public const int PAIR_COUNT = 300;

        /// <summary>
        /// Two-list overloads pass the found list as both originalFoundList and foundList.
        /// </summary>
        public static List<P> MatchByIndex(List<T> foundList, List<T> savedList)
        {
            return MatchByIndex(foundList, foundList, savedList);
        }

        /// <summary>
        /// originalFoundList only fills each pair's OriginalFound, so it may differ from foundList.
        /// If two slaves share an OriginalIndex, the later one in the list overwrites the earlier
        /// in that slot.
        /// </summary>
        public static List<P> MatchByIndex(List<T> originalFoundList, List<T> foundList, List<T> savedList)
        {
            var pairs = Create300Pairs(originalFoundList);

            foreach (var found in foundList)
            {
                pairs[found.OriginalIndex].Found = found;
            }

            foreach (var saved in savedList)
            {
                pairs[saved.OriginalIndex].Saved = saved;
            }

            return pairs;
        }

        public static List<P> MatchByDeviceFixFound(List<T> foundList, List<T> savedList)
        {
            return MatchByDeviceFixFound(foundList, foundList, savedList);
        }

        /// <summary>
        /// Found slaves stay at their OriginalIndex and saved slaves are fitted into the Saved
        /// slots; the trailing true enables the OriginalIndex tie-break and the final relocation
        /// pass.
        /// </summary>
        public static List<P> MatchByDeviceFixFound(List<T> originalFoundList, List<T> foundList, List<T> savedList)
        {
            return MatchByDevice(
                 originalFoundList.Cast<T>().ToList(),
                 foundList.Cast<T>().ToList(),
                 savedList.Cast<T>().ToList(),
                 GetChanging: (a) => a.Saved,
                 GetFixed: (a) => a.Found,
                 AssignChanging: (pair, slave) => pair.Saved = slave,
                 AssignFixed: (pair, slave) => pair.Found = slave,
                    true);
        }

        public static List<P> MatchByDeviceFixSaved(List<T> foundList, List<T> savedList)
        {
            return MatchByDeviceFixSaved(foundList, foundList, savedList);
        }

        /// <summary>
        /// Mirror of MatchByDeviceFixFound: saved slaves are pinned and found slaves are fitted
        /// into the Found slots, while OriginalFound is still filled from the found list.
        /// </summary>
        public static List<P> MatchByDeviceFixSaved(List<T> originalFoundList, List<T> foundList, List<T> savedList)
        {
            return MatchByDevice(
                 originalFoundList.Cast<T>().ToList(),
                 savedList.Cast<T>().ToList(),
                 foundList.Cast<T>().ToList(),
                 GetChanging: (a) => a.Found,
                 GetFixed: (a) => a.Saved,
                 AssignChanging: (pair, slave) => pair.Found = slave,
                 AssignFixed: (pair, slave) => pair.Saved = slave,
                     true
                    );
        }

        /// <summary>
        /// The getter and setter delegates choose which slot of P is fixed and which is changing,
        /// so one routine serves both directions.
        /// </summary>
        private static List<P> MatchByDevice(List<T> originalFoundList, List<T> fixedList, List<T> changingList, Func<P, T> GetChanging, Func<P, T> GetFixed, Action<P, T> AssignChanging, Action<P, T> AssignFixed, bool use_Index_AsSecondPriorityMatchingCriteria)
        {
            // 300개 다 채움
            var pairs = Create300Pairs(originalFoundList);

            // 보호되는값 먼저 할당함
            foreach (var slave in fixedList)
            {
                AssignFixed(pairs[slave.OriginalIndex], slave);
            }

            // Append point for unmatched changing items. It starts at the highest pinned
            // OriginalIndex, or -1 when nothing is pinned so the first leftover lands in slot 0,
            // and matched runs never advance it.
            var lastFoundIndex = fixedList.Count > 0 ? fixedList.Max(a => a.OriginalIndex) : -1;
            var notMatchedSavedDevices = new List<T>();
            // 저장된 디바이스의 하나하나 next relation 확인
            for (var i = 0; i < changingList.Count; i++)
            {
                var changingItem = changingList[i];

                // Candidate starts are pairs whose changing slot is still empty and whose fixed
                // slave DeviceMatcher accepts for this item, in ascending pair order.
                var unmatchedDevice = pairs.Where(a => GetChanging(a) == null && DeviceMatcher.IsMatched(GetFixed(a), changingItem));
                // Best run length so far; GetMatchCombo returns at least 1, so the first candidate
                // always replaces the initial 0.
                var matchedIndex = 0;
                List<P> matchedDeviceList = new List<P>();

                if (unmatchedDevice.Count() > 0)
                {
                    foreach (var matchedDevice in unmatchedDevice)
                    {
                        int matchedCount = GetMatchCombo(changingList, i, pairs, matchedDevice.Index, GetChanging, GetFixed);

                        //현재 리스트에 담겨있는 최대값과 동일하다면 새로 넣어주고
                        if (matchedCount == matchedIndex)
                        {
                            matchedDeviceList.Add(matchedDevice);
                        }
                        //최대값을 갱신하였다면, 리스트 초기화하고 담아줌
                        else if (matchedCount > matchedIndex)
                        {
                            matchedDeviceList.Clear();
                            matchedIndex = matchedCount;
                            matchedDeviceList.Add(matchedDevice);
                        }
                    }

                    //기본값은 리스트 첫번째
                    P firstMatchedDevice = null;

                    //만약 파라미터가 true 라면, 리스트에서 Index가 원래 인덱스와 같은 것을 찾아보고
                    if (use_Index_AsSecondPriorityMatchingCriteria)
                    {
                        // Among equally long runs, prefer the start pair whose Index equals the
                        // item's OriginalIndex; e.g. ties at pairs 2 and 7 for an item with
                        // OriginalIndex 7 pick pair 7.
                        firstMatchedDevice = matchedDeviceList.FirstOrDefault(a => a.Index == changingList[i].OriginalIndex);
                    }

                    //같은 것이 없다면, 가장 첫번째 디바이스를 채용
                    if (firstMatchedDevice == null)
                    {
                        // Otherwise take the lowest-indexed tied candidate; the list cannot be
                        // empty here because at least one candidate existed.
                        firstMatchedDevice = matchedDeviceList.First();
                    }

                    //매칭된 구간에 대해
                    for (int j = 0; j < matchedIndex; j++)
                    {
                        // Example: items A, B, C from position i with a run of 3 starting at pair
                        // 2 fill pairs 2, 3 and 4 with A, B and C.
                        AssignChanging(pairs[firstMatchedDevice.Index + j], changingList[(i + j)]);
                    }

                    // Skips the items just placed; the loop's own increment supplies the last
                    // step, so after a run of 3 the next item examined is i + 3.
                    i = i + matchedIndex - 1;

                }
                else // next에는 아예 저장된항목이 없음
                {
                    // No candidate at all: the item takes the next slot after the append point and
                    // is remembered for the relocation pass.
                    lastFoundIndex++;
                    AssignChanging(pairs[lastFoundIndex], changingList[i]);
                    notMatchedSavedDevices.Add(changingList[i]);
                }
            }

            if (use_Index_AsSecondPriorityMatchingCriteria && notMatchedSavedDevices.Count > 0)
            {
                // If the largest leftover OriginalIndex exceeds the largest Parent.Index,
                // leftovers are handled in reverse so that items moving up find their target
                // freed. E.g. X with Parent Index 5 wanting 6 and Y with Parent Index 6 wanting 7:
                // reversed, Y moves first and frees 6 for X.
                var count = notMatchedSavedDevices.Max(a => a.OriginalIndex);
                if (count > notMatchedSavedDevices.Max(a => a.Parent.Index))
                    notMatchedSavedDevices.Reverse();
                // 짝이 안맞춰진 저장된 것은
                foreach (var notMatchSavd in notMatchedSavedDevices)
                {
                    //이 Index 에 매핑될것 같음
                    var matchedPair = pairs[notMatchSavd.OriginalIndex];

                    var previousSaved = GetFixed(matchedPair);
                    var previousChanging = GetChanging(matchedPair);
                    // previous 가 undefined이면, 
                    if (previousSaved == null || !previousSaved.HasHardwareInfo || !notMatchSavd.HasHardwareInfo)
                    {
                        // A leftover moves to its own OriginalIndex only when that slot's changing
                        // side is empty and its fixed side is empty or lacks hardware info, or the
                        // leftover does; its old slot is cleared through Parent cast to P first.
                        if (previousChanging == null)
                        {
                            // 제거해주고
                            AssignChanging(notMatchSavd.Parent as P, null);
                            // 자신을 넣어줌
                            AssignChanging(matchedPair, notMatchSavd);
                        }
                    }
                }
            }

            return pairs;
        }

        /// <summary>
        /// Counts consecutive matches from item changingItemIndex at pair pairIndex, stopping at a
        /// taken or non-matching pair, at the end of changingList, or after pair 299.
        /// </summary>
        private static int GetMatchCombo(List<T> changingList, int changingItemIndex, List<P> allPairs, int pairIndex, Func<P, T> GetChanging, Func<P, T> GetFixed)
        {
            // Starts at 1 because the caller already accepted the first item as a candidate for
            // pairIndex.
            int count = 1;
            //처음은 이미 들어가있으니까 1부터 시작
            for (int i = 1; changingItemIndex + i < changingList.Count; i++)
            {
                //확인하는 인덱스의 갯수가 pair 총 갯수보다 크면 매칭확인 중단
                if (pairIndex + i == allPairs.Count)
                    break;

                var innerCompareDevice = allPairs[pairIndex + i];
                var compareDevice = changingList[changingItemIndex + i];

                if (GetChanging(innerCompareDevice) == null && DeviceMatcher.IsMatched(GetFixed(innerCompareDevice), compareDevice))
                {
                    count++;
                }
                else
                {
                    break;
                }

            }

            return count;
        }

        // 최대로 가능한 것
        public static List<P> Create300Pairs(List<T> originalFoundList)
        {
            // Each pair gets its slot number as Index before any slave is placed, so a lookup by
            // OriginalIndex reaches the pair with that number.
            var pairs = new List<P>(PAIR_COUNT);

            for (var i = 0; i < PAIR_COUNT; i++)
            {
                pairs.Add(new P()
                {
                    Index = i,
                });
            }

            foreach (var found in originalFoundList)
            {
                // OriginalFound comes from the original list regardless of which side is pinned
                // later.
                pairs[found.OriginalIndex].OriginalFound = found;
            }

            return pairs;
        }

    }
}
