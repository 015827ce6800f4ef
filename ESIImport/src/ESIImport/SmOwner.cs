/*
 * Mirrors a collection of device sync manager descriptions as models whose Index is the position
 * in that collection. Additions and removals on the source are replayed into Sms, and then every
 * model's index is resynchronised.
 */
using System.Collections.Generic;
using System.Linq;
using ESIBase;
using ESIParser;
using RennoLix.KINGSTAR.AppCore;

namespace ESIImport
{
    public class SmOwner: PropertyChangedBase, ISmOwner
    {
        public SmartCollection<ISmModel> Sms { get; } = new SmartCollection<ISmModel>();

        public SmOwner(SmartCollection<DeviceTypeSm> deviceSms)
        {
            SyncSms(deviceSms);
            // Keeps IsMultipleIoSm notifications in step with changes to Sms.
            Sms.DoWhenItemsChanged(_ => RaisePropertyChanged(nameof(IsMultipleIoSm)), true,"Type");
        }

        private void SyncIndexes(SmartCollection<DeviceTypeSm> deviceSms)
        {
            foreach (var sm in Sms)
            {
                // Recomputes an index when it is out of range or points at a different
                // description. IndexOf yields -1 for a description that is no longer present.
                if (sm.Index >= deviceSms.Count || sm.DeviceSm != deviceSms[sm.Index])
                    sm.Index = deviceSms.IndexOf(sm.DeviceSm);
            }
        }

        public bool IsMultipleIoSm => Sms.Count(sm => sm.Type == SmType.Inputs) > 1 || Sms.Count(sm => sm.Type == SmType.Outputs) > 1;
        
        public IEnumerable<ISmModel> GetSms(PdoDir dir) => Sms.Where(sm => sm.Type == dir.GetSmType());

        private void SyncSms(SmartCollection<DeviceTypeSm> deviceSms)
        {
            for (var index = 0; index < deviceSms.Count; index++)
                Sms.Add(new SmModel(index, deviceSms[index]));
            
            deviceSms.ItemAddedRemoved += (s, e) =>
            {
                foreach (var newItem in e.NewItems)
                    Sms.Add(new SmModel(deviceSms.IndexOf(newItem), newItem));
                foreach (var item in e.OldItems)
                     Sms.Remove(Sms.Single(sm => sm.DeviceSm == item));

                SyncIndexes(deviceSms);
            };
        }
    }
}
