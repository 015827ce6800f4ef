/*
 * Defines the interface through which a view model exposes its entry's display info, and a
 * validated editor for one entry's index, subindex and bit length. The three text inputs are
 * checked only while IsChecked is true; when it is false, each rule returns an empty RuleResult.
 * Each input setter also notifies its parsed ...Val property, which is computed from the text on
 * every read.
 */
using ESIBase;
using ESIParser;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using MvvmValidation;

namespace ESIImport {
	public interface IEntryDisplayInfoProvider {
		EntryDisplayInfo Info { get; }
	}

	public class SupportedEntryEditVM : ValidatableViewModelBase, IEntryDisplayInfoProvider {
		public SupportedEntryEditVM(EntryDisplayInfo info) {
			Info = info;
			EntryHeaderVM = new EntryHeaderVM(Info);
			// Index and subindex must be hex unsigned integers, but only while the entry is
			// checked.
			Validator.AddRule(nameof(IndexInput), () => !IsChecked ? new RuleResult() : RuleResultHelper.AssertUintHex(IndexInput));
			Validator.AddRule(nameof(SubIndexInput), () => !IsChecked ? new RuleResult() : RuleResultHelper.AssertUintHex(SubIndexInput));
			// While the entry is checked, the bit length must parse to an integer from 0 to
			// 10000000, both limits included.
			Validator.AddRule(nameof(BitLenInput), () => IsChecked ? RuleResultHelper.AssertBetween_andNotNull(BitLenInputVal, 0, 10000000, IncludeLimit.MinAndMax) : new RuleResult());
		}

		public EntryDisplayInfo Info { get; }
		public EntryHeaderVM EntryHeaderVM { get; }

		private bool _isChecked;
		public bool IsChecked {
			get { return _isChecked; }
			set {
				if(_isChecked == value) return;
				_isChecked = value;
				RaisePropertyChanged(nameof(IsChecked));
				// Every rule depends on IsChecked, so toggling it re-runs all rules; unchecking
				// clears errors left on the inputs.
				Validator.ValidateAll();
			}
		}

		#region IndexInput
		private string _indexInput;
		public string IndexInput {
			get { return _indexInput; }
			set {
				if(_indexInput == value) return;
				_indexInput = value;
				// The parsed value is notified first because it is derived from the text set just
				// above.
				RaisePropertyChanged(nameof(IndexInputVal));
				RaisePropertyChanged(nameof(IndexInput));
				Validator.ValidateCaller(nameof(IndexInput));
			}
		}
		public uint? IndexInputVal => IndexInput.ToUintFromUiHex();
		#endregion IndexInput
		#region SubIndexInput
		private string _subIndexInput;
		public string SubIndexInput {
			get { return _subIndexInput; }
			set {
				if(_subIndexInput == value) return;
				_subIndexInput = value;
				RaisePropertyChanged(nameof(SubIndexInputVal));
				RaisePropertyChanged(nameof(SubIndexInput));
				Validator.ValidateCaller(nameof(SubIndexInput));
			}
		}
		public uint? SubIndexInputVal => SubIndexInput.ToUintFromUiHex();
		#endregion SubIndexInput
		#region BitLenInput
		private string _bitLen;
		public string BitLenInput {
			get { return _bitLen; }
			set {
				if(_bitLen == value) return;
				_bitLen = value;
				RaisePropertyChanged(nameof(BitLenInputVal));
				RaisePropertyChanged(nameof(BitLenInput));
				Validator.ValidateCaller(nameof(BitLenInput));
			}
		}
		/// <summary>
		/// Parsed on every read; the validation rule above is what reports text that does not
		/// parse.
		/// </summary>
		public int? BitLenInputVal => BitLenInput.ToInt();
		#endregion BitLenInput
	}
}
