using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    /// <summary>
    /// Offers to start again with simulated devices when the runtime found no hardware for the
    /// configuration. True when the user restarts.
    /// </summary>
    public class ConnectionNotFoundDialogueService : IConnectionNotFoundDialogueService
    {
        public bool ShowDialogue(SubsystemUI subsystemUI)
        {
            var window = new ConnectionNotFoundView(new ConnectionNotFoundVM(subsystemUI));
            Locator.MainWindow.OwnWindow(window);
            return window.ShowDialog() == true;
        }
    }
}
