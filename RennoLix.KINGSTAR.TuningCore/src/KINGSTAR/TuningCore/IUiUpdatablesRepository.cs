/*
 * Adds and removes synchronous and asynchronous UI updatables, and hands them out through the
 * getter interface it extends.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IUiUpdatablesRepository : IUiUpdatablesGetter
    {
        void Add(IUiValuesAsyncUpdatable updatable);
        void Add(IUiValuesUpdatable updatable);
        void Remove(IUiValuesAsyncUpdatable updatable);
        void Remove(IUiValuesUpdatable updatable);
    }
}
