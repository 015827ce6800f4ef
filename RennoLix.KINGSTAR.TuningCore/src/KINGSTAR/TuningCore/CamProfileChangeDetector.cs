/*
 * Turns change notifications from a cam object repository into profile-level events.
 * StartDetecting runs only once; it subscribes to PropertyChanged of each profile present at that
 * moment and to CollectionChanged of the CamObjects collection. It also subscribes to the
 * repository's own PropertyChanged, so that a replacement CamObjects collection gets a collection
 * handler as well. A single-item add or remove becomes ProfileAdded or ProfileRemoved, and any
 * other collection action becomes ProfilesReset. A property change on a hooked profile becomes
 * ProfileEdited. Each of these is followed by ProfilesChanged. The event argument classes at the
 * end carry the affected profile.
 */
using RennoLix.KINGSTAR.AppCore;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class CamProfileChangeDetector : ICamProfileChangeDetector
    {
        private readonly ICamObjectRepository _camObjectRepository;
        /// <summary>
        /// Set by the first StartDetecting call, so later calls return before adding a second set
        /// of handlers.
        /// </summary>
        private bool _isStarted;

        public event EventHandler<CamProfileAddedEventArgs> ProfileAdded;
        public event EventHandler<CamProfileRemovedEventArgs> ProfileRemoved;
        public event EventHandler<CamProfileEditedEventArgs> ProfileEdited;
        public event EventHandler ProfilesReset;
        /// <summary>
        /// Raised after each specific event, so a listener that only needs to know something
        /// changed can subscribe to this one event.
        /// </summary>
        public event EventHandler ProfilesChanged;

        public CamProfileChangeDetector(ICamObjectRepository camObjectRepository)
        {
            // A null repository fails here, at construction, rather than later in StartDetecting.
            _camObjectRepository = camObjectRepository ?? throw new ArgumentNullException();
        }

        public void StartDetecting()
        {
            if (_isStarted)
                return;
            _isStarted = true;

            //Hook all existing cam profile object
            var profileObjs = _camObjectRepository.CamObjects.Select(a => a.CamProfile);
            // Select is lazy, and enumerating it here hooks only the profiles in the collection at
            // this moment; later additions are hooked in camProfileAdded.
            foreach (var profileObj in profileObjs)
            {
                profileObj.PropertyChanged += camProfileEdited;
            }

            //hook cam objects collection change event
            registerCamObjectsCollectionChangedEvent();

            //Hook into camObjects Collection, and re-hook it once it is changed
            _camObjectRepository.PropertyChanged += (s, e) =>
            {
                // Only a replacement of the CamObjects property itself triggers re-hooking;
                // changes to other repository properties are ignored.
                if (e.PropertyName == nameof(_camObjectRepository.CamObjects))
                {
                    registerCamObjectsCollectionChangedEvent();
                }
            };
        }

        private void registerCamObjectsCollectionChangedEvent()
        {
            ((System.Collections.Specialized.INotifyCollectionChanged)_camObjectRepository.CamObjects).CollectionChanged += (s, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    camProfileAdded(e);
                }
                else if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    camPorfileRemoved(e);
                }
                else
                {
                    // Reset, Replace and Move all land here, so listeners receive ProfilesReset
                    // without any item details.
                    RaiseProfileReset();
                    RaiseProfilesChanged();
                }
            };
        }

        private void camProfileAdded(NotifyCollectionChangedEventArgs e)
        {
            // Each notification is treated as one item: any other count calls
            // KDebugger.ThrowExceptionIfDebugOrUnitTest, and if that returns, only NewItems[0] is
            // handled.
            if (e.NewItems.Count != 1)
                KDebugger.ThrowExceptionIfDebugOrUnitTest();
            var addedCamObj = (CamObject)e.NewItems[0];
            // Hooking the new profile makes its later property changes raise ProfileEdited.
            addedCamObj.CamProfile.PropertyChanged += camProfileEdited;
            RaiseProfileAdded(addedCamObj.CamProfile);
            RaiseProfilesChanged();
        }

        private void camProfileEdited(object sender, PropertyChangedEventArgs e)
        {
            // The sender is cast to ICamProfile, so a hooked object of any other type would throw
            // InvalidCastException here.
            RaiseProfileEdited((ICamProfile)sender);
            RaiseProfilesChanged();
        }

        private void camPorfileRemoved(NotifyCollectionChangedEventArgs e)
        {
            // Same single-item rule as in camProfileAdded; only OldItems[0] is reported.
            if (e.OldItems.Count != 1)
                KDebugger.ThrowExceptionIfDebugOrUnitTest();
            var removedCamObj = (CamObject)e.OldItems[0];
            RaiseProfileRemoved(removedCamObj.CamProfile);
            RaiseProfilesChanged();
        }

        private void RaiseProfileAdded(ICamProfile obj)
        {
            ProfileAdded?.Invoke(this, new CamProfileAddedEventArgs(obj));
        }
        private void RaiseProfileRemoved(ICamProfile obj)
        {
            ProfileRemoved?.Invoke(this, new CamProfileRemovedEventArgs(obj));
        }
        private void RaiseProfileEdited(ICamProfile obj)
        {
            ProfileEdited?.Invoke(this, new CamProfileEditedEventArgs(obj));
        }
        private void RaiseProfileReset()
        {
            ProfilesReset?.Invoke(this, new EventArgs());
        }
        private void RaiseProfilesChanged()
        {
            ProfilesChanged?.Invoke(this, new EventArgs());
        }
    }


    public class CamProfileAddedEventArgs
    {
        public CamProfileAddedEventArgs(ICamProfile newItem)
        {
            NewItem = newItem;
        }
        public ICamProfile NewItem { get; }
    }
    public class CamProfileRemovedEventArgs
    {
        public CamProfileRemovedEventArgs(ICamProfile oldItem)
        {
            OldItem = oldItem;
        }
        public ICamProfile OldItem { get; }
    }


    public class CamProfileEditedEventArgs
    {
        public CamProfileEditedEventArgs(ICamProfile item)
        {
            Item = item;
        }
        public ICamProfile Item { get; }
    }

}
