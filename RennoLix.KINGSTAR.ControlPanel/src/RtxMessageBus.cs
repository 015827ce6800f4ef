/*
 * Turns RTX message bus traffic into four .NET events. The constructor starts a background thread
 * that keeps receiving from the subsystem event queue. It decodes subsystem-event messages and
 * raises the matching event on that thread. Receive or decode failures are logged and the loop
 * goes on. Listening stops after an OnAppClosingMessage is sent through the MVVM Light messenger.
 */
using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.AppCore;
using log4net;
using System;
using System.Reflection;
using System.Threading;
using RTX64MessageBusManaged;

namespace RennoLix.KINGSTAR.ControlPanel
{
    public sealed class RtxMessageBus : IRtxMessageBus
    {
        #region Fields

        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private bool _isListeningToMessageBus;

        #endregion Fields

        #region Constructors and Destructors

        public RtxMessageBus()
        {
            StartListenToMessageBusEvents();
        }

        #endregion Constructors and Destructors

        #region Public Events

        public event EventHandler ProcessStarted;

        public event EventHandler ProcessTerminated;

        public event EventHandler SubsystemStarted;

        public event EventHandler SubsystemStopped;

        #endregion Public Events

        #region Public Methods and Operators

        public void StartListenToMessageBusEvents()
        {
            // The flag is set before the thread starts, so the loop condition holds on its first
            // test.
            _isListeningToMessageBus = true;

            Messenger.Default.Register<OnAppClosingMessage>(this, _ =>
            {
                _isListeningToMessageBus = false;
            });

            // Each call registers again and starts another listening thread.
            new Thread(ListenToMessageBus) { IsBackground = true }.Start();
        }

        #endregion Public Methods and Operators

        #region Methods

        private void ListenToMessageBus()
        {
            while (_isListeningToMessageBus)
            {
                try
                {
                    // The loop checks its flag only after this call returns, so closing takes
                    // effect between receives.
                    MessageBusAPIs.RtmbRecieve(new[] { (int)MessageRegistry.SUBSYSTEM_EVENT_QUEUE_ID }, out var msgType, out var senderId, out var messageBody);
                    // Plain subsystem messages are skipped; only subsystem-event messages are
                    // decoded, and any other type falls through unused.
                    if (msgType == RTMB_MESSAGE_TYPE.RTMB_MESSAGE_SUBSYSTEM)
                    {
                        continue;
                    }

                    if (msgType == RTMB_MESSAGE_TYPE.RTMB_MESSAGE_SUBSYSTEM_EVENT)
                    {
                        var subsystemMessage = MessageBusAPIs.ByteArrayToSubsystemEventMessage(messageBody);
                        handleSubsystemEvent(subsystemMessage);
                    }
                }
                catch (Exception e)
                {
                    // A failure is logged and the loop keeps running, so one bad message does not
                    // end listening.
                    _logger.Error(e.ToString());
                }
            }
        }

        /// <summary>
        /// Events are raised on the listener thread, so subscribers that touch UI must marshal to
        /// it themselves; event codes other than these four are ignored.
        /// </summary>
        private void handleSubsystemEvent(SubsystemEventMessage subsystemMessage)
        {
            switch ((RTMB_SUBSYSTEM_EVENT)subsystemMessage.SubsystemEvent)
            {
                case RTMB_SUBSYSTEM_EVENT.RTMB_SUBSYSTEM_EVENT_STARTED:
                    RaiseSubsystemStarted();
                    break;

                case RTMB_SUBSYSTEM_EVENT.RTMB_SUBSYSTEM_EVENT_PROCESS_STARTED:
                    RaiseProcessStarted();
                    break;

                case RTMB_SUBSYSTEM_EVENT.RTMB_SUBSYSTEM_EVENT_PROCESS_TERMINATED:
                    RaiseProcessTerminated();
                    break;

                case RTMB_SUBSYSTEM_EVENT.RTMB_SUBSYSTEM_EVENT_STOPPED:
                    RaiseSubsystemStopped();
                    break;
            }
        }

        private void RaiseProcessStarted()
        {
            ProcessStarted?.Invoke(this, new EventArgs());
        }

        private void RaiseProcessTerminated()
        {
            ProcessTerminated?.Invoke(this, new EventArgs());
        }

        private void RaiseSubsystemStarted()
        {
            SubsystemStarted?.Invoke(this, new EventArgs());
        }

        private void RaiseSubsystemStopped()
        {
            SubsystemStopped?.Invoke(this, new EventArgs());
        }

        #endregion Methods
    }
}
