/*
 * Holds a settings object of type T and saves user settings.
 */
namespace RennoLix.KINGSTAR.AppCore
{
    public interface ISettingsManager<T>
	{
		T Settings { get; }
		void SaveUserSettings();
	}
}
