/*
 * Starts detection and exposes a queue of license change timestamps.
 */
using System;
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.AppCore
{
    public interface IRtLicenseChangeDetector
    {
        Queue<DateTime> LicenseChanges { get; }

        void StartDetecting();
    }
}
