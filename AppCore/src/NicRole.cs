/*
 * Enumerates two network interface roles: Primary with value zero and Secondary with value one.
 */
using RennoLix.RTX64.Config;
using System.Net.NetworkInformation;

namespace RennoLix.KINGSTAR.AppCore
{
    public enum NicRole
    {
        Primary,
        Secondary
    }
}
