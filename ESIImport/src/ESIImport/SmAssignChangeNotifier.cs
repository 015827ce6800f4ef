using System;
using System.Linq;
using ESIBase;
using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.AppCore;

namespace ESIImport
{
    /// <summary>
    /// Watches one owner's sync managers. A change of the PDOs assigned to any of them for a
    /// direction and assignment type raises SmAssignmentChanged for that pair; a sync manager added,
    /// removed or turned to another type raises it for every pair. A reorder of the owner's sync
    /// managers (SmIndexesChangedMessage) raises SmIndexChanged.
    /// </summary>
    public class SmAssignChangeNotifier : ISmAssignChangeNotifier
    {
        private readonly ISmOwner _smOwner;

        public SmAssignChangeNotifier(ISmOwner smOwner)
        {
            _smOwner = smOwner;
            foreach (var sm in smOwner.Sms)
                Watch(sm);
            smOwner.Sms.ItemAddedRemoved += (s, e) =>
            {
                foreach (var sm in e.NewItems)
                    Watch(sm);
                RaiseForAllPairs();
            };
            Messenger.Default.Register<SmIndexesChangedMessage>(this, message =>
            {
                if (message.SmOwner == _smOwner)
                    SmIndexChanged?.Invoke();
            });
        }

        public event Action SmIndexChanged;

        public event Action<PdoDir, PdoAssignmentType> SmAssignmentChanged;

        private void Watch(ISmModel sm)
        {
            foreach (var dir in Enum.GetValues(typeof(PdoDir)).Cast<PdoDir>())
                foreach (var type in Enum.GetValues(typeof(PdoAssignmentType)).Cast<PdoAssignmentType>())
                    sm.GetAssignment(dir, type).AssignedPdos.ItemAddedRemoved += (s, e) => SmAssignmentChanged?.Invoke(dir, type);
            sm.DoWhenPropertyChanged(RaiseForAllPairs, nameof(ISmModel.Type));
        }

        private void RaiseForAllPairs()
        {
            foreach (var dir in Enum.GetValues(typeof(PdoDir)).Cast<PdoDir>())
                foreach (var type in Enum.GetValues(typeof(PdoAssignmentType)).Cast<PdoAssignmentType>())
                    SmAssignmentChanged?.Invoke(dir, type);
        }
    }
}
