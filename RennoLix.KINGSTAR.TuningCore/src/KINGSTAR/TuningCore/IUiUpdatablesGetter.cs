/*
 * Enumerates registered UI updatables, split into synchronous ones and asynchronous ones.
 */
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IUiUpdatablesGetter
    {
        IEnumerable<IUiValuesUpdatable> GetUpdatables();
        IEnumerable<IUiValuesAsyncUpdatable> GetAsyncUpdatables();
    }
}
