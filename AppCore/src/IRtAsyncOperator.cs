/*
 * Asynchronous start, NAL start, TCP/IP stack start and stop operations, each returning a Task.
 */
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.AppCore
{
	public interface IRtAsyncOperator
	{
		Task Start();
		Task StartNAL();
		Task StartTcpipStack();
		Task Stop();
	}
}
