/*
 * Drives the cam editor dialogue by binding a position editor's chart to one cam profile and
 * exposing commands that add, insert and delete table points. The constructor starts listeners
 * that keep velocity ratios, poly5 equations, drawn curve points, pre/post profile lines and
 * zoom-to-fit in step with the shared chart point repository. It also mirrors the profile's
 * straight-line and periodic flags onto the chart control. Selection changes re-raise the
 * enablement flags so grid buttons refresh. Commands are built on first access, and each edits
 * through ChartPointRepository, which is the position editor's repository.
 */
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.ChartControls.CamChart;
using System;
using System.Linq;

namespace RennoLix.KINGSTAR.TuningCore
{
	/// <summary>
	/// A view model to use in Cam Editor dialogue.
	/// </summary>
	public class CamEditorVM : PropertyChangedBase
	{
		/// <summary>
		/// Backing fields for the commands below; each command is created on the first read of its
		/// property and then reused.
		/// </summary>
		private	RelayCommand _addPointCommand;
		private	RelayCommand _deleteSelectedPointsCommand;
		private	RelayCommand<TablePoint> _deleteThisPointCommand;
		private RelayCommand<int> _insertAboveCommand;
		private RelayCommand<int> _insertBelowCommand;

		public CamEditorVM(
			PositionEditorVM positionEditingVM,
			CamProfile camProfile,
			ICamObjectRepository camObjectRepository,
			IUiActionInvoker uiActionInvoker)
		{
			PositionEditorVM = positionEditingVM;
			CamProfile = camProfile;
			CamObjectRepository = camObjectRepository;

			// The repository fills both of the first two constructor parameters, and the updater
			// is not kept in a field once it starts listening.
			var velocityRatioUpdater = new SlaveVelocityRatioUpdater(ChartPointRepository, ChartPointRepository, CamProfile.CamTablePositionMode);
			velocityRatioUpdater.StartListening();

			var poly5EqUpdater = new Poly5EquationUpdater(ChartPointRepository, ChartPointRepository, CamProfile.CamTablePositionMode);
			poly5EqUpdater.StartListening();

			// Not started here; it is handed to the trigger below, which is fed by the poly5
			// updater, the visible X range notifier and the repository.
			var curvePointsUpdater = new CurvePointsUpdater(ChartPointRepository, positionEditingVM.CurvePointsOwner);

			var curvePointsUpdateTrigger = new CurvePointsUpdateTrigger(
				poly5EqUpdater, positionEditingVM.XVisibleRangeChangeNotifier, ChartPointRepository, curvePointsUpdater);
			
			curvePointsUpdateTrigger.StartListening();

			var prePostLineUpdater = new PrePostProfileLineUpdater(camProfile.CamTablePositionMode, ChartPointRepository, ChartPointRepository, positionEditingVM.PrePostLinesOwner);
			prePostLineUpdater.StartListening();

			var zoomToFitTrigger = new ZoomToFitTrigger(positionEditingVM.ChartControlVM, ChartPointRepository, uiActionInvoker);
			zoomToFitTrigger.StartListening();

			// A selection change alters all four computed flags below, so they are raised
			// together; other repository property changes are ignored here.
			ChartPointRepository.PropertyChanged +=
				(s, e) =>
				{
					if (e.PropertyName == nameof(IChartPointRepository.SelectedPoints)) {
						RaisePropertyChanged(nameof(IsSingleGridItemSelected));
						RaisePropertyChanged(nameof(IsAnyItemSelected));

						RaisePropertyChanged(nameof(IsInsertAboveEnabled));
						RaisePropertyChanged(nameof(IsInsertBelowEnabled));
					}
				};

			// Copy the current values once before subscribing, because the handler below only
			// reacts to later changes.
			PositionEditorVM.ChartControlVM.IsConnectedByStraightLine = CamProfile.IsStraightLine;
			PositionEditorVM.ChartControlVM.IsPeriodic = CamProfile.IsPeriodic;
			CamProfile.PropertyChanged += (s, e) =>
			{
				switch (e.PropertyName)
				{
					case nameof(ICamProfile.IsStraightLine):
						PositionEditorVM.ChartControlVM.IsConnectedByStraightLine = CamProfile.IsStraightLine;
						break;

					case nameof(ICamProfile.IsPeriodic):
						PositionEditorVM.ChartControlVM.IsPeriodic = CamProfile.IsPeriodic;
						break;
				}
			};
		}

		public PositionEditorVM PositionEditorVM { get; }
		public ICamProfile CamProfile { get; }
		public ICamObjectRepository CamObjectRepository { get; }
		public IChartPointRepository ChartPointRepository =>
			PositionEditorVM.ChartPointRepository;

		public bool IsSingleGridItemSelected =>
			ChartPointRepository.SelectedPoints.Count == 1;

		public bool IsAnyItemSelected =>
			ChartPointRepository.SelectedPoints.Count > 0;

		/// <summary>
		/// Inserting above needs a preceding neighbour, so this is false when the single selected
		/// point is the first table point.
		/// </summary>
		public bool IsInsertAboveEnabled =>
			IsSingleGridItemSelected &&
			ChartPointRepository.SelectedPoints[0] != ChartPointRepository.TablePoints.First();

		/// <summary>
		/// Likewise false on the last point, where no following neighbour exists.
		/// </summary>
		public bool IsInsertBelowEnabled =>
			IsSingleGridItemSelected &&
			ChartPointRepository.SelectedPoints[0] != ChartPointRepository.TablePoints.LastItem();

