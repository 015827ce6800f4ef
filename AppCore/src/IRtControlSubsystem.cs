/*
 * A synchronous control contract: two state queries, plus start and stop for the subsystem, the
 * NAL and the TCP/IP stack.
 */
using RennoLix.RTX64.Control;

namespace RennoLix.KINGSTAR.AppCore
{
	public interface IRtControlSubsystem
	{
		SubsystemState GetState();
		SubsystemState GetStateEx();

		void Start();
		void StartNAL();
		void StartTcpipStack();

		void Stop();
		void StopNAL();
		void StopTcpipStack();
	}
}
