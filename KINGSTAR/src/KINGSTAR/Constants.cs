/*
 * Holds one shared constant, the process name KINGSTAR.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Local;

namespace KINGSTAR
{
    internal static class Constants
    {
        public const string PROCESS_NAME = "KINGSTAR";
    }
}
