/*
 * Declares the read-only alias switch that configuration providers expose to callers.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IAppConfiguration
    {
        bool ApplyAlias { get; }
    }
}
