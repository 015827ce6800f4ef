using RennoLix.KINGSTAR.AppCore;
using System.Linq;

namespace RennoLix.KINGSTAR.RuntimeSettings
{
    /// <summary>
    /// Asks which KINGSTAR instance an adapter is for, and in which role.
    /// </summary>
    public class NicPropertiesSelectionDialogueService : INicPropertiesSelectionDialogueService
    {
        private readonly IWindow _window;
        private readonly ILicenseStatus _licenseStatus;

        public NicPropertiesSelectionDialogueService(IWindow window, ILicenseStatus licenseStatus)
        {
            _window = window;
            _licenseStatus = licenseStatus;
        }

        public (int? instanceId, NicRole? nicRole) ShowDialouge()
        {
            // The instance ids are read through KsInstanceRegistryManager each time, so the list
            // holds the instances present when the dialogue opens.
            var vm = new NicPropertiesSelectionDialogueVM(KsInstanceRegistryManager.GetKsInstances().Select(e => e.InstanceId), _licenseStatus);
            var dialogue = new NicPropertiesSelectionDialogue { DataContext = vm };
            _window.OwnWindow(dialogue);
            // Cancelling, closing the window, or confirming with no instance selected all give
            // (null, null). A role is never returned without an instance.
            if (dialogue.ShowDialog() != true || !vm.SelectedInstanceId.HasValue)
            {
                return (null, null);
            }
            return (vm.SelectedInstanceId, vm.SelectedRole);
        }
    }
}
