/*
 * Carries user variables and trigger settings to and from a subsystem through a shared command
 * memory block. Adding, fetching and listing variables go through LockExecute: one lambda writes
 * the parameters at fixed byte offsets, and a second decodes the reply through the same
 * MemoryOffset. Each resulting UserVariable is then given a data stream for its parent directory.
 * These streams are cached in VarMemories by parent id and opened by name the first time a parent
 * is seen. RemoveVariable and the parameterless CleanupVariable drive the command block directly:
 * they hold CmdMutex, write a request, signal CmdReqEvt, wait for CmdAckEvt and read a status word
 * at byte 4. When a directory goes away, they read the directory list back and close the cached
 * streams of directories that are no longer listed.
 */
namespace RennoLix.KINGSTAR.Local.Api
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;

    using RennoLix.KINGSTAR.Base;
    using RennoLix.KINGSTAR.Base.Api;
    using RennoLix.RTX64.RTAPI.IO;
    using RennoLix.RTX64.RTAPI.Threading;

    public partial class Api : IApi, IApiInternal, IAction, IDisposable
    {
        /// <summary>
        /// Creates a variable or folder under Parent, or at the root when Parent is null, which is
        /// sent as id 0. On success the result carries the Id and Offset the subsystem assigned,
        /// plus the data stream of the parent directory. Checks run in this order: subsystem state,
        /// null name, then length.
        /// </summary>
        public KsReturn<UserVariable> AddVariable(string Name, KsLogDataType Type, UserVariable Parent = null, long FolderSize = 0)
        {
            if (!this.SubsystemIsRunningInt(false).Value)
            {
                return new KsReturn<UserVariable>(KsError.errSubsystemNotRunning);
            }

            if (Name == null)
            {
                return new KsReturn<UserVariable>(KsError.errNullParameter);
            }

            // The limit is in UTF-16 characters. The longest allowed name is 64 × 2 = 128 bytes,
            // which fits exactly between byte 16 and byte 144, where FolderSize is written.
            if (Name.Length > 64)
            {
                return new KsReturn<UserVariable>(KsError.errWrongParameter);
            }

            // Holding VarMemories keeps the cache lookup and Add below atomic. It also matches the
            // VarMemories-then-CmdMemory lock order of RemoveVariable and CleanupVariable.
            lock (this.VarMemories)
            {
                // A single MemoryOffset is captured by both lambdas. Each step sets Offset
                // explicitly before it reads or writes, so the order of the lambdas does not
                // matter here.
                MemoryOffset offset = new MemoryOffset();
                ulong ParentId = 0;
                if (Parent != null)
                {
                    ParentId = Parent.Id;
                }

                // LockExecute takes the function code, a writer for the request parameters, a
                // builder for the success result, and a mapper that turns a failure code into the
                // return value.
                KsReturn<UserVariable> ksRet = LockExecute<KsReturn<UserVariable>>(KsFunctions.fctAddVariable,
                                                 new Action(() =>
                                                 {
                                                     // Request layout in bytes: the name at 16 (up to 128
                                                     // bytes), FolderSize at 144 (8 bytes), the type as a
                                                     // 32-bit value at 152, and the parent id at 160 (8
                                                     // bytes).
                                                     offset.Offset = 16;
                                                     this.SetParam(offset, Encoding.Unicode.GetBytes(Name));
                                                     offset.Offset = 144;
                                                     this.SetParam(offset, BitConverter.GetBytes(FolderSize));
                                                     offset.Offset = 152;
                                                     this.SetParam(offset, BitConverter.GetBytes((int)Type));
                                                     offset.Offset = 160;
                                                     this.SetParam(offset, BitConverter.GetBytes(ParentId));
                                                 }),

                                                 new Func<KsReturn<UserVariable>>(() =>
                                                 {
                                                     // The reply is read in place: Name, Type and
                                                     // ParentId come from the caller's arguments, and
                                                     // only Id and Offset are read back from the block.
                                                     UserVariable Var = new UserVariable();
                                                     Var.Name = Name;
                                                     Var.Type = Type;
                                                     Var.ParentId = ParentId;
                                                     offset.Offset = 8;
                                                     // The 64-bit id is read from byte 8 of the reply
                                                     // area.
                                                     Var.Id = BitConverter.ToUInt64(GetParam(offset, 8), 0);
                                                     offset.Offset = 156;
                                                     // Byte 156 sits just after the 4-byte type field at
                                                     // 152, the same slot GetVariable reads Offset from.
                                                     Var.Offset = BitConverter.ToInt32(GetParam(offset, 4), 0);
                                                     return new KsReturn<UserVariable>(KsError.errNoError, Var);
                                                 }),

                                                 new Func<KsError, KsReturn<UserVariable>>((KsError ksErr) =>
                                                 {
                                                     return new KsReturn<UserVariable>(ksErr);
                                                 }));

                // A stream is attached only after success. On failure ksRet is returned as the
                // mapper built it, with no shared memory opened.
                if ((ksRet.ErrorId == KsError.errNoError) && (ksRet.Value != null))
                {
                    Stream stream = null;
                    try
                    {
                        // First throws when no cached entry has this parent id. That exception is
                        // the signal to open the shared memory below.
                        stream = this.VarMemories.First(e => e.Key == ParentId).Value;
                    }
                    catch
                    {
                        try
                        {
                            // Name example: instance 2 with parent id 0x1A gives
                            // "KsUserVariables_2_000000000000001a", because x16 pads to 16
                            // lowercase hex digits. Instance 0 and parent 0 give just
                            // "KsUserVariables".
                            string VarMemName = "KsUserVariables";
                            if (this.instance > 0)
                            {
                                VarMemName += "_" + this.instance.ToString();
                            }
                            if (ParentId != 0)
                            {
                                VarMemName += String.Format("_{0:x16}", ParentId);
                            }
                            // OpenExisting only attaches to a memory that already exists. If it
                            // fails, the catch below reports errVariableUnavailable.
                            stream = RTSharedMemory.OpenExisting(VarMemName);
                            // The cache gets at most one entry per parent id, because Add is only
                            // reached after First finds none.
                            this.VarMemories.Add(new KeyValuePair<ulong, RTSharedMemory>(ParentId, (RTSharedMemory)stream));
                        }
                        catch
                        {
                            // The command has already succeeded on the subsystem side at this
                            // point. The caller still gets only an error code and no UserVariable.
                            return new KsReturn<UserVariable>(KsError.errVariableUnavailable);
                        }
                    }
                    // Every variable under the same parent shares this one stream instance from
                    // the cache.
                    ksRet.Value.Memory = stream;
                }

                return ksRet;
            }
        }

        /// <summary>
        /// Looks up an existing variable by name under Parent, or under the root when Parent is
        /// null. It uses the same name checks and the same stream attachment as AddVariable, but
        /// sends only the name and the parent id.
        /// </summary>
        public KsReturn<UserVariable> GetVariable(string Name, UserVariable Parent = null)
        {
            if (!this.SubsystemIsRunningInt(false).Value)
            {
                return new KsReturn<UserVariable>(KsError.errSubsystemNotRunning);
            }

            if (Name == null)
            {
                return new KsReturn<UserVariable>(KsError.errNullParameter);
            }

            if (Name.Length > 64)
            {
                return new KsReturn<UserVariable>(KsError.errWrongParameter);
            }

            lock (this.VarMemories)
            {
                MemoryOffset offset = new MemoryOffset();
                ulong ParentId = 0;
                if (Parent != null)
                {
                    ParentId = Parent.Id;
                }
                // The request uses the same slots as AddVariable for the name (byte 16) and the
                // parent id (byte 160). Bytes 144 to 159 stay as LockExecute left them.
                KsReturn<UserVariable> ksRet = LockExecute<KsReturn<UserVariable>>(KsFunctions.fctGetVariable,
                                                 new Action(() =>
                                                 {
                                                     offset.Offset = 16;
                                                     this.SetParam(offset, Encoding.Unicode.GetBytes(Name));
                                                     offset.Offset = 160;
                                                     this.SetParam(offset, BitConverter.GetBytes(ParentId));
                                                 }),

                                                 new Func<KsReturn<UserVariable>>(() =>
                                                 {
                                                     UserVariable Var = new UserVariable();
                                                     Var.Name = Name;
                                                     Var.ParentId = ParentId;
                                                     offset.Offset = 8;
                                                     Var.Id = BitConverter.ToUInt64(GetParam(offset, 8), 0);
                                                     offset.Offset = 152;
                                                     // Unlike AddVariable, Type is not known to the
                                                     // caller here, so it is read from byte 152.
                                                     Var.Type = (KsLogDataType)BitConverter.ToInt32(GetParam(offset, 4), 0);
                                                     // No offset is set before this read. It relies on
                                                     // GetParam advancing the shared offset past the
                                                     // 4-byte type, so this reads byte 156.
                                                     Var.Offset = BitConverter.ToInt32(GetParam(offset, 4), 0);
                                                     return new KsReturn<UserVariable>(KsError.errNoError, Var);
                                                 }),

                                                 new Func<KsError, KsReturn<UserVariable>>((KsError ksErr) =>
                                                 {
                                                     return new KsReturn<UserVariable>(ksErr);
                                                 }));

                if ((ksRet.ErrorId == KsError.errNoError) && (ksRet.Value != null))
                {
                    Stream stream = null;
                    try
                    {
                        // This uses the same cache lookup and open-by-name path as AddVariable.
                        // Keep the two copies identical so both calls resolve the same shared
                        // memory name for a given parent.
                        stream = this.VarMemories.First(e => e.Key == ParentId).Value;
                    }
                    catch
                    {
                        try
                        {
                            string VarMemName = "KsUserVariables";
                            if (this.instance > 0)
                            {
                                VarMemName += "_" + this.instance.ToString();
                            }
                            if (ParentId != 0)
                            {
                                VarMemName += String.Format("_{0:x16}", ParentId);
                            }
                            stream = RTSharedMemory.OpenExisting(VarMemName);
                            this.VarMemories.Add(new KeyValuePair<ulong, RTSharedMemory>(ParentId, (RTSharedMemory)stream));
                        }
                        catch
                        {
                            return new KsReturn<UserVariable>(KsError.errVariableUnavailable);
                        }
                    }
                    ksRet.Value.Memory = stream;
                }

                return ksRet;
            }
        }

        /// <summary>
        /// Deletes a variable through a hand-built command instead of LockExecute. If the variable
        /// was a directory, it then resyncs the stream cache and the service client with the
        /// directories that remain. The null check comes before the subsystem check, so a null
        /// argument gets errNullParameter even when the subsystem is down.
        /// </summary>
        public KsError RemoveVariable(UserVariable Variable)
        {
            if (Variable == null)
            {
                return KsError.errNullParameter;
            }
            if (!this.SubsystemIsRunningInt(false).Value)
            {
                return KsError.errSubsystemNotRunning;
            }

            // Locks are taken in the order VarMemories, then CmdMemory, the same order as the
            // parameterless CleanupVariable.
            lock (this.VarMemories)
            {
                lock (this.CmdMemory)
                {
                    // If the mutex cannot be taken within 1 second, the call fails with
                    // errLinkBusy and nothing is written.
                    if (!this.CmdMutex.WaitOne(1000))
                    {
                        return KsError.errLinkBusy;
                    }

                    KsError CmdErrorId;
                    byte[] bs = BitConverter.GetBytes((int)KsFunctions.fctRemoveVariable);
                    // A zero-filled buffer the size of the whole block. Writing it first clears
                    // parameters left over from an earlier command.
                    byte[] bs2 = new byte[this.APISMemSize];
                    try
                    {
                        this.CmdMemory.Seek(0, SeekOrigin.Begin);
                        this.CmdMemory.Write(bs2, 0, this.APISMemSize);
                        this.CmdMemory.Seek(0, SeekOrigin.Begin);
                        // The function code is the first 4 bytes.
                        this.CmdMemory.Write(bs, 0, bs.Length);
                        this.CmdMemory.Seek(8, SeekOrigin.Begin);
                        // The id goes at byte 8, the slot from which AddVariable and GetVariable
                        // read ids back.
                        bs = BitConverter.GetBytes(Variable.Id);
                        this.CmdMemory.Write(bs, 0, bs.Length);
                        this.CmdMemory.Seek(0, SeekOrigin.Begin);

                        // A zero-timeout wait takes any acknowledgement already pending, so it is
                        // not mistaken for the reply to this request.
                        this.CmdAckEvt.WaitOne(0);
                        this.CmdReqEvt.Set();

                        // The subsystem gets 10 seconds to acknowledge. Every early exit releases
                        // CmdMutex itself, because no finally block does.
                        if (!this.CmdAckEvt.WaitOne(10000))
                        {
                            this.CmdMutex.ReleaseMutex();
                            return KsError.errTimeout;
                        }

                        // The status word is at byte 4. bs is 8 bytes long at this point, because
                        // it holds the id, so only its first 4 bytes are filled and decoded.
                        this.CmdMemory.Seek(4, SeekOrigin.Begin);
                        this.CmdMemory.Read(bs, 0, 4);
                        this.CmdMemory.Seek(0, SeekOrigin.Begin);
                        CmdErrorId = (KsError)BitConverter.ToInt32(bs, 0);
                        if (CmdErrorId != KsError.errNoError)
                        {
                            this.CmdMutex.ReleaseMutex();
                            return CmdErrorId;
                        }
                    }
                    catch
                    {
                        this.CmdMutex.ReleaseMutex();
                        // Any exception while exchanging the command is reported as
                        // errNullParameter, whatever its cause.
                        return KsError.errNullParameter;
                    }
                    try
                    {
                        // Only removing a directory can make cached directory streams obsolete, so
                        // only then is the directory list requested.
                        if (Variable.Type == KsLogDataType.logDirectory)
                        {
                            // A second command under the same mutex hold. The block is zeroed
                            // again and only the function code is written.
                            bs = BitConverter.GetBytes((int)KsFunctions.fctGetDirectories);
                            this.CmdMemory.Seek(0, SeekOrigin.Begin);
                            this.CmdMemory.Write(bs2, 0, this.APISMemSize);
                            this.CmdMemory.Seek(0, SeekOrigin.Begin);
                            this.CmdMemory.Write(bs, 0, bs.Length);

                            this.CmdAckEvt.WaitOne(0);
                            this.CmdReqEvt.Set();

                            if (!this.CmdAckEvt.WaitOne(10000))
                            {
                                this.CmdMutex.ReleaseMutex();
                                // This timeout is reported even though the removal itself already
                                // succeeded.
                                return KsError.errTimeout;
                            }

                            this.CmdMemory.Seek(4, SeekOrigin.Begin);
                            this.CmdMemory.Read(bs, 0, 4);
                            // If the directory query fails, the cache and the service are left
                            // untouched, and the removal still returns CmdErrorId.
                            if (BitConverter.ToInt32(bs, 0) == (int)KsError.errNoError)
                            {
                                this.CmdMemory.Seek(8, SeekOrigin.Begin);
                                this.CmdMemory.Read(bs, 0, 4);
                                // The directory count is read from byte 8 of the reply.
                                int Size = BitConverter.ToInt32(bs, 0);
                                IList<ulong> Dirs = new List<ulong>();
                                byte[] bs3 = new byte[8];
                                for (int i = 0; i < Size; i++)
                                {
                                    // Ids are read in 4-byte words. Entry i starts at word
                                    // RECALC_VARIABLES + 2i and takes two words, that is 8 bytes.
                                    // Entry 1, for example, starts 8 bytes after entry 0.
                                    this.CmdMemory.Seek(((int)KsMemoryIndex._3_KS_MEMORY_INDEX_RECALC_VARIABLES + i * 2) * 4, SeekOrigin.Begin);
                                    this.CmdMemory.Read(bs3, 0, 8);
                                    Dirs.Add(BitConverter.ToUInt64(bs3, 0));
                                }
                                try
                                {
                                    // j only advances when an entry is kept. Remove shifts the
                                    // later entries down, so the same index must be checked again.
                                    for (int j = 0; j < this.VarMemories.Count;)
                                    {
                                        if (!Dirs.Contains(VarMemories[j].Key))
                                        {
                                            // The stream is closed before its entry is dropped, so
                                            // no handle is left open once the cache loses its
                                            // reference.
                                            this.VarMemories[j].Value.Close();
                                            this.VarMemories.Remove(this.VarMemories[j]);
                                        }
                                        else
                                        {
                                            j++;
                                        }
                                    }
                                }
                                catch
                                {
                                }
                                try
                                {
                                    // Failures in cache pruning and in the service update are both
                                    // swallowed, so neither one changes the returned status.
                                    this.serviceClient.UpdateUserDirectories(Dirs);
                                }
                                catch
                                {
                                }
                            }

                            this.CmdMemory.Seek(0, SeekOrigin.Begin);
                            this.CmdMutex.ReleaseMutex();
                        }
                        else
                        {
                            this.CmdMutex.ReleaseMutex();
                        }
                        // CmdErrorId is errNoError here, because any other status returned
                        // earlier.
                        return CmdErrorId;

                    }
                    catch
                    {
                        this.CmdMutex.ReleaseMutex();
                        // An exception during the directory resync still reports the removal's own
                        // status.
                        return CmdErrorId;
                    }
                }
            }
        }

        /// <summary>
        /// Brings the stream cache and the service client in line with the directory list reported
        /// by the subsystem. It uses the same query and pruning as RemoveVariable, but sends no
        /// removal first. Every failure path returns silently, including a busy link, a timeout and
        /// an exception.
        /// </summary>
        internal void CleanupVariable()
        {
            if (!this.SubsystemIsRunningInt(false).Value)
            {
                return;
            }

            lock (this.VarMemories)
            {
                lock (this.CmdMemory)
                {
                    // Busy link: the call returns without cleaning anything up.
                    if (!this.CmdMutex.WaitOne(1000))
                    {
                        return;
                    }

                    try
                    {
                        byte[] bs = BitConverter.GetBytes((int)KsFunctions.fctGetDirectories);
                        byte[] bs2 = new byte[this.APISMemSize];
                        this.CmdMemory.Seek(0, SeekOrigin.Begin);
                        this.CmdMemory.Write(bs2, 0, this.APISMemSize);
                        this.CmdMemory.Seek(0, SeekOrigin.Begin);
                        this.CmdMemory.Write(bs, 0, bs.Length);

                        this.CmdAckEvt.WaitOne(0);
                        this.CmdReqEvt.Set();

                        if (!this.CmdAckEvt.WaitOne(10000))
                        {
                            this.CmdMutex.ReleaseMutex();
                            return;
                        }

                        this.CmdMemory.Seek(4, SeekOrigin.Begin);
                        this.CmdMemory.Read(bs, 0, 4);
                        // The cache is only pruned when the query reports errNoError. Otherwise
                        // the mutex is released and nothing changes.
                        if (BitConverter.ToInt32(bs, 0) == (int)KsError.errNoError)
                        {
                            this.CmdMemory.Seek(8, SeekOrigin.Begin);
                            this.CmdMemory.Read(bs, 0, 4);
                            int Size = BitConverter.ToInt32(bs, 0);
                            IList<ulong> Dirs = new List<ulong>();
                            byte[] bs3 = new byte[8];
                            // Each id occupies two 4-byte words starting at RECALC_VARIABLES, the
                            // same layout RemoveVariable reads.
                            for (int i = 0; i < Size; i++)
                            {
                                this.CmdMemory.Seek(((int)KsMemoryIndex._3_KS_MEMORY_INDEX_RECALC_VARIABLES + i * 2) * 4, SeekOrigin.Begin);
                                this.CmdMemory.Read(bs3, 0, 8);
                                Dirs.Add(BitConverter.ToUInt64(bs3, 0));
                            }
                            try
                            {
                                for (int j = 0; j < this.VarMemories.Count;)
                                {
                                    if (!Dirs.Contains(VarMemories[j].Key))
                                    {
                                        this.VarMemories[j].Value.Close();
                                        this.VarMemories.Remove(this.VarMemories[j]);
                                    }
                                    else
                                    {
                                        j++;
                                    }
                                }
                            }
                            catch
                            {
                            }
                            try
                            {
                                // The service receives the full list of directories that remain,
                                // not only the ones that were pruned.
                                this.serviceClient.UpdateUserDirectories(Dirs);
                            }
                            catch
                            {
                            }

                        }

                        this.CmdMutex.ReleaseMutex();
                        return;
                    }
                    catch
                    {
                        this.CmdMutex.ReleaseMutex();
                        return;
                    }
                }
            }
        }


        /// <summary>
        /// Closes and drops every cached stream whose parent id is missing from Dirs. It sends no
        /// command and does not check the subsystem, so the caller supplies the list. An empty list
        /// empties the cache. A null list throws inside the loop as soon as the cache has an entry,
        /// and the empty catch swallows that.
        /// </summary>
        internal void CleanupVariable(IList<ulong> Dirs)
        {
            lock (this.VarMemories)
            {
                try
                {
                    for (int j = 0; j < this.VarMemories.Count;)
                    {
                        // If a Close or Contains call throws, the catch ends the whole pass, and
                        // the remaining entries stay unchecked.
                        if (!Dirs.Contains(VarMemories[j].Key))
                        {
                            this.VarMemories[j].Value.Close();
                            this.VarMemories.Remove(this.VarMemories[j]);
                        }
                        else
                        {
                            j++;
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Lists the direct children of Parent, or of the root when Parent is null. All returned
        /// variables share the parent's cached or newly opened stream.
        /// </summary>
        public KsReturn<UserVariable[]> GetVariables(UserVariable Parent = null)
        {
            if (!this.SubsystemIsRunningInt(false).Value)
            {
                return new KsReturn<UserVariable[]>(KsError.errSubsystemNotRunning);
            }

            lock (this.VarMemories)
            {
                MemoryOffset offset = new MemoryOffset();
                ulong ParentId = 0;
                if (Parent != null)
                {
                    ParentId = Parent.Id;
                }
                KsReturn<UserVariable[]> ksRet = LockExecute<KsReturn<UserVariable[]>>(KsFunctions.fctGetVariables,
                                                 new Action(() =>
                                                 {
                                                     // This write goes to whatever position the new
                                                     // MemoryOffset starts at, before ParentId is placed
                                                     // at byte 16.
                                                     this.SetParam(offset, BitConverter.GetBytes(1024));
                                                     offset.Offset = 16;
                                                     this.SetParam(offset, BitConverter.GetBytes(ParentId));
                                                 }),

                                                 new Func<KsReturn<UserVariable[]>>(() =>
                                                 {
                                                     // The entry count is read from byte 12 of the reply.
                                                     offset.Offset = 12;
                                                     int Cnt = BitConverter.ToInt32(GetParam(offset, 4), 0);

                                                     // A count of 0 gives an empty array. The stream is
                                                     // still looked up and opened afterwards.
                                                     UserVariable[] vars = new UserVariable[Cnt];
                                                     for (int i = 0; i < Cnt; i++)
                                                     {
                                                         // Entries are VARIABLE_DATA_SIZE words apart. Entry
                                                         // i starts at byte (GET_VARIABLES_RET + i ×
                                                         // VARIABLE_DATA_SIZE) × 4, so each entry moves
                                                         // VARIABLE_DATA_SIZE × 4 bytes further.
                                                         offset.Offset = ((int)KsMemoryIndex._6_KS_MEMORY_INDEX_GET_VARIABLES_RET + i * KsConstValues._38_VARIABLE_DATA_SIZE) * 4;

                                                         vars[i] = new UserVariable();
                                                         vars[i].Id = BitConverter.ToUInt64(GetParam(offset, 8), 0);
                                                         // The name follows the 8-byte id because GetParam
                                                         // advances the offset. It is 128 bytes of UTF-16,
                                                         // and the NUL padding of shorter names is trimmed
                                                         // off.
                                                         vars[i].Name = Encoding.Unicode.GetString(GetParam(offset, 128)).Trim('\0');
                                                         // The type sits in a separate index range with the
                                                         // same stride, so the offset is recomputed instead
                                                         // of advanced.
                                                         offset.Offset = ((int)KsMemoryIndex._42_KS_MEMORY_INDEX_GET_VARIABLES_RET_TYPE + i * KsConstValues._38_VARIABLE_DATA_SIZE) * 4;
                                                         vars[i].Type = (KsLogDataType)BitConverter.ToInt32(GetParam(offset, 4), 0);
                                                         // Offset is read from the 4 bytes right after the
                                                         // type, since the offset has already advanced past
                                                         // it.
                                                         vars[i].Offset = BitConverter.ToInt32(GetParam(offset, 4), 0);
                                                         // ParentId is not read from the reply. Every listed
                                                         // variable gets the parent id the caller asked
                                                         // about.
                                                         vars[i].ParentId = ParentId;
                                                     }

                                                     return new KsReturn<UserVariable[]>(KsError.errNoError, vars);
                                                 }),

                                                 new Func<KsError, KsReturn<UserVariable[]>>((KsError ksErr) =>
                                                 {
                                                     return new KsReturn<UserVariable[]>(ksErr);
                                                 }));

                if ((ksRet.ErrorId == KsError.errNoError) && (ksRet.Value != null))
                {
                    Stream stream = null;
                    try
                    {
                        // This lookup is the same as AddVariable's. When the parent is not cached,
                        // the open-by-name path below creates the cache entry.
                        var x = this.VarMemories.First(e => e.Key == ParentId);
                        stream = x.Value;
                    }
                    catch
                    {
                        try
                        {
                            string VarMemName = "KsUserVariables";
                            if (this.instance > 0)
                            {
                                VarMemName += "_" + this.instance.ToString();
                            }
                            if (ParentId != 0)
                            {
                                VarMemName += String.Format("_{0:x16}", ParentId);
                            }
                            stream = RTSharedMemory.OpenExisting(VarMemName);
                            this.VarMemories.Add(new KeyValuePair<ulong, RTSharedMemory>(ParentId, (RTSharedMemory)stream));
                        }
                        catch
                        {
                            return new KsReturn<UserVariable[]>(KsError.errVariableUnavailable);
                        }
                    }
                    // Every element gets the same stream reference, matching the per-parent cache.
                    for (int i = 0; i < ksRet.Value.Length; i++)
                    {
                        ksRet.Value[i].Memory = stream;
                    }
                }

                return ksRet;
            }
        }

        /// <summary>
        /// Sends trigger slot Index with all fields of Source, packed back to back from the
        /// MemoryOffset's starting position. Success maps to errNoError, failure to the returned
        /// error code. Unlike the variable calls, this does not check the subsystem or lock
        /// VarMemories.
        /// </summary>
        public KsError SetTrigger(int Index, McTriggerSource Source)
        {
            MemoryOffset offset = new MemoryOffset();

            return LockExecute<KsError>(KsFunctions.fctSetTrigger,
                                         new Action(() =>
                                         {
                                             // The fields are written one after another with no
                                             // explicit offsets, because SetParam advances the
                                             // offset. Their order and widths must match the read
                                             // order in GetTrigger and GetTriggers.
                                             this.SetParam(offset, BitConverter.GetBytes(Index));
                                             this.SetParam(offset, BitConverter.GetBytes((int)Source.SourceType));
                                             this.SetParam(offset, BitConverter.GetBytes((int)Source.Type));
                                             // Source.Value is read back as an 8-byte double, and
                                             // SourceHandle as an 8-byte unsigned integer.
                                             this.SetParam(offset, BitConverter.GetBytes(Source.Value));
                                             this.SetParam(offset, BitConverter.GetBytes(Source.SourceHandle));
                                             this.SetParam(offset, BitConverter.GetBytes(Source.SourceIndex));
                                             this.SetParam(offset, BitConverter.GetBytes(Source.SourceBitOffset));
                                             this.SetParam(offset, BitConverter.GetBytes((int)Source.DataType));
                                             this.SetParam(offset, BitConverter.GetBytes((int)Source.Variable));
                                         }),
                                         new Func<KsError>(() =>
                                         {
                                             return KsError.errNoError;
                                         }),
                                         new Func<KsError, KsError>((KsError ksErr) =>
                                         {
                                             return ksErr;
                                         }));
        }

        /// <summary>
        /// Requests trigger slot Index and decodes one McTriggerSource. The reader continues with
        /// the same MemoryOffset the writer advanced past the 4-byte index, so the reply is read
        /// from where the index ended, unless LockExecute moves that position.
        /// </summary>
        public KsReturn<McTriggerSource> GetTrigger(int Index)
        {
            MemoryOffset offset = new MemoryOffset();

            return LockExecute<KsReturn<McTriggerSource>>(KsFunctions.fctGetTrigger,
                                         new Action(() =>
                                         {
                                             this.SetParam(offset, BitConverter.GetBytes(Index));
                                         }),
                                         new Func<KsReturn<McTriggerSource>>(() =>
                                         {
                                             // One trigger record is 4+4+8+8+4+4+4+4 = 40 bytes:
                                             // source type, trigger type, value, handle, index,
                                             // bit offset, data type and variable.
                                             McTriggerSource value = new McTriggerSource();
                                             value.SourceType = (McTriggerSourceType)BitConverter.ToInt32(GetParam(offset, 4), 0);
                                             value.Type = (McTriggerType)BitConverter.ToInt32(GetParam(offset, 4), 0);
                                             value.Value = BitConverter.ToDouble(GetParam(offset, 8), 0);
                                             value.SourceHandle = BitConverter.ToUInt64(GetParam(offset, 8), 0);
                                             value.SourceIndex = BitConverter.ToInt32(GetParam(offset, 4), 0);
                                             value.SourceBitOffset = BitConverter.ToInt32(GetParam(offset, 4), 0);
                                             value.DataType = (KsLogDataType)BitConverter.ToInt32(GetParam(offset, 4), 0);
                                             value.Variable = (McTriggerVariableType)BitConverter.ToInt32(GetParam(offset, 4), 0);
                                             return new KsReturn<McTriggerSource>(KsError.errNoError, value);
                                         }),
                                         new Func<KsError, KsReturn<McTriggerSource>>((KsError ksErr) =>
                                         {
                                             return new KsReturn<McTriggerSource>(ksErr);
                                         }));
        }

        /// <summary>
        /// Sends fctGetTriggers with no parameters, then reads a 4-byte count followed by that many
        /// 40-byte trigger records, packed back to back. For example, a count of 3 reads 4 + 3 × 40
        /// = 124 bytes.
        /// </summary>
        KsReturn<IList<McTriggerSource>> IApiInternal.GetTriggers()
        {
            MemoryOffset offset = new MemoryOffset();

            return LockExecute<KsReturn<IList<McTriggerSource>>>(KsFunctions.fctGetTriggers,
                                         new Action(() =>
                                         {
                                         }),
                                         new Func<KsReturn<IList<McTriggerSource>>>(() =>
                                         {
                                             IList<McTriggerSource> values = new List<McTriggerSource>();

                                             // A count of 0 or less skips the loop and gives an
                                             // empty list with errNoError.
                                             int cnt = BitConverter.ToInt32(GetParam(offset, 4), 0);

                                             for (int i = 0; i < cnt; i++)
                                             {
                                                 // The element is added before its fields are set, so
                                                 // values[i] always refers to the record being
                                                 // decoded.
                                                 values.Add(new McTriggerSource());
                                                 values[i].SourceType = (McTriggerSourceType)BitConverter.ToInt32(GetParam(offset, 4), 0);
                                                 values[i].Type = (McTriggerType)BitConverter.ToInt32(GetParam(offset, 4), 0);
                                                 values[i].Value = BitConverter.ToDouble(GetParam(offset, 8), 0);
                                                 values[i].SourceHandle = BitConverter.ToUInt64(GetParam(offset, 8), 0);
                                                 values[i].SourceIndex = BitConverter.ToInt32(GetParam(offset, 4), 0);
                                                 values[i].SourceBitOffset = BitConverter.ToInt32(GetParam(offset, 4), 0);
                                                 values[i].DataType = (KsLogDataType)BitConverter.ToInt32(GetParam(offset, 4), 0);
                                                 values[i].Variable = (McTriggerVariableType)BitConverter.ToInt32(GetParam(offset, 4), 0);
                                             }

                                             return new KsReturn<IList<McTriggerSource>>(KsError.errNoError, values);
                                         }),
                                         new Func<KsError, KsReturn<IList<McTriggerSource>>>((KsError ksErr) =>
                                         {
                                             return new KsReturn<IList<McTriggerSource>>(ksErr);
                                         }));
        }
    }
}
