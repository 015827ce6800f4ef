/*
 * Events for real-time subsystem and process start and stop, raised by the message bus listener.
 */
using System;

namespace RennoLix.KINGSTAR.OpcUa.Server
{
	public interface IRtxMessageBus
	{
		event EventHandler ProcessStarted;
		event EventHandler ProcessTerminated;
		event EventHandler SubsystemStarted;
		event EventHandler SubsystemStopped;
	}
}
