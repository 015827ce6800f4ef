/*
 * Extends the device view with an I/O port filter flag and line-based interrupt details.
 */
namespace RennoLix.RTX64.Config
{
	public interface IConfigRtx64Device : IConfigDevice
	{
		bool FilterIOPortResources { get; }
		void GetKeepLineBasedInterrupts(out bool keepLineBased, out int irqRequested, out int irqActual, out bool shared);
	}
}
