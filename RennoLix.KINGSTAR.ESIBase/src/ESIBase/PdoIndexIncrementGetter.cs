/*
 * Finds the index spacing between the PDOs of consecutive drive axes. The slot PDO increment from
 * the ESI wins; otherwise drives with two or more channels use the gap measured in the RxPDO list,
 * or 0x10 when none can be measured, and single-channel drives get 0.
 */
using ESIParser;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ESIBase
{
    public static class PdoIndexIncrementGetter
    {
        public const int DEFAULT_PDO_IDX_INCREMENT = 0x10;
        public static uint GetPdoIndexIncrementForDrive(DeviceType device, int driveChannelCount)
        {
            uint pdoIndexIncrement = GetPdoIndexIncrementFromESI(device);
            if (pdoIndexIncrement != 0)
            {
                return pdoIndexIncrement;
            }

            if (driveChannelCount >= 2)
            {
                return CalculatePdoIndexIncrementByPdos(device.RxPdo.Get()) ?? DEFAULT_PDO_IDX_INCREMENT;
            }

            return 0;
        }

        public static uint GetPdoIndexIncrementFromESI(DeviceType device)
        {
            if (device.Slots == null)
            {
                return 0;
            }

            if (device.Slots.SlotPdoIncrement != -1)
            {
                return (uint)device.Slots.SlotPdoIncrement;
            }

            if (device.Slots.Slot?.Count == 1 && device.Slots.Slot[0].SlotPdoIncrement != -1)
            {
                return (uint)device.Slots.Slot[0].SlotPdoIncrement;
            }

            return 0;
        }

        private static uint? CalculatePdoIndexIncrementByPdos(IEnumerable<PdoType> pdos)
        {
            uint firstAxisPdoIndex = 0;
            uint secondAxisPdoIndex = 0;

            int firstAxisBitLength = 0;

            // Only PDOs with Sm zero or more and a nonzero index count. The first sets the bit
            // length, and the next one with the same total bit length is taken as the second axis.
            // Example: 0x1600 at 64 bits, 0x1601 at 32 bits skipped, 0x1610 at 64 bits gives 0x10.
            foreach (var pdo in pdos.Where(pdo => pdo.Sm >= 0 && pdo.IndexValue != 0))
            {
                if (firstAxisPdoIndex == 0)
                {
                    firstAxisPdoIndex = pdo.IndexValue;
                    firstAxisBitLength = pdo.GetBitLength();
                    continue;
                }

                if (secondAxisPdoIndex == 0 && pdo.GetBitLength() == firstAxisBitLength)
                {//determined first axes pdo and every step must be same bit length, otherwise it's definitely not second axis pdo 
                    secondAxisPdoIndex = pdo.IndexValue;
                    break;
                }
            }

            if (firstAxisPdoIndex == 0 || secondAxisPdoIndex == 0)
            {
                return null;
            }

            return (uint)Math.Abs((long)secondAxisPdoIndex - firstAxisPdoIndex);
        }
    }
}
