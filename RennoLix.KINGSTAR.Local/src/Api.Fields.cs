/*
 * Declares shared fields of the partial Api class.
 */
using System.Collections;
using System.Collections.Generic;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.RTX64.RTAPI.IO;
using Timeout = System.Threading.Timeout;

namespace RennoLix.KINGSTAR.Local.Api
{
    public partial class Api: IApi, IApiInternal, IAction, System.IDisposable
    {
        /// <summary>
        /// Pairs parent ids with shared-memory blocks; variable reads and writes search it by key
        /// and lock on it.
        /// </summary>
        internal IList<KeyValuePair<ulong, RTSharedMemory>> VarMemories = new List<KeyValuePair<ulong, RTSharedMemory>>();
        internal EthercatState RequestedState;
    }
}
