/*
 * Pairs an OPC UA node identifier with an Api instance in one plain holder.
 */
using RennoLix.KINGSTAR.Local;
using RennoLix.KINGSTAR.Local.Api;

namespace RennoLix.KINGSTAR.OpcUa.Server
{
    class ApiClient
    {
        public Opc.Ua.NodeId        Key;
        public Api                  Value;
    }
}
