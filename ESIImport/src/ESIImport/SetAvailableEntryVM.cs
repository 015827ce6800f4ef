/*
 * Lets the user choose which supported entries of one direction are available, and edit their
 * index, sub-index and bit length. The constructor resets every edit VM, then checks and fills the
 * VMs for entries of this direction already in the shared collection. Save refuses when two
 * checked entries share an index and sub-index. Otherwise it merges the checked entries into that
 * collection in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RennoLix.KINGSTAR.AppCore;
using ESIParser;
using ESIBase;
using KsLanguage;

namespace ESIImport
{
	public class SetAvailableEntryVM : ValidatableViewModelBase
	{
		private readonly bool _isInput;
		private readonly SmartCollection<KSSupportedEntryInfo> _availableKSEntries;
		public SetAvailableEntryVM(
			PdoDir dir,
			EntryDisplayInfoProviderRepository<SupportedEntryEditVM> entryVmRepository,
			SmartCollection<KSSupportedEntryInfo> availableKSEntries)
		{
			// Tx counts as input. Only collection entries whose hard-coded info has the same input
			// flag are shown or changed.
			_isInput = dir == PdoDir.Tx;
			_availableKSEntries = availableKSEntries;

			Title = _isInput ? LAN.SET_AVAILABLE_INPUT_VARIABLE : LAN.SET_AVAILABLE_OUTPUT_VARIABLE;

			EntryVmRepository = entryVmRepository;
			// Unchecking a VM clears its three inputs. HasErrors changes re-evaluate whether
			// saving is enabled.
			foreach (var editVM in EntryVmRepository.VMs)
			{
				editVM.EntryHeaderVM.IsEnabled = true;
				editVM.IsChecked = false;
				editVM.DoWhenPropertyChanged(() => RaisePropertyChanged("IsSavedCommandEnabled"), "HasErrors");
				editVM.DoWhenPropertyChanged(() =>
				{
					if (!editVM.IsChecked)
					{
						editVM.IndexInput = editVM.SubIndexInput = editVM.BitLenInput = "";
					}
				}, "IsChecked");
			}

			foreach (var info in _availableKSEntries.Where(a => a.Entry.GetHardCodedInfo().IsInput == _isInput))
			{
				var vm = EntryVmRepository.EntryToVM[info.Entry];
				vm.IsChecked = true;
				vm.IndexInput = info.Index.ToUiHexText();
				vm.SubIndexInput = info.SubIndex.ToUiHexText();
				vm.BitLenInput = info.BitLen.ToString();
			}

		}

		public string Title { get; }

		public EntryDisplayInfoProviderRepository<SupportedEntryEditVM> EntryVmRepository { get; }
		public bool IsSavedCommandEnabled
		{
			get { return !HasErrors && EntryVmRepository.VMs.All(a => !a.HasErrors); }
		}


		public bool Save()
		{
			// Only checked VMs without errors count. Two VMs both at index 0x6000, sub-index 1
			// share one key, which blocks the save.
			var validList = EntryVmRepository.VMs.Where(IsValid).ToList();
			var duplicateList = validList.GroupBy(x => x.IndexInputVal.Value + "_" + x.SubIndexInputVal.Value).Where(g => g.Count() > 1);

			bool IsValid(SupportedEntryEditVM vm)
			{
				return vm.IsChecked && !vm.HasErrors;
			}

			// Names the first two members of the first duplicate group and returns false with the
			// collection unchanged.
			if (duplicateList.Count() > 0)
			{
				var first = duplicateList.First();
				var a = first.First();
				var b = first.Skip(1).First();

				System.Windows.MessageBox.Show(string.Format(LAN.HAVE_SAME_INDEX,a.Info.Entry.ToTranslation(), b.Info.Entry.ToTranslation()));
				return false;
			}

			Save(validList);
			return true;
		}

		

		/// <summary>
		/// Matches by entry. Example: if A and B were available and A and C are checked, A is
		/// updated, B removed and C added, while entries of the other direction are left alone.
		/// </summary>
		void Save(List<SupportedEntryEditVM> validList)
		{
			var newConfigEntries = validList.Select(a => a.Info.Entry).ToList();
			var prevAvailableEntries = _availableKSEntries
							.Where(a => a.Entry.GetHardCodedInfo().IsInput == _isInput)
							.Select(a => a.Entry).ToList();
			var updated = newConfigEntries.Intersect(prevAvailableEntries).ToList();
			var added = newConfigEntries.Except(prevAvailableEntries).ToList();
			var removed = prevAvailableEntries.Except(newConfigEntries).ToList();

			foreach (var a in updated)
			{
				var exist = _availableKSEntries.Single(info => info.Entry == a);
				var vm = validList.Single(info => info.Info.Entry == a);
				exist.Index = vm.IndexInputVal.Value;
				exist.SubIndex = vm.SubIndexInputVal.Value;
				exist.BitLen = vm.BitLenInputVal.Value;
			}
			foreach (var a in removed)
			{
				_availableKSEntries.Remove(_availableKSEntries.Single(info => info.Entry == a));
			}
			foreach (var a in added)
			{
				var vm = validList.Single(info => info.Info.Entry == a);
				_availableKSEntries.Add(
				new KSSupportedEntryInfo() { Entry = vm.Info.Entry , Index = vm.IndexInputVal.Value, SubIndex = vm.SubIndexInputVal.Value, BitLen =vm.BitLenInputVal.Value });
			}

			
		}
	}
}
