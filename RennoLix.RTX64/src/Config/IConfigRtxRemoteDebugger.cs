/*
 * Declares remote debugger settings (enable flag, name, port), each with its own reset, plus the
 * URI in use and a full Reset.
 */
namespace RennoLix.RTX64.Config
{
	public interface IConfigRtxRemoteDebugger
	{
		bool RemoteDebuggerEnable { get; set; }
		void ResetEnable();
		string RemoteDebuggerName { get; set; }
		void ResetName();
		uint RemoteDebuggerPort { get; set; }
		void ResetPort();
		string RemoteDebuggerUriInUse { get; }
		void Reset();
	}
}
