/*
 * Two helpers that switch off hit testing on the main window during asynchronous work and switch
 * it back on afterward.
 */
using RennoLix.KINGSTAR.AppCore;
using System;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class UiHelper
    {
        // Stop按钮点击之后，窗口在200ms内不接受HitTest。由于停轴Cmd Execute调用异步方法，
        // 为了窗口接受HitTest时，停轴命令已经执行，设计了该方法去设置窗口的变量。
        public async static Task DisableHitTestAfterStopClicked( IWindow mainWindow )
        {
            mainWindow.IsHitTestVisible = false;
            await Task.Delay( 200 );
            mainWindow.IsHitTestVisible = true;
        }

        // 在异步方法执行之前后，设置窗口的IsHitTestVisible属性（类似忙碌标志，防止重入的）
        public async static Task DisableHitTestAndInvoke( Func<Task> action, IWindow mainWindow )
        {
            // The finally block restores hit testing even if the action throws. It sets the value
            // to true rather than to its earlier value, so a nested call re-enables the window
            // while the outer action is still running.
            mainWindow.IsHitTestVisible = false;
            try
            {
                await action.Invoke();
            }
            finally
            {
                mainWindow.IsHitTestVisible = true;
            }
        }
    }
}
