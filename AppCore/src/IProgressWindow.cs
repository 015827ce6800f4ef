/*
 * Four Show overloads open a progress window with a message, optionally placed by startup
 * location, by owner window, or by both, and return a handle.
 */
using System.Windows;
namespace RennoLix.KINGSTAR.AppCore
{
    public interface IProgressWindow
    {
        IProgressWindowInstance Show(string message);
        IProgressWindowInstance Show(string message, WindowStartupLocation startupLocation);
        IProgressWindowInstance Show(string message, IWindow ownerWindow);
        IProgressWindowInstance Show(string message, WindowStartupLocation startupLocation, IWindow ownerWindow);
    }

}
