namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// An input process-data variable of a module.
    /// </summary>
    public interface IInputVar : IInputOutputVarBase
    {
    }
}
