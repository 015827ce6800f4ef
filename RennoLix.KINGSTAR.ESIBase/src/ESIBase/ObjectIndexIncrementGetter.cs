/*
 * Finds how far apart the dictionary objects of consecutive drive axes lie. The slot index
 * increment given in the ESI is used first; failing that, the gap between the first two Control
 * Word objects of a multi-channel profile dictionary; failing that, 0x800 for drives with two or
 * more channels, and 0 otherwise.
 */
using ESIParser;
using System.Collections.Generic;
using System.Linq;
using RennoLix.KINGSTAR.AppCore;
using System;
using DeviceType = ESIParser.DeviceType;

namespace ESIBase
{
    public static class ObjectIndexIncrementGetter
    {
        public const int DEFAULT_OBJ_IDX_INCREMENT = 0x800;
        public static uint GetObjectIndexIncrementForDrive(DeviceType device, int driveChannelCount)
        {
            uint objectIndexIncrement = GetObjectIndexIncrementFromESI(device);
            if (objectIndexIncrement != 0)
            {
                return objectIndexIncrement;
            }

            objectIndexIncrement = CalculateObjectIndexIncrementByMultiChannelProfileDictionary(device);
            if (objectIndexIncrement != 0)
            {
                return objectIndexIncrement;
            }

            if (driveChannelCount >= 2)
            {
                return DEFAULT_OBJ_IDX_INCREMENT;
            }

            return 0;
        }

        public static uint GetObjectIndexIncrementFromESI(DeviceType device)
        {
            if (device.Slots == null)
            {
                return 0;
            }

            // -1 marks an increment the ESI did not give; a per-slot value is used only when
            // exactly one slot is declared.
            if (device.Slots.SlotIndexIncrement != -1)
            {
                return (uint)device.Slots.SlotIndexIncrement;
            }

            if (device.Slots.Slot?.Count == 1 && device.Slots.Slot[0].SlotIndexIncrement != -1)
            {
                return (uint)device.Slots.Slot[0].SlotIndexIncrement;
            }

            return 0;
        }

        public static uint CalculateObjectIndexIncrementByMultiChannelProfileDictionary(DeviceType device)
        {
            foreach (var multiChannelProfile in device.Profile.Get().Where(profile => profile.ChannelCount > 1))
            {
                // A dictionary that yields no pair gives null, turned into 0 here, so the next
                // multi-channel profile is tried.
                var incremet = CalculateObjectIndexIncrement(multiChannelProfile.Dictionary.Objects.Object.Get()).GetValueOrDefault();
                if (incremet != 0)
                {
                    return incremet;
                }
            }

            return 0;
        }

        private static uint? CalculateObjectIndexIncrement(IEnumerable<ObjectType> dictionaryObjs)
        {
            uint controlWordFirstAxisObjIndex = 0;
            uint controlWordSecondAxisObjIndex = 0;

            // Objects are scanned in dictionary order: the first axis needs a Control Word at
            // 0x6040, and the next Control Word after it counts as the second axis whatever its
            // index. Example: 0x6040 then 0x6840 give 0x800.
            foreach (var dicObj in dictionaryObjs)
            {
                if (!dicObj.Name.ContainsIgnoreCase("Control Word"))
                {
                    continue;
                }

                if (controlWordFirstAxisObjIndex == 0)
                {
                    if (dicObj.Index.Index == 0x6040)
                    {
                        controlWordFirstAxisObjIndex = dicObj.Index.Index;
                    } //not starting with the correct control word index, just continue else condition checking
                }
                else //we know that control word for 1st axis has been found, and we try to find 2nd axis index
                {
                    controlWordSecondAxisObjIndex = dicObj.Index.Index;
                    break;
                }
            }

            if (controlWordFirstAxisObjIndex == 0 || controlWordSecondAxisObjIndex == 0)
            {
                return null;
            }
            // Subtracting as long and taking the absolute value avoids unsigned wrap when the
            // second index is below the first.
            return (uint)Math.Abs((long)controlWordSecondAxisObjIndex - controlWordFirstAxisObjIndex);
        }
    }
}
