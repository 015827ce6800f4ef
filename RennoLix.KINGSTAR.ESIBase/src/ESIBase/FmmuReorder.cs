/*
 * Works out how inputs, outputs and mailbox-state entries are arranged in a sync manager or FMMU
 * list, and rewrites an FMMU list into a requested arrangement. Both public GetOrder overloads map
 * their items to one shared element kind and defer to the private GetOrder, which reports inputs
 * first, outputs first, interleaved or no I/O. Reorder then rebuilds the FMMU list in place. It
 * puts the I/O FMMUs first, then FMMUs with no type, then mailbox-state FMMUs.
 */
using ESIParser;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ESIBase
{
    public static class FmmuReorder
    {
        private enum ElementType
        {
            I,
            O,
            MBoxState,
            Other
        }
        public static IoOrder GetOrder(IEnumerable<DeviceTypeSm> sms)
        {
            // SMs never map to MBoxState, so only the I/O order is meaningful here and the mailbox
            // flag is discarded.
            return GetOrder(sms.Select(s =>
            {
                switch (s.Type)
                {
                    case SmType.Inputs:
                        return ElementType.I;
                    case SmType.Outputs:
                        return ElementType.O;
                    default:
                        return ElementType.Other;
                }
            })).IoOrder;
        }

        public static SmFmmuOrderInfo GetOrder(IEnumerable<DeviceTypeFmmu> fmmus)
        {
            return GetOrder(fmmus.Select(f =>
            {
                switch (f.FmmuType)
                {
                    case FmmuType.Inputs:
                        return ElementType.I;
                    case FmmuType.Outputs:
                        return ElementType.O;
                    case FmmuType.MBoxState:
                        return ElementType.MBoxState;
                    default:
                        return ElementType.Other;
                }
            }));
        }

        private static SmFmmuOrderInfo GetOrder(IEnumerable<ElementType> elements)
        {
            var result = elements.ToList();
            var firstInput = result.IndexOf(ElementType.I);
            var lastInput = result.LastIndexOf(ElementType.I);
            var firstOutput = result.IndexOf(ElementType.O);
            var lastOutput = result.LastIndexOf(ElementType.O);
            var firstMBoxState = result.IndexOf(ElementType.MBoxState);
            bool isMBoxStateShouldMovedToLast = false;
            // Only the first mailbox-state entry is checked; it needs moving unless it is the last
            // element, e.g. index 0 in a list of three.
            if (firstMBoxState != -1 && firstMBoxState < result.Count - 1) isMBoxStateShouldMovedToLast = true;

            if (firstInput == -1 && firstOutput == -1) return new SmFmmuOrderInfo(IoOrder.NoIO, isMBoxStateShouldMovedToLast);
            if (firstInput == -1) return new SmFmmuOrderInfo(IoOrder.OutputFirst, isMBoxStateShouldMovedToLast);
            if (firstOutput == -1) return new SmFmmuOrderInfo(IoOrder.InputFirst, isMBoxStateShouldMovedToLast);

            // E.g. [O, I, I] has last output 0 before first input 1 and gives OutputFirst; [I, O,
            // I] passes neither test and gives Interleaved.
            if (lastInput < firstOutput) return new SmFmmuOrderInfo(IoOrder.InputFirst, isMBoxStateShouldMovedToLast);
            if (lastOutput < firstInput) return new SmFmmuOrderInfo(IoOrder.OutputFirst, isMBoxStateShouldMovedToLast);

            return new SmFmmuOrderInfo(IoOrder.Interleaved, isMBoxStateShouldMovedToLast);
        }

        public static void Reorder(IList<DeviceTypeFmmu> fmmus, IoOrder orderInfo)
        {
            // An empty list, or a requested order whose leading type is absent, leaves the list
            // untouched.
            if (!fmmus.Any())
            {
                return;
            }

            switch (orderInfo)
            {
                case IoOrder.InputFirst:
                    if (!fmmus.Any(b => b.FmmuType == FmmuType.Inputs))
                    {
                        return;
                    }
                    break;
                case IoOrder.OutputFirst:
                    if (!fmmus.Any(b => b.FmmuType == FmmuType.Outputs))
                    {
                        return;
                    }
                    break;
                case IoOrder.NoIO:
                    return;
            }
            var mBoxstate = fmmus.Where(f => f.FmmuType == FmmuType.MBoxState).ToList();
            foreach (var item in mBoxstate)
            {
                fmmus.Remove(item);
            }
            // Entries with no FmmuType are set aside so they can be placed after the I/O entries,
            // keeping their relative order.
            var unassociatedItems = fmmus.Where(f => !f.FmmuType.HasValue).ToList();
            foreach (var item in unassociatedItems)
            {
                fmmus.Remove(item);
            }
            List<DeviceTypeFmmu> newItems = new List<DeviceTypeFmmu>();
            switch (orderInfo)
            {
                case IoOrder.InputFirst:
                    newItems.AddRange(GetItemsInDesiredOrder(fmmus, FmmuType.Inputs));
                    newItems.AddRange(GetItemsInDesiredOrder(fmmus, FmmuType.Outputs));
                    break;
                case IoOrder.OutputFirst:
                    newItems.AddRange(GetItemsInDesiredOrder(fmmus, FmmuType.Outputs));
                    newItems.AddRange(GetItemsInDesiredOrder(fmmus, FmmuType.Inputs));
                    break;
                case IoOrder.Interleaved:
                    // With both flags combined, inputs and outputs are selected together and
                    // sorted by SM index as one group.
                    newItems.AddRange(GetItemsInDesiredOrder(fmmus, FmmuType.Outputs | FmmuType.Inputs));
                    break;
            }
            newItems.AddRange(unassociatedItems);
            newItems.AddRange(mBoxstate);
            // AddRange has already enumerated the deferred queries over this list, so clearing it
            // here does not lose the items being re-added.
            fmmus.Clear();
            foreach (var item in newItems)
            {
                fmmus.Add(item);
            }
        }

        private static IEnumerable<DeviceTypeFmmu> GetItemsInDesiredOrder(IList<DeviceTypeFmmu> fmmus, FmmuType targetType)
        {
            var matchingFmmus = fmmus.Where(f => targetType.HasFlag(f.FmmuType));

            // Sorts by SM index only if every matching entry has an SM other than -1; otherwise
            // keeps the current order. OrderBy is stable, so equal SM indexes keep their relative
            // order.
            if (matchingFmmus.All(f => f.Sm != -1))
            {
                var ordered = matchingFmmus.OrderBy(f => f.Sm);
                return ordered;
            }
            return matchingFmmus;
        }
    }

    /// <summary>
    /// Pairs the detected I/O order with whether the first mailbox-state entry sits somewhere other
    /// than last.
    /// </summary>
    public class SmFmmuOrderInfo
    {
        public SmFmmuOrderInfo(IoOrder ioOrder, bool isMBoxStateNeedReorderToLast)
        {
            this.IoOrder = ioOrder;
            IsMBoxStateNeedReorderToLast = isMBoxStateNeedReorderToLast;
        }

        public IoOrder IoOrder { get; }
        public bool IsMBoxStateNeedReorderToLast { get; }
    }
}
