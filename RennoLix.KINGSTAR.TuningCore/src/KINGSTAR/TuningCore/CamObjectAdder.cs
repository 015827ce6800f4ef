/*
 * Creates cam objects through a factory and appends them to the repository's internal collection.
 * Add() builds a fresh table with a generated name and a free index, while Add(CamTableData)
 * copies settings and points from loaded table data.
 */
using RennoLix.KINGSTAR.ProjectLoader;
using System.Linq;

namespace RennoLix.KINGSTAR.TuningCore
{
	public class CamObjectAdder : ICamObjectAdder
	{
		private const string CAM_TABLE_NAME_PREFIX = "Table";
		private readonly ICamObjectFactory _camObjectFactory;
		private readonly IVariableNameValidator _nameValidator;
		private readonly ICamObjectRepositoryInternalAccess _camObjectRepository;

		public CamObjectAdder(
			ICamObjectFactory camObjectFactory,
			IVariableNameValidator nameValidator,
			ICamObjectRepositoryInternalAccess camObjectRepository)
		{
			_camObjectFactory = camObjectFactory;
			_nameValidator = nameValidator;
			_camObjectRepository = camObjectRepository;
		}

		public bool Add()
		{
			CamObject camObj = _camObjectFactory.Create();
			// The name is generated from the "Table" prefix against the names already present,
			// using the name validator; the index is chosen from the existing indexes, up to
			// CAM_TABLE_MAX_INDEX.
			camObj.CamProfile.Name = CampBuilderHelper.GetNewName(
				CAM_TABLE_NAME_PREFIX,
				_camObjectRepository.CamObjectsInternal.Select((obj) => obj.CamProfile.Name),
				_nameValidator);

			int? newIndex = CampBuilderHelper.GetNewIndex(
				_camObjectRepository.CamObjectsInternal.Select((obj) => obj.CamProfile.Index), Constants.CAM_TABLE_MAX_INDEX);

			// When no free index remains, returns false and the new object is not added, although
			// its name was already set.
			if (newIndex == null) {
				return false;
			}

			camObj.CamProfile.Index = newIndex.Value;

			_camObjectRepository.CamObjectsInternal.Add(camObj);
			return true;
		}

		/// <summary>
		/// Copies the loaded settings as given; unlike Add(), it neither generates a name nor looks
		/// at existing indexes.
		/// </summary>
		public void Add(CamTableData tableData)
		{
			var camObj = _camObjectFactory.Create();
			camObj.CamProfile.Index = tableData.Index;
			camObj.CamProfile.Name = tableData.Name;
			camObj.CamProfile.CamTablePositionMode.IsMasterAbsolute = tableData.MasterAbsolute;
			camObj.CamProfile.CamTablePositionMode.IsSlaveAbsolute = tableData.SlaveAbsolute;
			camObj.CamProfile.IsPeriodic = tableData.Periodic;
			camObj.CamProfile.InterpolationType = tableData.InterpolationType;

			// Points are reset only when both X and Y arrays are present; otherwise the profile
			// keeps whatever points the factory gave it.
			if (tableData.XValues != null && tableData.YValues != null) {
				camObj.CamProfile.ChartPointRepository.ResetPoints(tableData.XValues, tableData.YValues);
			}

			_camObjectRepository.CamObjectsInternal.Add(camObj);
		}
	}
}
