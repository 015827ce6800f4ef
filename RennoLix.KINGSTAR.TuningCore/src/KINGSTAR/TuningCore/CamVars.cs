/*
 * Each constant equals its own identifier, which matches the CamTableData property of the same
 * name.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public static class CamVars
    {
        public const string Name = nameof(Name);

        public const string InterpolationType = nameof(InterpolationType);

        public const string MasterAbsolute = nameof(MasterAbsolute);

        public const string SlaveAbsolute = nameof(SlaveAbsolute);
        public const string Periodic = nameof(Periodic);
    }
}
