/*
 * Sets the one-byte mode of the sync managers that DevicePostProcessor got from SmProcessor. The
 * object at 0x1600 sets the output sync manager and the one at 0x1A00 sets the input one, each to
 * its sub-item count minus one. When several profiles hold the same object, the last one seen
 * wins.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ESI42
{
    public class SmOneByteModeProcessor
    {
        public static void SetOneByteMode(KSDeviceType device, DeviceTypeSm inputSm, DeviceTypeSm outputSm)
        {
            foreach (var profile in device.Profile.Get<DeviceTypeProfileType>())
            {
                foreach (ObjectType obj in (profile?.Dictionary?.Objects?.Object).Get<ObjectType>())
                {
                    SetOneByteModeByObject(obj, inputSm, outputSm);
                }
            }
        }

        private static void SetOneByteModeByObject(ObjectType obj, DeviceTypeSm inputSm, DeviceTypeSm outputSm)
        {
            switch (obj.Index.Index)
            {
                case 0x1600:
                    if (outputSm != null)
                    {
                        SetSmOneByteModeToMaxObjectCount(outputSm, obj.Info?.SubItem);
                    }
                    break;
                case 0x1A00:
                    if (inputSm != null)
                    {
                        SetSmOneByteModeToMaxObjectCount(inputSm, obj.Info?.SubItem);
                    }
                    break;
            }
        }

        private static void SetSmOneByteModeToMaxObjectCount(DeviceTypeSm sm, IList<ObjectInfoTypeSubItem> subItems)
        {
            try
            {
                // No sub-item list gives 0, and nine sub-items give 8. Any exception in the
                // conversion also leaves 0.
                sm.OneByteMode = subItems == null ? 0U : (uint)(subItems.Count - 1);
            }
            catch
            {
                sm.OneByteMode = 0U;
            }
        }
    }
}
