/*
 * Runs async motion actions so that a failure comes back as false, with a logged error and a
 * message box, rather than as an exception. ExecuteCancelableAction sends a TaskCanceledException
 * from the action to a cancel delegate and reports false. That delegate runs under the same error
 * handling. Both paths go through ExecuteAndShowException, which catches KsException and every
 * other exception, and can skip chosen KsError values silently.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using KsLanguage;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace KsTuning
{
    using Action = Func<Task>;

    public static class MotionExecutor
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static async Task<bool> ExecuteCancelableAction(Action action, Action onActionCanceled)
        {
            return await ExecuteAndShowException(async () =>
            {
                try
                {
                    // Only TaskCanceledException is caught here; any other exception propagates to
                    // the outer ExecuteAndShowException.
                    await action();
                    return true;
                }
                catch (TaskCanceledException)
                {
                    // An error in the cancel delegate is shown and logged, but the result stays
                    // false.
                    await ExecuteAndShowException(async () =>
                    {
                        await onActionCanceled();
                        return true;
                    });

                    return false;
                }
            });
        }

        public static async Task<bool> ExecuteAndShowException(Func<Task<bool>> action, IKMessageBoxService kMessageBoxService = null)
        {
            // An empty skip list means every KsException is logged and shown.
            return await ExecuteAndShowException(action, new List<KsError>(), kMessageBoxService);
        }

        public static async Task<bool> ExecuteAndShowException(Func<Task<bool>> action, IEnumerable<KsError> errorsToSkip, IKMessageBoxService kMessageBoxService = null)
        {
            void ShowDialogMessage(string msg)
            {
                // Without a service, it falls back to the static message box owned by the main
                // window.
                if (kMessageBoxService == null)
                {
                    KMessageBox.Show(Locator.MainWindow, msg);
                    return;
                }

                kMessageBoxService.ShowDialogue(msg);
            }

            try
            {
                return await action();
            }
            catch (KsException ex)
            {
                // Errors in the skip list return false silently, with no log entry and no dialog.
                if (errorsToSkip.Contains(ex.Error))
                {
                    return false;
                }
                _logger.Error(ex.ToString());

                ShowDialogMessage(KsLanguage.LAN.ACTION_FAILED + " " + ex.Error.ToTranslationWithOriginalValue());
                return false;
            }
            catch (Exception ex)
            {
                ShowDialogMessage(KsLanguage.LAN.ACTION_FAILED + " " + ex.Message);
                _logger.Error(ex.ToString());
                return false;
            }
        }
    }
}
