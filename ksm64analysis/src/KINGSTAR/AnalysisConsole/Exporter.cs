/*
 * Writes the messages currently visible in one log view to a text file the user picks. Export
 * suggests a free file name in the last export directory, shows a save dialog, writes one line per
 * visible entry and then stores the chosen directory in user settings. A write failure is logged
 * and shown in a message box instead of being thrown.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using log4net;
using RennoLix.KINGSTAR.AppCore;
using Microsoft.Win32;
using KsLanguage;
using La = KsLanguage.LAN;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
	/// <summary>
	/// Used to export console data to another file.
	/// </summary>
	public class Exporter
	{
		private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		#region Constructor
		/// <summary>
		/// Instantiates a new instance of this class
		/// </summary>
		/// <param name="type"></param>
		/// <param name="uiEntries"></param>
		/// <param name="settingsManager"></param>
		public Exporter(LogType type, IUiEntries uiEntries, ISettingsManager<KingStarAnalysisConsoleSettings> settingsManager)
		{
			_type = type;
			_uiEntries = uiEntries;
			_settingsManager = settingsManager;
		}
		#endregion

		#region Export
		private const string STD_FILE_NAME = "StandardMessages";
		private const string TRACE_FILE_NAME = "TraceMessages";
		private static readonly string FILE_FILTER = "Text documents (.txt)|*.txt";
		private const string EXPORT_FILE_EXT = ".txt";

		private readonly LogType _type;
		private readonly IUiEntries _uiEntries;
		private readonly ISettingsManager<KingStarAnalysisConsoleSettings> _settingsManager;

		public void Export()
		{
			var dir = _settingsManager.Settings.ExportUiDataDirectory;

			// Create a SaveFileDialog to request a path and file name to save to.
			var newFilePath = CreateSaveFileDialogue(GetTargetFileName(dir), dir);

			// Get the path and file chosen by the user.
			if (newFilePath.ShowDialog() == true)
			{
				try
				{
					SaveToFile(newFilePath.FileName);
				}
				catch (Exception ex)
				{
					_logger.Error(ex.ToString());
					KMessageBox.Show(Application.Current.MainWindow, La.SAVE_FAILED);
				}

				// Remember directory
				_settingsManager.Settings.ExportUiDataDirectory = Directory.GetParent(newFilePath.FileName).ToString();
				// Runs whether or not the write succeeded, so the next export starts in the
				// directory just chosen.
				_settingsManager.SaveUserSettings();
			}
		}

		private void SaveToFile(string fileName)
		{
			// FileMode.Create truncates an existing file of the same name rather than appending to
			// it.
			using (var fs = new FileStream(fileName, FileMode.Create))
			using (var sw = new StreamWriter(fs))
			{
				foreach (var message in _uiEntries.VisibleEntries)
				{
					sw.WriteLine(message.UiMessage);
				}
				sw.Flush();
			}
		}

		private string GetTargetFileName(string dir)
		{
			// Any log type other than Standard gets the trace file name.
			string fileName = _type switch
			{
				LogType.Standard => STD_FILE_NAME,
				_ => TRACE_FILE_NAME,
			};

			int tryCount = 1;

			string GetPostFix()
			{
				return tryCount == 1 ? "" : tryCount.ToString();
			}
			string GetFileName()
			{
				return fileName + GetPostFix() + EXPORT_FILE_EXT;
			}
			// Counts up until the name is free; the first try has no suffix, so with
			// StandardMessages.txt and StandardMessages2.txt present, tryCount ends at 3 and gives
			// StandardMessages3.txt.
			while (File.Exists(Path.Combine(dir, GetFileName())))
			{
				tryCount++;
			}

			return GetFileName();
		}

		private static SaveFileDialog CreateSaveFileDialogue(string fileName, string dir)
		{
			// If the remembered directory no longer exists, an empty initial directory is passed
			// instead.
			return new SaveFileDialog
			{
				InitialDirectory = Directory.Exists(dir) ? dir : "",
				FileName = fileName,
				DefaultExt = EXPORT_FILE_EXT,
				Filter = FILE_FILTER,
			};
		}
		#endregion
    }
}
