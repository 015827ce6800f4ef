/*
 * Passes the first command-line argument to shutdownPlc; starting with no arguments throws
 * IndexOutOfRangeException.
 */
namespace RennoLix.KINGSTAR.PlcDeviceLink
{
    partial class Program
    {
        static void Main(string[] args)
        {
            shutdownPlc(args[0]);
        }
    }
}
