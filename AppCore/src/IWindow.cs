/*
 * A window abstraction that can take ownership of a WPF Window, returning a bool, and can set hit
 * testing.
 */
using System.Windows;

namespace RennoLix.KINGSTAR.AppCore
{
	public interface IWindow
	{
		bool OwnWindow(Window windowToBeOwned);
		bool IsHitTestVisible { set; }
	}
}
