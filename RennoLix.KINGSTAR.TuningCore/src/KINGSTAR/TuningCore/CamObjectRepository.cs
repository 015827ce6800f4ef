/*
 * Holds the cam objects and tracks which one is selected. Writers such as the adder change
 * CamObjectsInternal, while readers get CamObjects, a read-only view over the same list.
 */
using RennoLix.KINGSTAR.AppCore;
using System.Collections.ObjectModel;
using System.Linq;

namespace RennoLix.KINGSTAR.TuningCore
{
	public class CamObjectRepository : PropertyChangedBase, ICamObjectRepository, ICamObjectRepositoryInternalAccess
	{
		private CamObject _selectedCamObject;

		public ObservableCollection<CamObject> CamObjectsInternal { get; } = new ObservableCollection<CamObject>();

		public CamObjectRepository()
		{
			// The wrapper shares the internal collection, so additions and removals made through
			// CamObjectsInternal show up in CamObjects.
			CamObjects = new ReadOnlyObservableCollection<CamObject>(CamObjectsInternal);
		}

		public ReadOnlyObservableCollection<CamObject> CamObjects { get; }

		public CamObject SelectedCamObject
		{
			get => _selectedCamObject;
			set
			{
				// Setting the same object does nothing; otherwise IsCamObjectSelected is raised
				// before SelectedCamObject itself.
				if (Equals(_selectedCamObject, value)) {
					return;
				}
				_selectedCamObject = value;
				RaisePropertyChanged(nameof(IsCamObjectSelected));
				RaisePropertyChanged();
			}
		}

		public bool IsCamObjectSelected =>
			SelectedCamObject != null;

		/// <summary>
		/// Neither Clear nor Delete changes SelectedCamObject.
		/// </summary>
		public void Clear()
		{
			CamObjectsInternal.Clear();
		}

		public void Delete(CamObject obj)
		{
			CamObjectsInternal.Remove(obj);
		}
	}

	public static class ICamObjectRepositoryExtensions
	{
		/// <summary>
		/// Returns the list position of the object whose profile == camProfile, or -1 when none
		/// matches.
		/// </summary>
		public static int GetListIndexOf(this ICamObjectRepository camObjectRepository, ICamProfile camProfile)
		{
			var result = camObjectRepository.CamObjects.FirstOrDefault((obj) => obj.CamProfile == camProfile);

			return result != null
				? camObjectRepository.CamObjects.IndexOf(result)
				: -1;
		}
	}
}
