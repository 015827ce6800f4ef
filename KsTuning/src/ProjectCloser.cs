using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning
{
    /// <summary>
    /// Closes the open project before another is created or opened: the running tests and moves
    /// of its axes stop (ProjectClosingMessage).
    /// </summary>
    public class ProjectCloser : IProjectCloser
    {
        public void CloseProject()
        {
            Messenger.Default.Send(new ProjectClosingMessage());
        }
    }
}
