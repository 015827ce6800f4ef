using System;
using System.Reflection;
using System.Windows;
using log4net;

namespace KsTuning
{
    public class SafeExecute
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        ///     Executes the Action a Synchronously with safty.
        /// </summary>
        public static async void SafeExcuteActionASync(Action action)
        {
            try
            {
                // On the UI thread the action runs inline, so it finishes before the call returns.
                if (Application.Current.Dispatcher.CheckAccess())
                {
                    action();
                    return;
                }
                await Application.Current.Dispatcher.InvokeAsync(action);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.ToString());
                // Handled after logging. An async void method cannot pass it back to the caller.
                return;
            }
        }
    }
}
