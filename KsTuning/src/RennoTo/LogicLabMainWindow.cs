using System;
using System.Windows;
using System.Windows.Interop;
using RennoLix.KINGSTAR.AppCore;
using log4net;
using System.Reflection;
using GalaSoft.MvvmLight.Messaging;
using System.Diagnostics;

namespace KsTuning.RennoTo
{
    /// <summary>
    /// In LogicLab, there must be a class the implements "IWindow", and this will be the bridge between our GUI and the LogicLab framework (AppCore)
    /// </summary>
    public class LogicLabMainWindow : IWindow
    {
        static bool _windowHandleCaptured = false;
        static ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Get logiclab window handle, it must be captured once by calling CaptureLogicLabWindowHandle().
        /// </summary>
        public static IntPtr LogicLabWindowHandle
        {
            get;
            private set;
        }

        /// <summary>
        /// Get logiclab window handle, it must be called manually first, so that OwnWindow() can use the captured handle.
        /// </summary>
        public static void CaptureLogicLabWindowHandle()
        {
            // MainWindowHandle of the current process is the host window, because this console
            // runs inside the host process.
            var currentProcess = Process.GetCurrentProcess();
            LogicLabWindowHandle = currentProcess.MainWindowHandle;

            // verify if the window handle is valid
            if (!NativeMethods.IsWindow(LogicLabWindowHandle))
            {
                _logger.Error(string.Format("LogicLab's window handle is not valid. Process ID: {0} Handle value: {1}",
                    currentProcess.Id.ToString(), LogicLabWindowHandle.ToString()));
                // Zero marks a failed capture; OwnWindow checks for it to skip setting an owner.
                LogicLabWindowHandle = IntPtr.Zero;
            }

            // The flag is set even when the handle was rejected, so OwnWindow returns false rather
            // than throwing once a capture was attempted.
            _windowHandleCaptured = true;
        }

        #region IWindow Interface

        /// <summary>
        /// Throws if no capture was attempted; returns false when the captured handle was invalid,
        /// leaving the window unowned.
        /// </summary>
        public bool OwnWindow(Window windowToBeOwned)
        {
            if (_windowHandleCaptured == false)
            {
                throw new Exception("Please call CaptureLogicLabWindowHandle() first");
            }

            if (LogicLabWindowHandle == IntPtr.Zero)
            {
                return false;
            }

            // Owning by the native handle keeps the WPF window above the host window and minimizes
            // it with the host.
            new WindowInteropHelper(windowToBeOwned).Owner = LogicLabWindowHandle;

            return true;
        }

        /// <summary>
        /// The toast is only broadcast on the default messenger; whoever registers for ToastMessage
        /// shows it. With no recipient nothing appears.
        /// </summary>
        public void ShowToastMessage(string msg, MessageDuration time = default(MessageDuration))
        {
            Messenger.Default.Send(new ToastMessage(msg, time));
        }
        #endregion

        public bool IsHitTestVisible { get; set; }
    }

    public class ToastMessage
    {
        public ToastMessage(string message, MessageDuration time)
        {
            Message = message;
            MessageDuration = time;
        }

        public string Message { get; private set; }
        public MessageDuration MessageDuration { get; private set; }
    }
}
