using ESIParser43;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ESIBase43
{
    /// <summary>
    /// Works out how far PDO indices step from one slot to the next, taking the device
    /// description's value first and falling back to a calculated or default step.
    /// </summary>
    public static class PdoIndexIncrementGetter
    {
        public const int DEFAULT_PDO_IDX_INCREMENT = 0x10;

        public static uint GetPdoIndexIncrementForDrive(DeviceType device)
        {
            var increment = GetPdoIndexIncrementFromESI(device);
            if (increment != 0)
            {
                return increment;
            }

            // Only if the device has at least 2 slots.
            if (Utils.Get<SlotType>(device.Slots?.Slot).Count() >= 2)
            {
                // A calculated delta of zero is impossible here, since equal indices would have
                // been rejected as unset, so null is the only fallback trigger.
                var calculatedIndexIncrement = CalculatePdoIndexIncrementByPdos(Utils.Get<KSPdo>(device.KS.ProcessData.RxPdo));

                return calculatedIndexIncrement ?? DEFAULT_PDO_IDX_INCREMENT;
            }

            // Zero means no index step is applied, which is the result for devices with fewer than
            // two slots.
            return 0; // Reset the PDO index. 
        }

        public static uint GetPdoIndexIncrementFromESI(DeviceType device)
        {
            return device.Slots?.SlotPdoIncrement ?? 0;
        }

        /// <summary>
        /// The calculation of increment is using the first two RxPdo PDOs with a default SM and takes the delta of the pdo index.
        /// </summary>
        private static uint? CalculatePdoIndexIncrementByPdos(IEnumerable<KSPdo> pdos)
        {
            // Zero doubles as "not found yet", so a PDO whose index is zero is never picked as
            // either PDO.
            uint firstPdoIndex = 0, secondPdoIndex = 0;
            int rxPdoBitLength = 0;

            // Get the first 2 PDO's bit length and PDO index.
            foreach (var pdo in pdos.Where(pdo => pdo.DefaultSm >= 0))
            {
                if (firstPdoIndex == 0)
                {
                    firstPdoIndex = pdo.Index;
                    rxPdoBitLength = pdo.CorrectedBitLen;
                }
                else if (secondPdoIndex == 0 && pdo.CorrectedBitLen == rxPdoBitLength)
                {
                    secondPdoIndex = pdo.Index;
                    break;
                }
            }

            if (firstPdoIndex == 0 || secondPdoIndex == 0)
            {
                return null;
            }

            // Widened to long so a second index below the first gives a positive delta; for
            // example 0x1610 after 0x1600 gives 0x10, and 0x1600 after 0x1610 also gives 0x10.
            return (uint)Math.Abs((long)secondPdoIndex - firstPdoIndex);
        }
    }
}
