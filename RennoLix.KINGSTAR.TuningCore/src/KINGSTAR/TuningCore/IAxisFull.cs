using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// An axis with its whole configuration surface, modulo included, as the axis model wraps it.
    /// </summary>
    public interface IAxisFull : IAxis
    {
    }
}
