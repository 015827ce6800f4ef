/*
 * Module registry for binding that combines config enumeration and selection. It exposes axes and
 * IO modules as read-only observable collections, lets callers look them up by index, and
 * enumerates their models, including the ones that are online.
 */
using RennoLix.KINGSTAR.Base;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace RennoLix.KINGSTAR.TuningCore
{
    // list for Binding.
    public interface IModules : INotifyPropertyChanged, IModuleConfigs, IModulesSelection
    {
        /// <summary>
        /// The collections are read-only views, so callers cannot add or remove camps through this
        /// interface.
        /// </summary>
        ReadOnlyObservableCollection<AxisCamp> Axes { get; }
        ReadOnlyObservableCollection<IoCamp> IoModules { get; }

        /// <summary>
        /// Axes and IoModules together as module camps.
        /// </summary>
        IEnumerable<IModuleCamp> AxesAndIoModules { get; }

        AxisCamp GetAxis(int index);
        IoCamp GetIO(int index);

        /// <summary>
        /// These enumerations return IAxisModel and IIoModel items rather than camps.
        /// </summary>
        IEnumerable<IAxisModel> GetAxisModels();
        IEnumerable<IIoModel> GetIoModels();
        IEnumerable<IAxisModel> GetOnlineAxes();
        IEnumerable<IIoModel> GetOnlineIoModules();
    }
}
