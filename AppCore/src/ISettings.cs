namespace RennoLix.KINGSTAR.AppCore
{
    /// <summary>
    /// Marks a settings class that SettingsManager reads and writes as XML.
    /// </summary>
    public interface ISettings
    {
    }
}
