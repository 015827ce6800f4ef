/*
 * Keeps one shared registry of DataStore instances, held by weak references so they are not kept
 * alive by it, and forwards property-change notifications to each store that is still alive; a
 * Loading flag together with the registry size decides whether assignment is allowed.
 */
using System;
using System.Collections.Generic;

namespace Expression.Blend.DataStore.DataStore
{
    public class DataStoreGlobalStorage
    {
        public static DataStoreGlobalStorage Singleton;
        /// <summary>
        /// Entries are never removed here; dead references stay and are skipped.
        /// </summary>
        private readonly List<WeakReference> registrar;

        public bool Loading { get; set; }
        static DataStoreGlobalStorage()
        {
            Singleton = new DataStoreGlobalStorage();
        }

        public DataStoreGlobalStorage()
        {
            registrar = new List<WeakReference>();
        }
        public void Register(DataStore dataStore)
        {
            registrar.Add(new WeakReference(dataStore));
        }
        public void OnPropertyChanged(string property)
        {
            foreach (var weakReference in registrar)
            {
                if (weakReference.IsAlive)
                {
                    ((DataStore)weakReference.Target).FirePropertyChanged(property);
                }
            }
        }
        public bool AssignementAllowed
        {
            get
            {
                // False only while Loading and at least one store is registered; Loading with an
                // empty registry still allows assignment.
                return !(Loading && (registrar.Count > 0));
            }
        }
    }
} // namespace
