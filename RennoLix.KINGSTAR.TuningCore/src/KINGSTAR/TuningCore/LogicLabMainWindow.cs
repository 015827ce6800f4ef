/*
 * Connects WPF windows and toasts to the LogicLab host window. CaptureLogicLabWindowHandle stores
 * the current process's main window handle in static state, which later calls share. OwnWindow
 * makes a WPF window owned by that handle. IsHitTestVisible enables or disables the host window,
 * and toasts are sent through the MVVM Light default messenger.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Interop;
using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.AppCore;
using log4net;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class LogicLabMainWindow : IWindow, IToastMessageShower
    {
        private static readonly ILog _logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private static IntPtr _logicLabWindowHandle;
        private static bool _windowHandleCaptured;


        /// <summary>
        /// Must be called before OwnWindow. An invalid handle is kept as IntPtr.Zero but still
        /// marked captured, so OwnWindow then returns false instead of throwing.
        /// </summary>
        public static void CaptureLogicLabWindowHandle()
        {
            var logicLabProcess = Process.GetCurrentProcess();
            _logicLabWindowHandle = logicLabProcess.MainWindowHandle;

            if (NativeMethods.IsWindow(_logicLabWindowHandle) == false)
            {
                _logger.Error(string.Format("LogicLab's window handle is not valid. Process ID: {0} Handle value: {1}",logicLabProcess.Id,_logicLabWindowHandle));
                _logicLabWindowHandle = IntPtr.Zero;
            }

            _windowHandleCaptured = true;
        }


        public bool OwnWindow(Window windowToBeOwned)
        {
            if (_windowHandleCaptured == false)
            {
                throw new Exception("Please call CaptureLogicLabWindowHandle() first");
            }

            if(_logicLabWindowHandle == IntPtr.Zero)
                return false;

            var interopHelper = new WindowInteropHelper(windowToBeOwned);
            // Sets the native owner through WindowInteropHelper, because the host is not a WPF
            // window.
            interopHelper.Owner = _logicLabWindowHandle;
            return true;
        }


        public void ShowToastMessage(
            string msg,
            MessageDuration time = MessageDuration.HalfSecond)

        {
            // Any listener registered for ToastMessage on the default messenger receives this
            // message and shows it.
            Messenger.Default.Send(new ToastMessage(msg, time));
        }




        private bool _isHitTestVisible;

        public bool IsHitTestVisible
        {
            get { return _isHitTestVisible; }
            set
            {
                _isHitTestVisible = value;

                // Failures are only logged, so the setter never throws; the field keeps the new
                // value even if the native call fails.
                try
                {
                    NativeMethods.EnableWindow2(_logicLabWindowHandle, _isHitTestVisible);
                }
                catch (Exception e)
                {
                    _logger.Error(e.ToString());
                }

            }

        }
    }
}
