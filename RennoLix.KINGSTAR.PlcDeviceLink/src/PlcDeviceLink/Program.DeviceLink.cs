namespace RennoLix.KINGSTAR.PlcDeviceLink
{
    using System;
    using System.Configuration;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;

    /// <summary>
    /// The PLC runtime's device link: one request line over TCP to the runtime's address, one answer line.
    /// A shutdown ends the PLC process; the caller (AppCore's PlcStopper) then waits until it is gone.
    /// </summary>
    partial class Program
    {
        /// <summary>The device link's port on the PLC runtime's address, unless the setting DeviceLinkPort names another.</summary>
        internal const int DEVICE_LINK_PORT = 5040;

        private static int DeviceLinkPort => int.TryParse(ConfigurationManager.AppSettings["DeviceLinkPort"], out int port) ? port : DEVICE_LINK_PORT;

        private const int TIMEOUT_MS = 5000;

        private static void shutdownPlc(string ipAddress)
        {
            using (var client = new TcpClient())
            {
                if (!client.ConnectAsync(IPAddress.Parse(ipAddress), DeviceLinkPort).Wait(TIMEOUT_MS))
                    throw new TimeoutException("The PLC device link at " + ipAddress + " does not answer");
                client.ReceiveTimeout = TIMEOUT_MS;
                NetworkStream stream = client.GetStream();
                new StreamWriter(stream, Encoding.ASCII) { NewLine = "\n", AutoFlush = true }.WriteLine("SHUTDOWN");
                string answer = new StreamReader(stream, Encoding.ASCII).ReadLine();
                if (answer != "OK")
                    throw new InvalidOperationException("The PLC at " + ipAddress + " refused to shut down: " + answer);
                Console.WriteLine("The PLC at " + ipAddress + " is shutting down.");
            }
        }
    }
}
