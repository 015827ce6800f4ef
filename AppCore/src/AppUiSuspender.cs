/*
 * Suspend shows a progress window with the message, owned by the owner window, and turns off the
 * owner's hit testing; Resume closes that window and turns hit testing back on, so it needs a
 * Suspend before it. DebugAppUiSuspender does nothing for either call.
 */
using System.Windows;

namespace RennoLix.KINGSTAR.AppCore
{
    public class AppUiSuspender : IAppUiSuspender
    {
        private ProgressView _pwin;
        private readonly IWindow _owner;

        public AppUiSuspender(IWindow owner)
        {
            _owner = owner;
        }

        public void Suspend(string message)
        {
            _pwin = new ProgressView();
            _pwin.SetMessage(message);
            
            _owner.OwnWindow(_pwin);
            _pwin.Show();
            _owner.IsHitTestVisible = false;
        }

        public void Resume()
        {
            _pwin.Close();
            _owner.IsHitTestVisible = true;
        }
    }

    public class DebugAppUiSuspender : IAppUiSuspender
    {
        public void Resume()
        {
        }

        public void Suspend(string message)
        {
        }
    }
}
