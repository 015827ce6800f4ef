using System;

namespace RennoLix.KINGSTAR.AppCore
{
    /// <summary>
    /// The remote controller was not booted with the real-time subsystem (see OpcUaConnection).
    /// </summary>
    public class NotRtxBootException : Exception
    {
    }
}
