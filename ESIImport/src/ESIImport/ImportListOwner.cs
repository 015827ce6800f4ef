/*
 * Owns the observable list of imported device descriptions, which DBCloser clears and SettingsUI
 * checks for entries.
 */
using ESIBase;
using ESIParser;
using RennoLix.KINGSTAR.AppCore;
using Ookii.Dialogs.Wpf;
using System.Windows;
using KsLanguage;

namespace ESIImport
{
	public class ImportListOwner : IImportListOwner
	{
		public System.Collections.ObjectModel.ObservableCollection<EtherCATInfo> ImportList { get; } = new System.Collections.ObjectModel.ObservableCollection<EtherCATInfo>();
	}
}
