/*
 * Sets up slot data for drive devices. For profiles with more than one channel, it makes sure
 * Slots exists and pads the slot list up to the channel count. When no index increment is set, it
 * derives one from the spacing between two control word objects in the dictionary. With two or
 * more slots, an index increment that is still unset defaults to 2048. The PDO increment is taken
 * from the spacing of two Rx PDOs of equal size, or set to 16.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace ESI42
{
    public class SlotsProcessor
    {
        public static void UpdateSlotsAndSlotIncrements(KSDeviceType device)
        {
            if (device.Profile.Get<DeviceTypeProfileType>().Count() == 0)
            {
                return;
            }

            IEnumerable<DeviceTypeProfileType> multichannelProfiles = device.Profile.Get<DeviceTypeProfileType>().Where((DeviceTypeProfileType profile) => profile.ChannelCount > 1);

            if (multichannelProfiles.Any())
            {
                if (device.Slots == null)
                {
                    device.Slots = new DeviceTypeSlots();
                }
                if (device.Slots.Slot == null)
                {
                    device.Slots.Slot = new ObservableCollection<SlotType>();
                }
            }
            var slots = device.Slots;
            foreach (DeviceTypeProfileType multichannelProfile in multichannelProfiles)
            {
                // Counting starts at the current slot count, so the list grows to the largest
                // ChannelCount and never shrinks: one existing slot and three channels add two.
                for (var currentSlotCount = slots.Slot.Count; currentSlotCount < multichannelProfile.ChannelCount; currentSlotCount++)
                {
                    slots.Slot.Add(new SlotType());
                }
                if (slots.SlotIndexIncrement == 0U)
                {
                    // A null result keeps the current value, which is 0 here.
                    slots.SlotIndexIncrement = GetObjectIndexIncrement(multichannelProfile.Dictionary.Objects.Object.Get<ObjectType>()) ?? slots.SlotIndexIncrement;
                }
            }
            // With no multichannel profile and no Slots, slots is null and the null-conditional
            // comparison is false, so nothing more is set.
            if (slots?.Slot.Get<SlotType>().Count() >= 2)
            {
                if (slots.SlotIndexIncrement == 0U)
                {
                    slots.SlotIndexIncrement = 2048U;
                }
                if (slots.SlotPdoIncrement == 0U)
                {
                    slots.SlotPdoIncrement = GetPdoIndexIncrement(device.RxPdo.Get<KSPdoType>()) ?? 16U;
                }
            }
        }

        private static uint? GetObjectIndexIncrement(IEnumerable<ObjectType> dictionaryObjs)
        {
            uint firstControlWordIndex = 0U;
            uint secondControlWordIndex = 0U;
            foreach (ObjectType o in dictionaryObjs)
            {
                if (Utils.ContainsIgnoreCase(o.Name, ObjectLookUps.Control_Word.GetName()))
                {
                    // The first control word is only taken at 0x6040. Matching names met before it
                    // are ignored, and the next match after it ends the scan. Objects at 0x6040
                    // and 0x6840 give 0x800, which is 2048.
                    if (firstControlWordIndex == 0U && o.Index.Index == 0x6040U)
                    {
                        firstControlWordIndex = o.Index.Index;
                    }
                    else
                    {
                        if (secondControlWordIndex == 0U && firstControlWordIndex != 0U)
                        {
                            secondControlWordIndex = o.Index.Index;
                            break;
                        }
                    }
                }
            }
            if (firstControlWordIndex == 0U || secondControlWordIndex == 0U)
            {
                return null;
            }
            return new uint?((uint)Math.Abs((long)secondControlWordIndex - firstControlWordIndex));
        }

        private static uint? GetPdoIndexIncrement(IEnumerable<KSPdoType> pdos)
        {
            uint pdoOneIndex = 0;
            var pdoOneBitLen = 0;
            uint pdoTwoIndex = 0;
            foreach (KSPdoType pdo in pdos.Where((KSPdoType pdo) => pdo.Sm >= 0))
            {
                // The first active PDO sets the reference size, and the next active PDO with the
                // same BitLen gives the increment. PDOs of 64, 32 and 64 bits at 0x1600, 0x1601
                // and 0x1610 give 0x10, which is 16.
                if (pdoOneIndex == 0U)
                {
                    pdoOneIndex = pdo.Index.Index;
                    pdoOneBitLen = pdo.BitLen;
                }
                else
                {
                    if (pdoTwoIndex == 0U && pdo.BitLen == pdoOneBitLen)
                    {
                        pdoTwoIndex = pdo.Index.Index;
                        break;
                    }
                }
            }

            if (pdoOneIndex == 0U || pdoTwoIndex == 0U)
            {
                return null;
            }
            return new uint?((uint)Math.Abs((long)pdoTwoIndex - pdoOneIndex));
        }
    }
}
