/*
 * Moves the selected entries of a pair list one place up or down, working on either the Found or
 * the Saved slot of each pair. It works out every move first and then writes. Unselected entries
 * shift to fill the places the selected ones leave. The same file holds a Yes/No dialog that also
 * reports an auto-download checkbox.
 */
using RennoLix.KINGSTAR.TuningCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Command;
using System.Windows.Media.Animation;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base.Class;



namespace KsTuning
{
	public static class DeviceInPairsMover<T>
		where T : PairSlave
	{
		public static void Move(
			MoveDir dir,
			MoveSlaveType type,
			HashSet<int> selectedIndex,
			List<PairBase<T>> pairs)
		{
			// Both plans are built before any slot is written, because the writes overwrite items
			// that the plans still need to read.
			var indiceMovement = unselectedItemsMovement(selectedIndex, dir, pairs);
			var itemsMovement = selectedItemsMovement(selectedIndex, dir, type, pairs);
			
			foreach (var move in indiceMovement)
			{
				if (type == MoveSlaveType.Found)
				{
					pairs[move.DestinationIndex].Found = pairs[move.CurrentIndex].Found;
				}
				else
				{
					pairs[move.DestinationIndex].Saved = pairs[move.CurrentIndex].Saved;					
				}
			}

			// Selected items go last into the places freed by the unselected shifts. For example,
			// with {1,2} moving up in [a,b,c,d], c goes to index 2, then b goes to 0 and c goes to
			// 1, which gives [b,c,a,d].
			foreach (var move in itemsMovement)
			{
				if (type == MoveSlaveType.Found)
				{
					pairs[move.DestinationIndex].Found = move.Item;
				}
				else
				{
					pairs[move.DestinationIndex].Saved = move.Item;
				}
			}
		}

		class IndexToIndex
		{
			public IndexToIndex(int current, int dest)
			{
				CurrentIndex = current;
				DestinationIndex = dest;
			}
			public int CurrentIndex { get; set; }
			public int DestinationIndex { get; set; }
		}

		class ItemToIndex
		{
			public ItemToIndex(T item, int dest)
			{
				Item = item;
				DestinationIndex = dest;
			}
			public T Item { get; set; }
			public int DestinationIndex { get; set; }
		}

		private static List<ItemToIndex> selectedItemsMovement(
			HashSet<int> selIndexSet,
			MoveDir dir,
			MoveSlaveType type,
			IEnumerable<PairBase<T>> pairs)
		{
			List<ItemToIndex> selectedItemsMovement = new List<ItemToIndex>();
			
			// ElementAt takes i as a list position, while the other plan uses pair.Index, so each
			// pair's Index must equal its position.
			foreach (var i in selIndexSet)
			{
				var pair = pairs.ElementAt(i);
				T item = (type == MoveSlaveType.Found)
					? pair.Found
					: pair.Saved;
				var dest = (dir == MoveDir.Up)
					? i - 1
					: i + 1;
				selectedItemsMovement.Add(new ItemToIndex(item, dest));
			}

			return selectedItemsMovement;
		}

		private static List<IndexToIndex> unselectedItemsMovement(
			HashSet<int> selIndexSet,
			MoveDir dir,
			List<PairBase<T>> pairs)
		{
			var movement = new List<IndexToIndex>();
			// Walks in the direction of travel, so each selected entry moves past the unselected
			// entry that was recorded just before it.
			var bottomToTop = dir != MoveDir.Up ? pairs.AsEnumerable().Reverse() : pairs;

			foreach (var pair in bottomToTop)
			{
				if (!selIndexSet.Contains(pair.Index))
				{
					movement.Add(new IndexToIndex(pair.Index, pair.Index));
				}
				else
				{
					// The nearest preceding unselected entry moves one place against the direction
					// of travel. A run of selected entries pushes it once for each entry. If there
					// is no preceding entry, nothing shifts.
					var last = movement.LastOrDefault();
					if (last != null)
					{
						if (dir == MoveDir.Up) last.DestinationIndex += 1;
						else last.DestinationIndex -= 1;
					}
				}
			}

			return movement;
		}
	}

	/// <summary>
	/// Interaction logic for AskForDownloadForAction.xaml
	/// </summary>
	public partial class AskForDownloadForAction : System.Windows.Window
	{
		public AskForDownloadForAction()
		{
			InitializeComponent();
		}

		/// <summary>
		/// IsChecked is nullable, so the indeterminate state counts as unchecked.
		/// </summary>
		public bool IsAutoDownloadEnabled => cbxAutoDownload.IsChecked == true;

		private void btnYes_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
			this.Close();
		}

		private void btnNo_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
			this.Close();
		}
	}
}
