namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// Marks a property whose own settings belong to the module configuration that holds it.
    /// </summary>
    public interface ISettingsContainer
    {
    }
}
