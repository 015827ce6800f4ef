/*
 * Groups slave status entries into two lists, IO modules and axes, each starting empty.
 */
using System.Collections.Generic;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.AppCore
{
    /// <summary>
    /// IO/Axis device set
    /// </summary>
    public class DeviceSet
    {
        /// <summary>
        /// Private setters keep each list instance fixed, so callers fill it in place rather than
        /// replacing it.
        /// </summary>
        public List<SlaveStatus> IoModules { get; private set; } = new List<SlaveStatus>();
        public List<SlaveStatus> Axes { get; private set; } = new List<SlaveStatus>();
    }
}
