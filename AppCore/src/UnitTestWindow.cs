/*
 * An IWindow and toast shower that does nothing: OwnWindow reports success without owning
 * anything, toasts are dropped, and hit testing is only stored.
 */
using System.Windows;

namespace RennoLix.KINGSTAR.AppCore
{
    public class UnitTestWindow : IWindow, IToastMessageShower
    {
        public bool IsHitTestVisible { get; set; }

        public bool OwnWindow(Window windowToBeOwned) => true;

        public void ShowToastMessage(string msg, MessageDuration time = MessageDuration.Short) { }
        
    }
}