		public RelayCommand AddPointCommand =>
			_addPointCommand ?? (_addPointCommand = new RelayCommand(
				() =>
				{
					// With an empty table the first point goes at master 0, slave 0, index 0.
					if (ChartPointRepository.TablePoints.Count == 0) {
						ChartPointRepository.InsertPoint(0, 0, 0);
						return;
					}

					double newMasterValue;
					double newSlaveValue;

					// Set the master value
					if (CamProfile.CamTablePositionMode.IsMasterAbsolute) {
						var previousMasterValue = ChartPointRepository.TablePoints.LastItem().X;
						var xIntervalSize = ChartPointRepository.TablePoints.Count > 1
							? previousMasterValue - ChartPointRepository.TablePoints[ChartPointRepository.TablePoints.Count - 2].X
							: default(double?);

						newMasterValue = xIntervalSize != null
							? previousMasterValue + xIntervalSize.Value
							: previousMasterValue + 1;
					}
					else {
						newMasterValue = Math.Max(ChartPointRepository.TablePoints.LastItem().MasterValue, 1);
					}


					// Set the slave value
					if (CamProfile.CamTablePositionMode.IsMasterAbsolute) {
						// The slave value repeats the last point's, read as Y or SlaveValue
						// depending on the master mode.
						newSlaveValue = ChartPointRepository.TablePoints.LastItem().Y;
					}
					else {
						newSlaveValue = ChartPointRepository.TablePoints.LastItem().SlaveValue;
					}

					// Appends after the last index; this path does not round to DecimalPlaceCount,
					// unlike insertPoint.
					ChartPointRepository.InsertPoint(
						newMasterValue,
						newSlaveValue,
						ChartPointRepository.TablePoints.LastIndex() + 1);
				}));

		public RelayCommand DeleteSelectedPointsCommand =>
			_deleteSelectedPointsCommand ?? (_deleteSelectedPointsCommand = new RelayCommand(
				() =>
				{
					ChartPointRepository.RemoveAllSelected();
				}));

		public RelayCommand<TablePoint> DeleteThisPointCommand =>
			_deleteThisPointCommand ?? (_deleteThisPointCommand = new RelayCommand<TablePoint>(
				(point) =>
				{
					// Removes by the point's own Index, not by its position in the selection.
					ChartPointRepository.RemovePointAt(point.Index);
				}));

		public RelayCommand<int> InsertAboveCommand =>
			_insertAboveCommand ?? (_insertAboveCommand = new RelayCommand<int>(
				(int selectedIdx) =>
				{
					// A row index of -1 is treated as no selection, and nothing happens.
					if (selectedIdx == -1) {
						return;
					}

					var selectedPoint = ChartPointRepository.SelectedPoints.First();
					// Expects a single selected point that is not first, as IsInsertAboveEnabled
					// reports, so that Index - 1 is in range.
					var aboveSelectedPoint = ChartPointRepository.TablePoints[ChartPointRepository.SelectedPoints.First().Index - 1];

					// Absolute mode takes the midpoint (X 10 and 20 give 15); relative mode halves
					// the selected point's master value (8 gives 4). The slave value is the Y
					// midpoint in absolute mode, or the preceding point's slave value otherwise.
					// The new point takes selectedIdx, pushing the selected point down.
					double newMasterValue = CamProfile.CamTablePositionMode.IsMasterAbsolute
						? (selectedPoint.X + aboveSelectedPoint.X) * 0.5
						: (selectedPoint.MasterValue * 0.5);

					double newSlaveValue = CamProfile.CamTablePositionMode.IsSlaveAbsolute
						? (selectedPoint.Y + aboveSelectedPoint.Y) * 0.5
						: (aboveSelectedPoint.SlaveValue);

					insertPoint(newMasterValue, newSlaveValue, selectedIdx);
				}));

		public RelayCommand<int> InsertBelowCommand =>
			_insertBelowCommand ?? (_insertBelowCommand = new RelayCommand<int>(
				(int selectedIdx) =>
				{
					if (selectedIdx == -1) {
						return;
					}
					
					var selectedPoint = ChartPointRepository.SelectedPoints.First();
					// Mirrors insert above with the following neighbour, so the last point must
					// not be selected. Relative mode halves that neighbour's master value and
					// keeps the selected point's slave value. The new point goes at selectedIdx +
					// 1.
					var belowSelectedPoint = ChartPointRepository.TablePoints[ChartPointRepository.SelectedPoints.First().Index + 1];

					double newMasterValue = CamProfile.CamTablePositionMode.IsMasterAbsolute
						? (selectedPoint.X + belowSelectedPoint.X) * 0.5
						: (belowSelectedPoint.MasterValue * 0.5);

					double newSlaveValue = CamProfile.CamTablePositionMode.IsSlaveAbsolute
						? (selectedPoint.Y + belowSelectedPoint.Y) * 0.5
						: (selectedPoint.SlaveValue);

					insertPoint(newMasterValue, newSlaveValue, selectedIdx + 1);
				}));

		/// <summary>
		/// Rounds both values to the chart's decimal place count when it is set, e.g. 12.3456 with
		/// 2 places becomes 12.35, then inserts; a null count leaves the values unrounded.
		/// </summary>
		private void insertPoint(double masterValue, double slaveValue, int pointIndex)
		{
			if (PositionEditorVM.ChartControlVM.DecimalPlaceCount != null)
			{
				masterValue = Math.Round(masterValue, PositionEditorVM.ChartControlVM.DecimalPlaceCount.Value);
				slaveValue = Math.Round(slaveValue, PositionEditorVM.ChartControlVM.DecimalPlaceCount.Value);
			}

			ChartPointRepository.InsertPoint(masterValue, slaveValue, pointIndex);
		}
	}
}
