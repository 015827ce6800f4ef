namespace RennoLix.RTX64.Config
{
	/// <summary>
	/// A device that stays under Windows control.
	/// </summary>
	public interface IConfigWindowsDevice : IConfigDevice
	{
	}
}
