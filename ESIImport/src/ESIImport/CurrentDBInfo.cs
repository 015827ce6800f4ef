/*
 * Holds the path of the open database file and derives from it whether any database, the
 * user-devices database, or a real file on disk is open. Setting the path raises change
 * notifications for each derived flag before the path itself.
 */
using RennoLix.KINGSTAR.AppCore;
using System;
using System.IO;

namespace ESIImport
{
	public class CurrentDBInfo : PropertyChangedBase, ICurrentDBInfo
	{
		string _saveFileName;
		public string SaveFileName
		{
			get => _saveFileName;
			set
			{
				// Assigning the same value returns early, so no notifications fire.
				if (string.Equals(_saveFileName, value))
					return;
				_saveFileName = value;
				RaisePropertyChanged(nameof(NoSaveFileName));
				RaisePropertyChanged(nameof(ICurrentDBInfo.IsDBOpened));
				RaisePropertyChanged(nameof(ValidSaveFileName));
				RaisePropertyChanged(nameof(ICurrentDBInfo.IsUserDBOpened));

				RaisePropertyChanged(nameof(SaveFileName));
			}
		}

		public static readonly string TMP_SAVE_FILE_NAME = "TMP_SAVE_FILE_NAME_3FM6F74LOLNI8UNBKWP0VIN5RKMV";

		public bool NoSaveFileName => string.IsNullOrEmpty(SaveFileName);
		public bool IsDBOpened => !NoSaveFileName;

		public bool IsUserDBOpened => SaveFileName == ESIBase.DBPaths.GetRuntimeESIDBFilePath(ESIBase.DBType.UserDevices);

		/// <summary>
		/// The temporary placeholder name never counts as valid, even though it makes IsDBOpened
		/// true.
		/// </summary>
		public bool ValidSaveFileName => !NoSaveFileName && SaveFileName != TMP_SAVE_FILE_NAME && File.Exists(SaveFileName);
	}
}
