/*
 * Pairs a port number with its connection state, as built by Port123.
 */
namespace DiagnosticTool
{
    public class PortData
    {
        public int Port { get; set; }

        public ConnectState State { get; set; }
    }
}
