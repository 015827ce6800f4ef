/*
 * Contract for opening a progress display with an optional startup position and owner window; each
 * Show returns a disposable handle through which the caller updates the message and percentage.
 */
using System;
using System.Windows;

namespace RennoLix.KINGSTAR.AppCore
{    
    public interface IProgressWindow
    {
        IProgressWindowInstance Show(string message);
        IProgressWindowInstance Show(string message, WindowStartupLocation startupLocation);
        IProgressWindowInstance Show(string message, IWindow window);
        IProgressWindowInstance Show(string message, WindowStartupLocation startupLocation, IWindow window);
    }
    
    public interface IProgressWindowInstance : IDisposable
    {
        void SetMessage(string message);

        void SetPercentage(int percentage);
    }
}
