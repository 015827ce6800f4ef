/*
 * Runs an action on a UI element's dispatcher thread, or directly when there is no element or the
 * caller is already on that thread. The Task-returning helpers start this on the thread pool. When
 * they are given a null element, they post the action through MainWindowInstance._this if it is
 * set and return null.
 */
using System;
using System.Threading.Tasks;
using System.Windows;

namespace ESIBase
{
    public class SafeExecute
    {
        /// <summary>
        /// Runs the action inline when no dispatcher switch is needed, and otherwise queues it with
        /// InvokeAsync.
        /// </summary>
        public static async void SafeExcuteActionASync(UIElement element, Action action)
        {
            if (element == null || element.Dispatcher.CheckAccess())
            {
                action?.Invoke();
            }
            else
            {
                await element.Dispatcher.InvokeAsync(action);
            }
        }

        public static Task StartTaskSafeExcuteActionASync(UIElement element, Action action)
        {
            // Because the wrapped method is async void, this task completes once that method
            // returns, which can be before the dispatched action has run.
            return Task.Factory.StartNew(() =>
            {
                SafeExcuteActionASync(element, action);
            });
        }
    }

    public static class SafeExecuteExtensions
    {
        public static Task StartTaskSafeExcuteActionSync(this UIElement element, Action action)
        {
            if (element == null)
            {
                if (MainWindowInstance._this != null)
                    SafeExecute.StartTaskSafeExcuteActionASync(MainWindowInstance._this, action);
                return null;
            }
         
            return SafeExecute.StartTaskSafeExcuteActionASync(element, action);
        }
        
        /// <summary>
        /// Anything that is not a UIElement is routed through MainWindowInstance._this.
        /// </summary>
        public static Task StartTaskSafeExcuteActionSync(this object element, Action action)
        {
            if (element is UIElement ui)
                return ui.StartTaskSafeExcuteActionSync(action);            
            return ((UIElement)MainWindowInstance._this).StartTaskSafeExcuteActionSync(action);
        }

        public static Task StartTaskSafeExcuteActionASync(this UIElement element, Action action)
        {
            if (element == null)
            {
                if (MainWindowInstance._this != null)
                    SafeExecute.StartTaskSafeExcuteActionASync(MainWindowInstance._this, action);
                return null;
            }
            
            return SafeExecute.StartTaskSafeExcuteActionASync(element, action);
        }
        
        public static Task StartTaskSafeExcuteActionASync(this object element, Action action)
        {
            if (element is UIElement ui)            
                return ui.StartTaskSafeExcuteActionASync(action);
            
            return ((UIElement)MainWindowInstance._this).StartTaskSafeExcuteActionASync(action);

        }

        /// <summary>
        /// Passes straight through to SafeExecute, so a null element runs the action inline on the
        /// calling thread.
        /// </summary>
        public static void SafeExcuteActionASync(this UIElement element, Action action)
        {
            SafeExecute.SafeExcuteActionASync(element, action);
        }
    }
}
