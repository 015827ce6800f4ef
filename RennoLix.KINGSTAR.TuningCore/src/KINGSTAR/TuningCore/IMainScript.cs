/*
 * Reads the main script for a given project version and writes it back.
 */
using System;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IMainScript
    {
        void ReadKsMain(Version projectVersion);
        void WriteKsMain();
    }
}
