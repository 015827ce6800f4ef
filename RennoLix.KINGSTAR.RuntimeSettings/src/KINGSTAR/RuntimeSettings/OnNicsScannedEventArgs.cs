/*
 * Carries the NIC list produced by a scan to OnScanned handlers, stored as given.
 */
using System;
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.RuntimeSettings
{
    public class OnNicsScannedEventArgs : EventArgs
    {
        public OnNicsScannedEventArgs (IList<Nic> nics)
        {
            Nics = nics;
        }

        public IList<Nic> Nics { get; }
    }
}
