/*
 * Keeps a read-only, index-sorted mirror of the repository's cam objects. The constructor copies
 * the current items in repository order, then follows the repository's collection events. Added
 * items are appended and the whole list is re-sorted by CamProfile.Index. A CamIndexChanged
 * message re-sorts it without any change to membership.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;

    using GalaSoft.MvvmLight.Messaging;

    public class CamLists : ICamLists
    {
        private readonly ICamObjectRepository _repository;
        private readonly ObservableCollection<CamObject> _orderedCams = new ObservableCollection<CamObject>();

        public CamLists(ICamObjectRepository repository)
        {
            // The repository is required, because the mirror is filled from it and subscribes to
            // it.
            this._repository = repository ?? throw new ArgumentNullException();
            this.OrderedCams = new ReadOnlyObservableCollection<CamObject>(this._orderedCams);

            foreach (var camObject in _repository.CamObjects)
            {
                this._orderedCams.Add(camObject);
            }

            ((INotifyCollectionChanged)_repository.CamObjects).CollectionChanged += this.CamLists_CollectionChanged;

            Messenger.Default.Register<CamIndexChanged>(this, arg =>
            {
                // The selection is saved before sorting and written back after, so the repository
                // ends with the same selected cam it had before the reorder.
                var selectedCam = this._repository.SelectedCamObject;
                this._orderedCams.SortInnerItems(a => a.CamProfile.Index);
                this._repository.SelectedCamObject = selectedCam;
            });
        }

        private void CamLists_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (CamObject item in e.NewItems)
                    {
                        this._orderedCams.Add(item);
                    }

                    // Sorting after every add batch keeps the mirror ordered no matter where new
                    // items were placed in the repository.
                    this._orderedCams.SortInnerItems(a => a.CamProfile.Index);
                    break;

                case NotifyCollectionChangedAction.Remove:
                    foreach (var item in e.OldItems)
                    {
                        // Matched by reference, so cams sharing a profile index are told apart.
                        var camObject = this._orderedCams.FirstOrDefault(a => ReferenceEquals(a, item));
                        if (camObject != null)
                        {
                            this._orderedCams.Remove(camObject);
                        }
                    }

                    break;

                case NotifyCollectionChangedAction.Reset:
                    // Reset clears the mirror without re-reading the repository. Replace and Move
                    // are not handled, so they reach the default branch and throw.
                    this._orderedCams.Clear();
                    break;

                default:
                    throw new NotSupportedException();
            }

        }

        public ReadOnlyObservableCollection<CamObject> OrderedCams { get; }
    }

    /// <summary>
    /// Pairs a cam profile with its editor view model; both references are fixed at construction.
    /// </summary>
    public class CamObject
    {
        public CamObject(ICamProfile camProfile, CamEditorVM camEditorVM)
        {
            CamProfile = camProfile;
            CamEditorVM = camEditorVM;
        }

        public ICamProfile CamProfile { get; }
        public CamEditorVM CamEditorVM { get; }
    }
}
