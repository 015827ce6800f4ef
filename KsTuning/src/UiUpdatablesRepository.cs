/*
 * Keeps two registries of UI value updaters, synchronous and asynchronous, which callers add to
 * and remove from while readers take snapshots. One lock object guards both lists, so work on
 * either list blocks concurrent work on the other. The getters return copies made under the lock,
 * so a caller can enumerate them while other threads change the registry.
 */
using System.Collections.Generic;
using System.Linq;

using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    public class UiUpdatablesRepository : IUiUpdatablesRepository, IUiUpdatablesGetter
    {
        private readonly List<IUiValuesAsyncUpdatable> _asyncUpdatables =
            new List<IUiValuesAsyncUpdatable>();

        private readonly List<IUiValuesUpdatable> _updatables = new List<IUiValuesUpdatable>();

        private readonly object _listLock = new object();

        public void Add(IUiValuesAsyncUpdatable updatable)
        {
            lock (_listLock)
            {
                // Duplicates aren't checked, so adding the same updater twice makes it appear
                // twice in every snapshot.
                _asyncUpdatables.Add(updatable);
            }
        }

        public void Add(IUiValuesUpdatable updatable)
        {
            lock (_listLock)
            {
                _updatables.Add(updatable);
            }
        }

        public void Remove(IUiValuesAsyncUpdatable updatable)
        {
            lock (_listLock)
            {
                // List.Remove drops only the first match, so after two Adds, one Remove still
                // leaves a single entry. An updater that isn't registered is ignored.
                if (_asyncUpdatables.Contains(updatable))
                {
                    _asyncUpdatables.Remove(updatable);
                }
            }
        }

        public void Remove(IUiValuesUpdatable updatable)
        {
            lock (_listLock)
            {
                if (_updatables.Contains(updatable))
                {
                    _updatables.Remove(updatable);
                }
            }
        }

        public IEnumerable<IUiValuesAsyncUpdatable> GetAsyncUpdatables()
        {
            IEnumerable<IUiValuesAsyncUpdatable> list;
            lock (_listLock)
            {
                // The copy is taken inside the lock so the returned list can't change under the
                // caller. Enumerating the live list while Add or Remove runs would throw
                // InvalidOperationException.
                list = _asyncUpdatables.ToList();
            }

            return list;
        }

        public IEnumerable<IUiValuesUpdatable> GetUpdatables()
        {
            IEnumerable<IUiValuesUpdatable> list;
            lock (_listLock)
            {
                list = _updatables.ToList();
            }

            return list;
        }
    }
}
