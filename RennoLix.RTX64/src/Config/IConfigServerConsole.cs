/*
 * Declares the console server settings: display and window flags, logging options, TCP port,
 * display buffer size, and log folder, size and file name. Each of these eleven properties has a
 * matching reset method, and Reset takes no property name.
 */
namespace RennoLix.RTX64.Config
{
	public interface IConfigServerConsole
	{
		bool DisplayUserInterface { get; set; }
		void ResetDisplayUserInterface();
		bool UsePerProcessConsoles { get; set; }
		void ResetUsePerProcessConsoles();
		bool AutoClose { get; set; }
		void ResetAutoClose();
		bool StartMinimized { get; set; }
		void ResetStartMinimized();
		bool LogDataToFile { get; set; }
		void ResetLogDataToFile();
		/// <summary>
		/// Being a ushort, the port is limited to 0 through 65535.
		/// </summary>
		ushort TCPPort { get; set; }
		void ResetTCPPort();
		uint DisplayBufferSize { get; set; }
		void ResetDisplayBufferSize();
		uint LogFolderMaxSize { get; set; }
		void ResetLogFolderMaxSize();
		string LogFolder { get; set; }
		void ResetLogFolder();
		void Reset();
		string LogFileName { get; set; }
		bool SuppressWarnings { get; set; }
		void ResetLogFileName();
		void ResetSuppressWarnings();
	}
}
