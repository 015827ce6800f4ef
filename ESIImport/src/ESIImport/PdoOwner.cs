/*
 * Holds the Tx and Rx PDO models built from process data and funnels every sync manager
 * selection's assign request into a single PdoAssignRequested event. Forwarding follows the
 * collections: selections of PDOs added later are subscribed, and those of removed PDOs are
 * unsubscribed. Consumers therefore subscribe once, on the owner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESIBase;
using ESIParser;
using RennoLix.KINGSTAR.AppCore;

namespace ESIImport
{
    public class PdoOwner : IPdoOwner, IPdoAssignRequester
    {
        public event EventHandler<PdoAssignRequestEventArgs> PdoAssignRequested;
        public SmartCollection<IPdoModel> TxPdos { get; }
        public SmartCollection<IPdoModel> RxPdos { get; }

        public PdoOwner(KSProcessData processData, ISmExcluded smAssignable, ICoeModel coeModel, IAvailableKSEntriesModel availableKSEntriesModel, ISmAssignChangeNotifier smAssignChangeNotifier)
        {
            TxPdos = processData.TxPdo.Select(pdo => CreatePdoModel(PdoDir.Tx, pdo)).ToSmartCollection();
            RxPdos = processData.RxPdo.Select(pdo => CreatePdoModel(PdoDir.Rx, pdo)).ToSmartCollection();
            RedirectAssignRequestedEvents();


            // This local factory gives each PDO its own index accessor over the same KSPdo. It
            // also passes in the shared exclusion, CoE, entry and change-notification services.
            IPdoModel CreatePdoModel(PdoDir pdoDir, KSPdo pdo) => new PdoModel(pdoDir, pdo, new PdoSmIndexAccess(pdo), smAssignable, coeModel, availableKSEntriesModel, smAssignChangeNotifier);
        }

        private void RedirectAssignRequestedEvents()
        {
            void PdoAddedRemoved(object sender, ItemAddedRemovedEventArgs<IPdoModel> p)
            {
                foreach (var oldPdo in p.OldItems)
                    foreach (var smSelection in oldPdo.GetSmSelections())
                        smSelection.PdoAssignRequested -= RaisePdoAssignRequested;
                    
                foreach (var newPdo in p.NewItems)
                    foreach (var smSelection in newPdo.GetSmSelections())
                        smSelection.PdoAssignRequested += RaisePdoAssignRequested;
            }
            // Subscribes the PDOs that already exist, because the add/remove handler only covers
            // later changes.
            foreach (var pdo in TxPdos.Union(RxPdos))
                foreach (var smSelection in pdo.GetSmSelections())
                    smSelection.PdoAssignRequested += RaisePdoAssignRequested;

            TxPdos.ItemAddedRemoved += PdoAddedRemoved;
            RxPdos.ItemAddedRemoved += PdoAddedRemoved;
        }

        private void RaisePdoAssignRequested(object sender, PdoAssignRequestEventArgs e)
        {
            PdoAssignRequested?.Invoke(sender, e);
        }

        /// <summary>
        /// Any direction other than Rx returns the Tx collection.
        /// </summary>
        public SmartCollection<IPdoModel> GetPdos(PdoDir type) => type != PdoDir.Rx ? TxPdos : RxPdos;
        /// <summary>
        /// Union lists the Rx PDOs first and drops any duplicates by equality.
        /// </summary>
        public IEnumerable<IPdoModel> GetPdos() => RxPdos.Union(TxPdos);
    }
}
