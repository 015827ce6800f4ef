// Stands in for the real-time subsystem's side: the status codes its network driver reports (customer-defined
// NDIS status values, bit 29 set) when a network interface's settings cannot be applied.
namespace RennoLix.RTX64.Config
{
    public enum NDIS_STATUS_CODES
    {
        /// <summary>Another interface already holds an IPv4 address that the change gives this one.</summary>
        RTX64_E_RTIP_INSTANCE_EXISTS = 0x20000101
    }
}
