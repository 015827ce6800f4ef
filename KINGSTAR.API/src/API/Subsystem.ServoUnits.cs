/*
 * Sends servo configuration commands to another party through a shared memory block, one command
 * per call, and returns that party's reply. Each public method takes the in-process MemoryLock and
 * then hAPIMutex, checks CheckLinkStatus, clears APISMemSize bytes at APIOffset, and writes a
 * 4-byte command id at offset 0x0, the servo Index at 0x8 and its own arguments from 0xc. It then
 * resets hAPIAckEvt, signals hAPICmdEvt and waits for the acknowledgement, after which the 4-byte
 * value at offset 0x4 is read back and returned as a ReturnCode. The methods differ only in the
 * command id and in the arguments they pack. They share KSMSharedMem, its stream position and the
 * three synchronisation objects, and each takes the lock and the mutex in the same order.
 */
using System;
using System.Text;
using System.IO;
using RennoLix.RTX64.RTAPI.Threading;

namespace RennoLix.KINGSTAR.API
{
    public partial class Subsystem
    {
        public partial class ServoAmplifier : IServoAmplifier
        {
            #region Pitch Ratio

            /// <summary>
            /// Changes the pitch of a servo to Ratio.
            /// </summary>
            /// <param name="Index">Servo Index</param>
            /// <param name="Ratio">Ratio to change the pitch</param>
            /// <returns></returns> 
            public ReturnCode SetPitchRatio(int Index, double Ratio)
            {
                // MemoryLock keeps threads of this process from interleaving their writes to the
                // shared block and their moves of the KSMSharedMem stream position. hAPIMutex is
                // taken inside it, so the lock is always held first.
                lock (MemoryLock)
                {
                    // Waits for hAPIMutex with a timeout of 1000, a tenth of the acknowledgement
                    // wait below. On timeout the call returns LinkBusy without touching the block,
                    // and it does not release the mutex because it never owned it.
                    if (!(hAPIMutex.WaitOne(1000)))
                    {
                        return ReturnCode.LinkBusy;
                    }

                    // From here the mutex is owned, so each return path below releases it before
                    // returning, including the exception path.
                    try
                    {
                        // The link is checked only once the mutex is held, and a failed check
                        // returns WrongEnv before anything is written to the block.
                        if (CheckLinkStatus() == false)
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        //Set the API command Id : 63 for pitch ratio

                        Byte[] buffer = BitConverter.GetBytes(63);

                        // A zero-filled array as long as the whole command area. It is written
                        // first so that bytes this command leaves unset, including the reply slot
                        // at offset 0x4, read as zero rather than as values left by an earlier
                        // command.
                        Byte[] buffer2 = new Byte[APISMemSize];

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(buffer2, 0, APISMemSize);

                        //Set the API command Id

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // The id fills bytes 0x0..0x3. Bytes 0x4..0x7 are kept for the reply, so
                        // arguments start at 0x8.
                        KSMSharedMem.Write(buffer, 0, buffer.Length);

                        KSMSharedMem.Seek(APIOffset + 0x8, SeekOrigin.Begin);
                        // Index is a 4-byte int at 0x8..0xb, and Ratio follows as an 8-byte double
                        // at 0xc..0x13, both in the host byte order that BitConverter uses.
                        buffer = BitConverter.GetBytes(Index); ;
                        KSMSharedMem.Write(buffer, 0, buffer.Length);

                        KSMSharedMem.Seek(APIOffset + 0xc, SeekOrigin.Begin);
                        buffer = BitConverter.GetBytes(Ratio); ;
                        KSMSharedMem.Write(buffer, 0, buffer.Length);

                        //Reset SHM position
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        // Send event to KSM
                        hAPIAckEvt.Reset();
                        // The acknowledgement event was reset just before the command event is
                        // set. Without the reset, a signal left over from an earlier command could
                        // end the wait below before this command is handled.
                        hAPICmdEvt.Set();

                        // Waits up to 10000 for the acknowledgement. On timeout the call returns
                        // Failed and does not read the reply slot.
                        if (hAPIAckEvt.WaitOne(10000) == false)
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }
                        else
                        {
                            //Read() return code 
                            KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                            // buffer is reused for the reply. It still holds the 8 bytes of Ratio,
                            // so reading 4 bytes into it fits.
                            KSMSharedMem.Read(buffer, 0, 4);

                            //Reset SHM position
                            KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                            hAPIMutex.ReleaseMutex();
                            // The reply int is cast straight to ReturnCode. A value with no
                            // matching member comes back as an unnamed enum value instead of being
                            // rejected.
                            return (ReturnCode)BitConverter.ToInt32(buffer, 0);
                        }
                    }
                    catch
                    {
                        // Any exception raised after the mutex was taken, from a seek, write, read
                        // or event call, lands here. The mutex is released and the call reports
                        // Failed.
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }
            #endregion

            #region Conversion Rates

            /// <summary>
            /// Packs command 64 with four fields. Index is an int at 0x8, Numerator a double at
            /// 0xc, Denominator a double at 0x14 and the Reverse flag an int at 0x1c, so the fields
            /// end at 0x20, 32 bytes into the block.
            /// </summary>
            public ReturnCode SetCountsPerUnit(int Index, double Numerator, double Denominator, bool Reverse)
            {
                // Same lock-then-mutex order as every other command here, so no two commands share
                // the block at once.
                lock (MemoryLock)
                {
                    // A busy mutex after 1000 gives LinkBusy with nothing written.
                    if (!(hAPIMutex.WaitOne(1000)))
                    {
                        return ReturnCode.LinkBusy;
                    }

                    try
                    {
                        // WrongEnv is returned after the mutex is released.
                        if (CheckLinkStatus() == false)
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        //Set the API command Id : 
                        int Activeval = 0;
                        // The block holds 4-byte fields, so the bool is sent as an int: true gives
                        // 1 and false gives 0.
                        if (Reverse)
                        {
                            Activeval = 1;
                        }
                        int CommandId = 64;

                        Byte[] buffer = BitConverter.GetBytes(CommandId);

                        Byte[] buffer2 = new Byte[APISMemSize];

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // The cleared area starts at APIOffset, the same origin as every field
                        // offset below, so any field not written keeps zero.
                        KSMSharedMem.Write(buffer2, 0, APISMemSize);

                        //Set the API command Id
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(buffer, 0, buffer.Length);

                        KSMSharedMem.Seek(APIOffset + 0x8, SeekOrigin.Begin);
                        buffer = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(buffer, 0, buffer.Length);

                        KSMSharedMem.Seek(APIOffset + 0xc, SeekOrigin.Begin);
                        buffer = BitConverter.GetBytes(Numerator);
                        KSMSharedMem.Write(buffer, 0, buffer.Length);

                        // Numerator occupies 0xc..0x13, so Denominator follows directly at 0x14,
                        // which is 0xc plus 8.
                        KSMSharedMem.Seek(APIOffset + 0x14, SeekOrigin.Begin);
                        buffer = BitConverter.GetBytes(Denominator);
                        KSMSharedMem.Write(buffer, 0, buffer.Length);

                        // The flag goes at 0x1c, which is 0x14 plus 8, right after the Denominator
                        // double.
                        KSMSharedMem.Seek(APIOffset + 0x1c, SeekOrigin.Begin);
                        buffer = BitConverter.GetBytes(Activeval);
                        KSMSharedMem.Write(buffer, 0, buffer.Length);

                        //Reset SHM position
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        // Send event to KSM
                        hAPIAckEvt.Reset();
                        // Signals the command only after every field is written and the
                        // acknowledgement event is reset.
                        hAPICmdEvt.Set();

                        // A missing acknowledgement within 10000 gives Failed.
                        if (hAPIAckEvt.WaitOne(10000) == false)
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }
                        else
                        {
                            //Read() return code 
                            KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                            // buffer last held the 4-byte flag, exactly the size of the reply int
                            // read back here.
                            KSMSharedMem.Read(buffer, 0, 4);

                            //Reset SHM position
                            KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                            hAPIMutex.ReleaseMutex();
                            // The command's result is whatever int the other side left at offset
                            // 0x4, cast to ReturnCode.
                            return (ReturnCode)BitConverter.ToInt32(buffer, 0);
                        }
                    }
                    catch
                    {
                        // Exceptions release the mutex and map to Failed.
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }


            /// <summary>
            /// Uses the same field layout as SetCountsPerUnit but command id 65, so the two are
            /// told apart only by the id at offset 0x0.
            /// </summary>
            public ReturnCode SetInternalCountsPerUnit(int Index, double Numerator, double Denominator, bool Reverse)
            {
                lock (MemoryLock)
                {
                    // A LinkBusy timeout leaves the block untouched.
                    if (!(hAPIMutex.WaitOne(1000)))
                    {
                        return ReturnCode.LinkBusy;
                    }

                    try
                    {
                        if (CheckLinkStatus() == false)
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        //Set the API command Id : 
                        int Activeval = 0;
                        // Reverse becomes 1 or 0 in a 4-byte int.
                        if (Reverse)
                        {
                            Activeval = 1;
                        }
                        // This id is the only byte-level difference from SetCountsPerUnit.
                        int CommandId = 65;

                        Byte[] buffer = BitConverter.GetBytes(CommandId);

                        Byte[] buffer2 = new Byte[APISMemSize];

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // Zeroing the whole area first means the bytes past this command's last
                        // field at 0x1f stay zero.
                        KSMSharedMem.Write(buffer2, 0, APISMemSize);

                        //Set the API command Id
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(buffer, 0, buffer.Length);

                        // Index at 0x8, then Numerator and Denominator as doubles at 0xc and 0x14,
                        // then the flag at 0x1c.
                        KSMSharedMem.Seek(APIOffset + 0x8, SeekOrigin.Begin);
                        buffer = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(buffer, 0, buffer.Length);

                        KSMSharedMem.Seek(APIOffset + 0xc, SeekOrigin.Begin);
                        buffer = BitConverter.GetBytes(Numerator);
                        KSMSharedMem.Write(buffer, 0, buffer.Length);

                        KSMSharedMem.Seek(APIOffset + 0x14, SeekOrigin.Begin);
                        buffer = BitConverter.GetBytes(Denominator);
                        KSMSharedMem.Write(buffer, 0, buffer.Length);

                        KSMSharedMem.Seek(APIOffset + 0x1c, SeekOrigin.Begin);
                        buffer = BitConverter.GetBytes(Activeval);
                        KSMSharedMem.Write(buffer, 0, buffer.Length);

                        //Reset SHM position
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        // Send event to KSM
                        hAPIAckEvt.Reset();
                        // Acknowledgement reset precedes the command signal, as in the other
                        // commands.
                        hAPICmdEvt.Set();

                        if (hAPIAckEvt.WaitOne(10000) == false)
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }
                        else
                        {
                            //Read() return code 
                            KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                            // The reply is read into the 4-byte flag buffer.
                            KSMSharedMem.Read(buffer, 0, 4);

                            //Reset SHM position
                            KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                            hAPIMutex.ReleaseMutex();
                            // The mutex is released before the reply is returned as a ReturnCode.
                            return (ReturnCode)BitConverter.ToInt32(buffer, 0);
                        }
                    }
                    catch
                    {
                        // Failure of any step after the mutex was taken gives Failed.
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }
            #endregion

            #region Misc

            /// <summary>
            /// ReverseTorquePolarity this function reverses the polarity of the torque demand sent to the servo amplifier.
            /// </summary>
            /// <param name="Index">Servo Index</param>
            /// <param name="Reverse">true: Reverse polarity</param>
            /// <returns></returns> 
            public ReturnCode ReverseTorquePolarity(int Index, bool Reverse)
            {
                // Command 66 follows the same lock, mutex, link-check, write, signal and reply
                // sequence as the other commands.
                lock (MemoryLock)
                {
                    if (!(hAPIMutex.WaitOne(1000)))
                    {
                        // Timeout on the mutex gives LinkBusy.
                        return ReturnCode.LinkBusy;
                    }

                    try
                    {
                        if (CheckLinkStatus() == false)
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        //Set the API command Id : 66 for torque polarity.
                        int Activeval = 0;
                        // The polarity flag is encoded as int 1 when Reverse is true, and
                        // otherwise stays 0.
                        if (Reverse)
                        {
                            Activeval = 1;
                        }

                        // Command 66 carries only Index at 0x8 and the flag at 0xc..0xf.
                        // Everything after 0x10 stays zero from the clearing step.
                        Byte[] buffer = BitConverter.GetBytes(66);

                        Byte[] buffer2 = new Byte[APISMemSize];

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // Clearing must come before the field writes; done afterwards, it would
                        // erase them.
                        KSMSharedMem.Write(buffer2, 0, APISMemSize);

                        //Set the API command Id
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(buffer, 0, buffer.Length);

                        KSMSharedMem.Seek(APIOffset + 0x8, SeekOrigin.Begin);
                        buffer = BitConverter.GetBytes(Index); ;
                        KSMSharedMem.Write(buffer, 0, buffer.Length);

                        KSMSharedMem.Seek(APIOffset + 0xc, SeekOrigin.Begin);
                        // A 4-byte int here, not a double, so this field ends at 0x10.
                        buffer = BitConverter.GetBytes(Activeval);
                        KSMSharedMem.Write(buffer, 0, buffer.Length);

                        //Reset SHM position
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        // Send event to KSM
                        hAPIAckEvt.Reset();
                        // The other side is signalled only after Index and the flag are in place.
                        hAPICmdEvt.Set();

                        // Timeout gives Failed.
                        if (hAPIAckEvt.WaitOne(10000) == false)
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }
                        else
                        {
                            //Read() return code 
                            KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                            // buffer holds the 4-byte flag, which matches the reply size.
                            KSMSharedMem.Read(buffer, 0, 4);

                            //Reset SHM position
                            KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                            hAPIMutex.ReleaseMutex();
                            return (ReturnCode)BitConverter.ToInt32(buffer, 0);
                        }
                    }
                    catch
                    {
                        // Exceptions release the mutex and return Failed.
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// SetRealUnits enables motion to be commanded using real units, such as mm/sec instead of counts/sec.
            /// </summary>
            /// <param name="Index">Servo Index</param>
            /// <param name="Active">true: use real unit commands</param>
            /// <returns></returns> 
            public ReturnCode SetRealUnits(int Index, bool Active)
            {
                // Command 67 follows the same sequence as the other commands.
                lock (MemoryLock)
                {
                    // LinkBusy if the mutex stays taken past the timeout.
                    if (!(hAPIMutex.WaitOne(1000)))
                    {
                        return ReturnCode.LinkBusy;
                    }

                    try
                    {
                        if (CheckLinkStatus() == false)
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        //Set the API command Id : 
                        int CommandId = 67;
                        // Active becomes 1, otherwise 0, sent as a 4-byte int at 0xc.
                        int Activeval = 0;
                        if (Active)
                        {
                            Activeval = 1;
                        }

                        Byte[] buffer = BitConverter.GetBytes(CommandId);

                        // The zero block is allocated anew on each call and written over the full
                        // command area.
                        Byte[] buffer2 = new Byte[APISMemSize];

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(buffer2, 0, APISMemSize);

                        //Set the API command Id
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(buffer, 0, buffer.Length);

                        // Index at 0x8 and the flag at 0xc, the same two-field layout as
                        // ReverseTorquePolarity, told apart only by the id.
                        KSMSharedMem.Seek(APIOffset + 0x8, SeekOrigin.Begin);
                        buffer = BitConverter.GetBytes(Index); ;
                        KSMSharedMem.Write(buffer, 0, buffer.Length);

                        KSMSharedMem.Seek(APIOffset + 0xc, SeekOrigin.Begin);
                        buffer = BitConverter.GetBytes(Activeval);
                        KSMSharedMem.Write(buffer, 0, buffer.Length);

                        //Reset SHM position
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        // Send event to KSM
                        hAPIAckEvt.Reset();
                        // Signal is raised after the acknowledgement reset, so only a fresh
                        // acknowledgement ends the wait.
                        hAPICmdEvt.Set();

                        if (hAPIAckEvt.WaitOne(10000) == false)
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }
                        else
                        {
                            //Read() return code 
                            KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                            // Reads the reply int from offset 0x4 into the 4-byte flag buffer.
                            KSMSharedMem.Read(buffer, 0, 4);

                            //Reset SHM position
                            KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                            hAPIMutex.ReleaseMutex();
                            return (ReturnCode)BitConverter.ToInt32(buffer, 0);
                        }
                    }
                    catch
                    {
                        // Exceptions map to Failed after releasing the mutex.
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Change the polarity of the encoder to Reverse the motion 
            /// Note that velocity target always has to be positive.
            /// </summary>
            /// <param name="Index"> Servo Index</param>
            /// <param name="Active"> true to Reverse the motion</param>
            /// <returns></returns> 
            public ReturnCode Reverse(int Index, bool Active)
            {
                // Command 68 uses the two-field layout of index and int flag.
                lock (MemoryLock)
                {
                    // A mutex timeout gives LinkBusy.
                    if (!(hAPIMutex.WaitOne(1000)))
                    {
                        return ReturnCode.LinkBusy;
                    }

                    try
                    {
                        if (CheckLinkStatus() == false)
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        //Set the API command Id : 
                        int CommandId = 68;
                        // Active maps to 1, and false leaves 0.
                        int Activeval = 0;
                        if (Active)
                        {
                            Activeval = 1;
                        }

                        Byte[] buffer = BitConverter.GetBytes(CommandId);

                        Byte[] buffer2 = new Byte[APISMemSize];

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // The whole command area is zeroed before the id and fields are written.
                        KSMSharedMem.Write(buffer2, 0, APISMemSize);

                        //Set the API command Id
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(buffer, 0, buffer.Length);

                        KSMSharedMem.Seek(APIOffset + 0x8, SeekOrigin.Begin);
                        buffer = BitConverter.GetBytes(Index); ;
                        KSMSharedMem.Write(buffer, 0, buffer.Length);

                        KSMSharedMem.Seek(APIOffset + 0xc, SeekOrigin.Begin);
                        buffer = BitConverter.GetBytes(Activeval);
                        KSMSharedMem.Write(buffer, 0, buffer.Length);

                        //Reset SHM position
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        // Send event to KSM
                        hAPIAckEvt.Reset();
                        // Hands the filled block to the other side only after the acknowledgement
                        // reset.
                        hAPICmdEvt.Set();

                        // A missing acknowledgement gives Failed, with the reply slot unread.
                        if (hAPIAckEvt.WaitOne(10000) == false)
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }
                        else
                        {
                            //Read() return code 
                            KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                            // The reply is copied into the flag buffer, which is 4 bytes long.
                            KSMSharedMem.Read(buffer, 0, 4);

                            //Reset SHM position
                            KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                            hAPIMutex.ReleaseMutex();
                            return (ReturnCode)BitConverter.ToInt32(buffer, 0);
                        }
                    }
                    catch
                    {
                        // Exceptions release the mutex and return Failed.
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Use Internal position as feedback for a done motion instead of encoder
            /// </summary>
            /// <param name="Index"> Servo Index</param>
            /// <param name="Active"> true to use internal position</param>
            /// <returns></returns> 
            public ReturnCode UseInternalPosition(int Index, bool Active)
            {
                // Command 69 uses the same two-field layout as command 68.
                lock (MemoryLock)
                {
                    // LinkBusy when the mutex cannot be taken in time.
                    if (!(hAPIMutex.WaitOne(1000)))
                    {
                        return ReturnCode.LinkBusy;
                    }

                    try
                    {
                        if (CheckLinkStatus() == false)
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        //Set the API command Id : 
                        int CommandId = 69;
                        // The flag is 1 for Active and 0 otherwise.
                        int Activeval = 0;
                        if (Active)
                        {
                            Activeval = 1;
                        }

                        Byte[] buffer = BitConverter.GetBytes(CommandId);

                        Byte[] buffer2 = new Byte[APISMemSize];

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // Stale fields from an earlier, longer command are cleared here.
                        KSMSharedMem.Write(buffer2, 0, APISMemSize);

                        //Set the API command Id
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(buffer, 0, buffer.Length);

                        KSMSharedMem.Seek(APIOffset + 0x8, SeekOrigin.Begin);
                        buffer = BitConverter.GetBytes(Index); ;
                        KSMSharedMem.Write(buffer, 0, buffer.Length);

                        KSMSharedMem.Seek(APIOffset + 0xc, SeekOrigin.Begin);
                        buffer = BitConverter.GetBytes(Activeval);
                        KSMSharedMem.Write(buffer, 0, buffer.Length);

                        //Reset SHM position
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        // Send event to KSM
                        hAPIAckEvt.Reset();
                        // The command is signalled once the index and flag are written.
                        hAPICmdEvt.Set();

                        if (hAPIAckEvt.WaitOne(10000) == false)
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }
                        else
                        {
                            //Read() return code 
                            KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                            // Reply read from offset 0x4 into the reused 4-byte buffer.
                            KSMSharedMem.Read(buffer, 0, 4);

                            //Reset SHM position
                            KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                            hAPIMutex.ReleaseMutex();
                            return (ReturnCode)BitConverter.ToInt32(buffer, 0);
                        }
                    }
                    catch
                    {
                        // Any exception gives Failed after releasing the mutex.
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }
            #endregion

            #region PID Config

            /// <summary>
            /// This functions change the PID parameters of the desire servo.
            /// </summary>
            /// <param name="Index">Servo Index</param>
            /// <param name="Kp">Position gain</param>
            /// <param name="Ki">Speed integral gain</param>
            /// <param name="Kd">Speed Derivative gain</param>
            /// <param name="RgDelay">Reference generator delay</param>
            /// <param name="RgFactor">Reference generator factor</param>
            /// <returns></returns> 
            public ReturnCode ConfigPid(int Index, double Kp, double Ki, double Kd, double RgDelay, double RgFactor)
            {

                // Command 71 writes six fields, the most of any command here, using the same lock,
                // mutex and acknowledgement sequence.
                lock (MemoryLock)
                {
                    // LinkBusy on a mutex timeout.
                    if (!(hAPIMutex.WaitOne(1000)))
                    {
                        return ReturnCode.LinkBusy;
                    }

                    try
                    {
                        if (CheckLinkStatus() == false)
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        //Set the API command Id : 71 for PID parameters
                        int CommandId = 71;

                        // 71 is written at 0x0, and Index follows at 0x8 as in every other
                        // command.
                        Byte[] buffer = BitConverter.GetBytes(CommandId);

                        Byte[] buffer2 = new Byte[APISMemSize];

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // Clearing the full area first keeps unset bytes past 0x34 zero.
                        KSMSharedMem.Write(buffer2, 0, APISMemSize);

                        //Set the API command Id
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(buffer, 0, buffer.Length);

                        KSMSharedMem.Seek(APIOffset + 0x8, SeekOrigin.Begin);
                        buffer = BitConverter.GetBytes(Index); ;
                        KSMSharedMem.Write(buffer, 0, buffer.Length);

                        KSMSharedMem.Seek(APIOffset + 0xc, SeekOrigin.Begin);
                        buffer = BitConverter.GetBytes(Kp); ;
                        KSMSharedMem.Write(buffer, 0, buffer.Length);

                        // Each gain is an 8-byte double, so the slots step by 8 from 0xc: Kp at
                        // 0xc, Ki at 0x14, Kd at 0x1c, RgDelay at 0x24 and RgFactor at 0x2c. The
                        // fields end at 0x34, 52 bytes into the block.
                        KSMSharedMem.Seek(APIOffset + 0xc + 0x08, SeekOrigin.Begin);
                        buffer = BitConverter.GetBytes(Ki); ;
                        KSMSharedMem.Write(buffer, 0, buffer.Length);

                        KSMSharedMem.Seek(APIOffset + 0xc + 0x10, SeekOrigin.Begin);
                        buffer = BitConverter.GetBytes(Kd); ;
                        KSMSharedMem.Write(buffer, 0, buffer.Length);

                        KSMSharedMem.Seek(APIOffset + 0xc + 0x18, SeekOrigin.Begin);
                        buffer = BitConverter.GetBytes(RgDelay); ;
                        KSMSharedMem.Write(buffer, 0, buffer.Length);

                        // 0xc plus 0x20 is 0x2c, or 44, the fifth double slot after the index.
                        KSMSharedMem.Seek(APIOffset + 0xc + 0x20, SeekOrigin.Begin);
                        buffer = BitConverter.GetBytes(RgFactor); ;
                        KSMSharedMem.Write(buffer, 0, buffer.Length);
                        //Reset SHM position
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        // Send event to KSM
                        hAPIAckEvt.Reset();
                        // All five doubles are in place before the command is signalled.
                        hAPICmdEvt.Set();

                        // Timeout after 10000 gives Failed.
                        if (hAPIAckEvt.WaitOne(10000) == false)
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }
                        else
                        {
                            //Read() return code 
                            KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                            // buffer still holds the 8 bytes of RgFactor, so reading the 4-byte
                            // reply into it fits.
                            KSMSharedMem.Read(buffer, 0, 4);

                            //Reset SHM position
                            KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                            hAPIMutex.ReleaseMutex();
                            // The mutex is released before the reply int is returned as a
                            // ReturnCode.
                            return (ReturnCode)BitConverter.ToInt32(buffer, 0);
                        }
                    }
                    catch
                    {
                        // Exceptions release the mutex and return Failed.
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }
            #endregion
        }
    }
}
