/*
 * Starts project change detection and raises ProjectChanged with plain event args.
 */
using System;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface ITuningConsoleProjectChangeDetector
    {
        void StartDetectingProjectChange();
        event EventHandler ProjectChanged;
    }
}
