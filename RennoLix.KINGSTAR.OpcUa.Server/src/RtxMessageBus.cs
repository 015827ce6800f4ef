/*
 * Listens on a background thread to the RTX64 message bus subsystem event queue and turns start
 * and stop messages into the four IRtxMessageBus events. Listening begins in the constructor, so
 * messages that arrive before handlers are attached raise nothing. Handlers run on the listener
 * thread, not on the caller's thread.
 */
using System;
using System.Threading;
using RTX64MessageBusManaged;

namespace RennoLix.KINGSTAR.OpcUa.Server
{
	public sealed class RtxMessageBus : IRtxMessageBus
	{
		public event EventHandler ProcessStarted;

		public event EventHandler ProcessTerminated;

		public event EventHandler SubsystemStarted;

		public event EventHandler SubsystemStopped;


		private bool _isListeningToMessageBus;

		public RtxMessageBus()
		{
			StartListenToMessageBusEvents();
		}

		public void StartListenToMessageBusEvents()
		{
			_isListeningToMessageBus = true;

			// A background thread does not keep the process alive at exit.
			Thread messageBusListenThread = new Thread(ListenToMessageBus)
			{
				IsBackground = true
			};

			messageBusListenThread.Start();
		}
		private void ListenToMessageBus()
		{
			while (_isListeningToMessageBus)
			{
				try
				{
					// Only the subsystem event queue is read, and messages of other types are
					// skipped. Any exception from receiving or converting is swallowed, so the
					// loop keeps running.
					MessageBusAPIs.RtmbRecieve(new int[] { (int)MessageRegistry.SUBSYSTEM_EVENT_QUEUE_ID }, out var messageType, out var entityId, out var message);
					if (messageType != RTMB_MESSAGE_TYPE.RTMB_MESSAGE_NOT_DEFINED && messageType == RTMB_MESSAGE_TYPE.RTMB_MESSAGE_SUBSYSTEM_EVENT)
					{
						var subsystemEventMessage = MessageBusAPIs.ByteArrayToSubsystemEventMessage(message);
						handleSubsystemEvent(subsystemEventMessage);
					}
				}
				catch (Exception)
				{
				}
			}
		}

		private void handleSubsystemEvent(SubsystemEventMessage subsystemMessage)
		{
			// Event codes other than these four are ignored.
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
			// With no subscriber, the null-conditional invoke raises nothing.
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
	}
}
