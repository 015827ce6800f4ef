/*
 * Holds one cam table's name, index, interpolation and periodic settings, and opens a rename
 * dialogue. Index edits arrive as text in IndexInput. A validation rule checks that the number
 * lies in 0..CAM_TABLE_MAX_INDEX and is not used by another profile, and only a valid value is
 * copied into Index. Each change to Index sends a CamIndexChanged message and writes the number
 * back to IndexInput, keeping both in step. IsStraightLine is a boolean view of InterpolationType.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.ChartControls.CamChart;
using System;
using System.Linq;

namespace RennoLix.KINGSTAR.TuningCore
{
	public class CamProfile : ValidatableViewModel, ICamProfile
	{
		private string _name;
		private int _index;
		private string _indexInput;
		private bool _isIndexInputValid = true;
		private McCamInterpolationType _interpolationType = McCamInterpolationType.camLinear;
		private bool _isPeriodic;

		private readonly IRenameCamDialogueService _renameCamDialogueService;
		private RelayCommand _renameCommand;

		public CamProfile(
			ICamObjectRepository camObjectRepository,
			IChartPointRepository chartPointRepository,
			IRenameCamDialogueService renameCamDialogueService,
			ICamTablePositionMode camTablePositionMode)
		{
			// camObjectRepository is not null-checked, although the index rule below reads it.
			_renameCamDialogueService = renameCamDialogueService ?? throw new ArgumentNullException();
			ChartPointRepository = chartPointRepository ?? throw new ArgumentNullException();
			CamTablePositionMode = camTablePositionMode ?? throw new ArgumentNullException();

			// Seeds the text from Index, which is 0 at this point, before the validation rule
			// below is registered.
			IndexInput = Index.ToString();

			Validator.AddRule(nameof(IndexInput), () =>
			{
				// An error here returns early, so IndexInputVal.Value below is read only after
				// this check has passed.
				var result = RuleResultHelper.AssertBetween_andNotNull(IndexInputVal, 0, Constants.CAM_TABLE_MAX_INDEX, IncludeLimit.MinAndMax);

				if (result.HasError()) {
					IsIndexInputValid = false;
					return result;
				}

				var existingIndexes = camObjectRepository.CamObjects.Select((obj) => obj.CamProfile.Index);
				// The profile's own current index is excluded, so retyping it is not a duplicate:
				// with Index 3, entering "3" passes even though 3 is in the list.
				if (IndexInputVal.Value != Index && existingIndexes.Contains(IndexInputVal.Value)) {
					result.AddError(string.Format(KsLanguage.LAN.INDEX_ALREADY_ASSIGNED, IndexInputVal.Value));
				}

				IsIndexInputValid = !result.HasError();
				return result;
			});

			this.PropertyChanged += (s, e) =>
			{
				// Re-syncing IndexInput here refreshes the text when Index is set directly, as
				// CamObjectAdder does.
				if (e.PropertyName == nameof(Index)) {
					Messenger.Default.Send(new CamIndexChanged(this));
					IndexInput = Index.ToString();
				}
			};
		}

		public string Name
		{
			get => _name;
			set
			{
				if (string.Equals(_name, value)) {
					return;
				}

				_name = value;
				RaisePropertyChanged(nameof(DisplayText));
				RaisePropertyChanged();
			}
		}

		public string DisplayText =>
			$"{Index} {Name}";

		public int Index
		{
			get => _index;
			set
			{
				if (_index == value) {
					return;
				}

				_index = value;
				RaisePropertyChanged(nameof(DisplayText));
				RaisePropertyChanged();
			}
		}

		public string IndexInput
		{
			get => _indexInput;
			set
			{
				if (string.Equals(_indexInput, value))
					return;

				_indexInput = value;
				RaisePropertyChanged(nameof(IndexInputVal));
				RaisePropertyChanged();
				// Index changes only when the rule passes; invalid text stays visible while Index
				// keeps its last valid value.
				if (Validator.ValidateCaller(nameof(IndexInput)).IsValid) {
					Index = IndexInputVal.Value;
				}
			}
		}

		public int? IndexInputVal =>
			IndexInput.ToInt();

		public bool IsIndexInputValid
		{
			get => _isIndexInputValid;
			private set
			{
				if (_isIndexInputValid == value)
					return;

				_isIndexInputValid = value;
				RaisePropertyChanged();
			}
		}

		public McCamInterpolationType InterpolationType
		{
			get => _interpolationType;
			set
			{
				if (_interpolationType == value)
					return;

				_interpolationType = value;
				RaisePropertyChanged(nameof(IsStraightLine));
				RaisePropertyChanged();
			}
		}

		public bool IsStraightLine
		{
			// Only camLinear counts as straight; setting false selects camPoly5, and setting true
			// selects camLinear.
			get => InterpolationType == McCamInterpolationType.camLinear;
			set
			{
				if (IsStraightLine == value)
					return;

				InterpolationType = value ? McCamInterpolationType.camLinear : McCamInterpolationType.camPoly5;

				RaisePropertyChanged();
			}
		}

		public bool IsPeriodic
		{
			get => _isPeriodic;
			set
			{
				if (_isPeriodic == value)
					return;

				_isPeriodic = value;
				RaisePropertyChanged();
			}
		}

		public ICamTablePositionMode CamTablePositionMode { get; }
		public IChartPointRepository ChartPointRepository { get; }

		public RelayCommand RenameCamCommand =>
			_renameCommand ?? (_renameCommand = new RelayCommand(() =>
			{
				// Passes this profile to the dialogue service.
				_renameCamDialogueService.ShowDialogue(this);
			}));
	}
}
