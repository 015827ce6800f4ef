using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Class
{
    /// <summary>
    /// An axis with its live values: what ISubsystemDevices lists, and what a tuning view binds to
    /// (the axis settings through IAxis, the live values through IAxisLive).
    /// </summary>
    public interface IAxisFull : IAxis, IAxisLive
    {
    }
}
