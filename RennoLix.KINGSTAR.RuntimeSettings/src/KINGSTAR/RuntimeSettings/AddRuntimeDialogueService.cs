/*
 * Shows the add-runtime dialogue modally, owned by the application's window, with a view model
 * that closes it once a runtime is added.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.RTX64.Config;
using System.Linq;

namespace RennoLix.KINGSTAR.RuntimeSettings
{
    public class AddRuntimeDialogueService : IAddRuntimeDialogueService
    {
        private readonly IWindow _window;

        public AddRuntimeDialogueService(IWindow window)
        {
            _window = window;
        }

        /// <summary>
        /// Offers the given id and core; the cores to choose from are the subsystem's valid
        /// affinities.
        /// </summary>
        public void ShowDialogue(int id, int coreAffinity, IRuntimeDataRepository repo, Subsystem subsystem, IKMessageBoxService kMessageBoxService, Network _network)
        {
            // The choice of cores is limited to the affinities that are valid for the given
            // subsystem.
            var vm = new AddRuntimeDialogueVM(id, coreAffinity, AffinityHelper.GetValidAffinityValues(subsystem).ToList(), repo, kMessageBoxService);
            var dialogue = new AddRuntimeDialogue { DataContext = vm };
            // Setting DialogResult on a modal WPF window closes it and makes ShowDialog return
            // true.
            vm.Added += () => dialogue.DialogResult = true;
            _window.OwnWindow(dialogue);
            dialogue.ShowDialog();
        }
    }
}
