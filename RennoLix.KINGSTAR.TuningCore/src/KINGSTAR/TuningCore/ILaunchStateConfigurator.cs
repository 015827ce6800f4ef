/*
 * Asynchronous hook called when the main window loads, used to configure the launch state.
 */
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface ILaunchStateConfigurator
    {
        Task OnMainWindowLoaded();
    }
}
