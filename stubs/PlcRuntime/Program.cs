// Stands in for the PLC runtime (the RTSS process LLExec_RTX64.rtss that AppCore's PlcStarter starts through RtssRun)
// and its device link, the TCP service on the runtime's address that PlcDeviceLink (019) speaks to. The real-time
// subsystem's stand-in starts it for that image (launch.txt: LLExec_RTX64.rtss=<path>/PlcRuntime.exe <address> [port]),
// or a person starts it by hand (PlcRuntime.exe [address [port]]). It listens on the address (loopback when the first
// argument is none) and the device link's port (5040, or the second argument: the port that PlcDeviceLink's setting
// DeviceLinkPort names), one request line a connection: SHUTDOWN is recorded in plcruntime.txt in the stand-in's
// state folder, answered OK, and ends the program, i.e. the PLC process (the real-time subsystem's stand-in then sees
// its RTSS process gone); any other line is answered ERROR.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace PlcRuntime
{
    internal static class Program
    {
        private const int DeviceLinkPort = 5040;

        private static int Main(string[] args)
        {
            IPAddress address = args.Length > 0 && IPAddress.TryParse(args[0], out IPAddress given) ? given : IPAddress.Loopback;
            string folder = Environment.GetEnvironmentVariable("RTX64_STANDIN_DIR");
            if (string.IsNullOrEmpty(folder))
                folder = Path.Combine(Path.GetTempPath(), "rtx64-standin");
            var listener = new TcpListener(address, args.Length > 1 ? int.Parse(args[1]) : DeviceLinkPort);
            listener.Start();
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    try
                    {
                        NetworkStream stream = client.GetStream();
                        bool shutdown = new StreamReader(stream, Encoding.ASCII).ReadLine() == "SHUTDOWN";
                        if (shutdown)
                            File.AppendAllText(Path.Combine(folder, "plcruntime.txt"), "Shutdown=" + client.Client.RemoteEndPoint + Environment.NewLine);
                        byte[] answer = Encoding.ASCII.GetBytes(shutdown ? "OK\n" : "ERROR\n");
                        stream.Write(answer, 0, answer.Length);
                        if (shutdown)
                        {
                            listener.Stop();
                            return 0;
                        }
                    }
                    catch (IOException)
                    {
                        // the caller went away before the answer
                    }
                }
            }
        }
    }
}
