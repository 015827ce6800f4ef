/*
 * Sends slave-management and output-write requests for an IO module through the shared memory
 * stream KSMSharedMem at APIOffset, and returns the other side's reply as a ReturnCode. Every
 * method runs the same exchange. It takes MemoryLock and then hAPIMutex within 1000 ms, checks the
 * link and zeroes APISMemSize bytes. It then writes a command number at offset 0 and its
 * parameters from offset 8 on, resets hAPIAckEvt and sets hAPICmdEvt. Once the acknowledgement
 * arrives within 10000 ms, any reply fields are read from the same area, and the int at offset 4
 * becomes the return value. After the mutex is acquired, it is released on each exit, including
 * the exception path, which returns Failed.
 */
using System;
using System.IO;
using System.Text;
using RennoLix.RTX64.RTAPI.Threading;

namespace RennoLix.KINGSTAR.API
{
    /// <summary>Subsystem class definition, implementation of the IApiSubsystem interface.</summary>
    public partial class Subsystem : IApiSubsystem
    {
        #region IO Module class Definition

        /// <summary>IO Module class definition, implementation of IIOModule interface.</summary>
        public partial class IOModule : IIOModule
        {
            #region Slave Management Functions

            /// <summary>
            /// Sends command 105 with a full slave description at fixed offsets and returns the
            /// status left at offset 4. Here the index goes at offset 132 rather than 8, because
            /// offsets 8 to 127 carry the description. The name is at 8, five 32-bit fields start
            /// at 72, four 16-bit fields at 92, and three more 32-bit fields at 116. GetDetails
            /// reads the same offsets, so a layout change must be made in both.
            /// </summary>
            public ReturnCode Configure(int Index, SlaveStatus Details)
            {
                // MemoryLock serialises callers within this process, and hAPIMutex is held around
                // the shared region for the whole exchange. Both stay held until the reply has
                // been read.
                lock (MemoryLock)
                {
                    // Waits at most 1000 ms for the mutex. On timeout nothing has been written,
                    // and LinkBusy is returned without a release, since the mutex was never owned.
                    if (!(hAPIMutex.WaitOne(1000)))
                    {
                        return ReturnCode.LinkBusy;
                    }

                    try
                    {
                        // If the link check fails, the mutex is released before returning
                        // WrongEnv, and the shared region is left untouched.
                        if (CheckLinkStatus() == false)
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        // The command number is encoded as four bytes in the machine's byte order,
                        // the same order BitConverter uses for every field below.
                        byte[] Writebuf = BitConverter.GetBytes(105);

                        // Zeroing the whole area first means every field this request does not
                        // write, such as bytes 100 to 115, reads as zero instead of as data left
                        // from an earlier command.
                        byte[] Zerobuffer = new byte[APISMemSize];

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(Zerobuffer, 0, APISMemSize);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(Writebuf, 0, Writebuf.Length);
                        // The index sits at 4 + 128 = 132, past the description block, instead of
                        // at 8 as in the other commands.
                        KSMSharedMem.Seek(APIOffset + 4 + 128, SeekOrigin.Begin);
                        Writebuf = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(Writebuf, 0, Writebuf.Length);
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        Writebuf = new byte[64];
                        // A null name becomes an empty string so the encoder gets a string. Zero
                        // bytes are then written, and the 64-byte name field keeps its zero fill.
                        if (Details.Name == null)
                        {
                            Details.Name = "";
                        }
                        // ASCII gives one byte per character, so a 10-character name fills bytes 8
                        // to 17 and the rest of the field stays zero, which GetDetails trims off
                        // on reading.
                        Writebuf = Encoding.ASCII.GetBytes(Details.Name);
                        KSMSharedMem.Write(Writebuf, 0, Writebuf.Length);
                        KSMSharedMem.Seek(APIOffset + 8 + 64, SeekOrigin.Begin);
                        // The first five 32-bit fields sit at 72 + 4n: VendorId at 72, ProductCode
                        // 76, RevisionNumber 80, SerialNumber 84, SlaveId 88.
                        Writebuf = BitConverter.GetBytes(Details.VendorId);
                        KSMSharedMem.Write(Writebuf, 0, 4);
                        KSMSharedMem.Seek(APIOffset + 12 + 64, SeekOrigin.Begin);
                        Writebuf = BitConverter.GetBytes(Details.ProductCode);
                        KSMSharedMem.Write(Writebuf, 0, 4);
                        KSMSharedMem.Seek(APIOffset + 16 + 64, SeekOrigin.Begin);
                        Writebuf = BitConverter.GetBytes(Details.RevisionNumber);
                        KSMSharedMem.Write(Writebuf, 0, 4);
                        KSMSharedMem.Seek(APIOffset + 20 + 64, SeekOrigin.Begin);
                        Writebuf = BitConverter.GetBytes(Details.SerialNumber);
                        KSMSharedMem.Write(Writebuf, 0, 4);
                        KSMSharedMem.Seek(APIOffset + 24 + 64, SeekOrigin.Begin);
                        Writebuf = BitConverter.GetBytes(Details.SlaveId);
                        KSMSharedMem.Write(Writebuf, 0, 4);
                        KSMSharedMem.Seek(APIOffset + 28 + 64, SeekOrigin.Begin);
                        // The 16-bit fields follow at 92, 94, 96 and 98, and exactly two bytes are
                        // written for each.
                        Writebuf = BitConverter.GetBytes(Details.AliasAddress);
                        KSMSharedMem.Write(Writebuf, 0, 2);
                        KSMSharedMem.Seek(APIOffset + 28 + 2 + 64, SeekOrigin.Begin);
                        Writebuf = BitConverter.GetBytes(Details.PhysAddress);
                        KSMSharedMem.Write(Writebuf, 0, 2);
                        KSMSharedMem.Seek(APIOffset + 28 + 4 + 64, SeekOrigin.Begin);
                        // SlaveState is cast to ushort so it fits the 2-byte slot that GetDetails
                        // casts back to EcatState.
                        Writebuf = BitConverter.GetBytes((ushort)Details.SlaveState);
                        KSMSharedMem.Write(Writebuf, 0, 2);
                        KSMSharedMem.Seek(APIOffset + 28 + 6 + 64, SeekOrigin.Begin);
                        Writebuf = BitConverter.GetBytes(Details.Status);
                        KSMSharedMem.Write(Writebuf, 0, 2);
                        // 32 + 12 + 8 + 64 = 116, so InputLength, OutputLength and CycleTime land
                        // at 116, 120 and 124.
                        KSMSharedMem.Seek(APIOffset + 32 + 12 + 8 + 64, SeekOrigin.Begin);
                        Writebuf = BitConverter.GetBytes(Details.InputLength);
                        KSMSharedMem.Write(Writebuf, 0, 4);
                        KSMSharedMem.Seek(APIOffset + 36 + 12 + 8 + 64, SeekOrigin.Begin);
                        Writebuf = BitConverter.GetBytes(Details.OutputLength);
                        KSMSharedMem.Write(Writebuf, 0, 4);
                        KSMSharedMem.Seek(APIOffset + 40 + 12 + 8 + 64, SeekOrigin.Begin);
                        Writebuf = BitConverter.GetBytes(Details.CycleTime);
                        KSMSharedMem.Write(Writebuf, 0, 4);
                        // The position returns to APIOffset before signalling, which is where
                        // every method leaves the stream.
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // Resetting the acknowledgement before setting the command event keeps a
                        // signal left from an earlier exchange from satisfying the wait below.
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        // If no acknowledgement arrives within 10000 ms, the mutex is released and
                        // Failed is returned without reading anything back.
                        if (!(hAPIAckEvt.WaitOne(10000)))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        // The status at offset 4 is read into the 4-byte buffer left over from
                        // CycleTime.
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(Writebuf, 0, 4);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();

                        // The raw int is cast to ReturnCode without range checks, so whatever
                        // value sits at offset 4 is passed through as is.
                        return (ReturnCode)BitConverter.ToInt32(Writebuf, 0);
                    }
                    catch (Exception)
                    {
                        // The first mutex wait is outside the try, so this path is only reached
                        // while the mutex is owned, and releasing it here is valid.
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Sends command 106 with the index at offset 8. Once acknowledged, it fills Details
            /// from the same offsets Configure writes and returns the status at offset 4. On
            /// LinkBusy, WrongEnv or timeout no field is assigned.
            /// </summary>
            public ReturnCode GetDetails(int Index, ref SlaveStatus Details)
            {
                lock (MemoryLock)
                {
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

                        byte[] Writebuf = BitConverter.GetBytes(106);

                        byte[] Zerobuffer = new byte[APISMemSize];

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(Zerobuffer, 0, APISMemSize);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // Only the command and the index are written. The rest of the area stays
                        // zero until the reply fills it.
                        KSMSharedMem.Write(Writebuf, 0, Writebuf.Length);
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        Writebuf = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(Writebuf, 0, Writebuf.Length);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        if (!(hAPIAckEvt.WaitOne(10000)))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        // A fresh 64-byte buffer is needed because Writebuf still holds the 4-byte
                        // index, and Read fills only as much as the buffer given. The name is read
                        // from offset 8, the same bytes the index was written to.
                        Writebuf = new byte[64];

                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        KSMSharedMem.Read(Writebuf, 0, 64);
                        // Trim strips NUL characters from both ends, so "Drive" followed by 59
                        // zero bytes yields "Drive". Interior zeros and spaces are kept.
                        Details.Name = (new string(Encoding.ASCII.GetChars(Writebuf))).Trim(new Char[] { '\0' });
                        // The buffer size changes from 4 to 2 and back to match each field's
                        // width, and every conversion reads from index 0 of the current buffer.
                        Writebuf = new byte[4];
                        KSMSharedMem.Seek(APIOffset + 8 + 64, SeekOrigin.Begin);
                        KSMSharedMem.Read(Writebuf, 0, 4);
                        Details.VendorId = BitConverter.ToUInt32(Writebuf, 0);
                        KSMSharedMem.Seek(APIOffset + 12 + 64, SeekOrigin.Begin);
                        KSMSharedMem.Read(Writebuf, 0, 4);
                        Details.ProductCode = BitConverter.ToUInt32(Writebuf, 0);
                        KSMSharedMem.Seek(APIOffset + 16 + 64, SeekOrigin.Begin);
                        KSMSharedMem.Read(Writebuf, 0, 4);
                        Details.RevisionNumber = BitConverter.ToUInt32(Writebuf, 0);
                        KSMSharedMem.Seek(APIOffset + 20 + 64, SeekOrigin.Begin);
                        KSMSharedMem.Read(Writebuf, 0, 4);
                        Details.SerialNumber = BitConverter.ToUInt32(Writebuf, 0);
                        KSMSharedMem.Seek(APIOffset + 24 + 64, SeekOrigin.Begin);
                        KSMSharedMem.Read(Writebuf, 0, 4);
                        Details.SlaveId = BitConverter.ToUInt32(Writebuf, 0);
                        Writebuf = new byte[2];
                        KSMSharedMem.Seek(APIOffset + 28 + 64, SeekOrigin.Begin);
                        KSMSharedMem.Read(Writebuf, 0, 2);
                        Details.AliasAddress = BitConverter.ToUInt16(Writebuf, 0);
                        KSMSharedMem.Seek(APIOffset + 28 + 2 + 64, SeekOrigin.Begin);
                        KSMSharedMem.Read(Writebuf, 0, 2);
                        Details.PhysAddress = BitConverter.ToUInt16(Writebuf, 0);
                        KSMSharedMem.Seek(APIOffset + 28 + 4 + 64, SeekOrigin.Begin);
                        KSMSharedMem.Read(Writebuf, 0, 2);
                        // The stored ushort is cast straight to EcatState, so values outside the
                        // enum's named members come through unchanged.
                        Details.SlaveState = (EcatState)BitConverter.ToUInt16(Writebuf, 0);
                        KSMSharedMem.Seek(APIOffset + 28 + 6 + 64, SeekOrigin.Begin);
                        KSMSharedMem.Read(Writebuf, 0, 2);
                        Details.Status = BitConverter.ToUInt16(Writebuf, 0);
                        Writebuf = new byte[4];
                        KSMSharedMem.Seek(APIOffset + 32 + 12 + 8 + 64, SeekOrigin.Begin);
                        KSMSharedMem.Read(Writebuf, 0, 4);
                        Details.InputLength = BitConverter.ToUInt32(Writebuf, 0);
                        KSMSharedMem.Seek(APIOffset + 36 + 12 + 8 + 64, SeekOrigin.Begin);
                        KSMSharedMem.Read(Writebuf, 0, 4);
                        Details.OutputLength = BitConverter.ToUInt32(Writebuf, 0);
                        KSMSharedMem.Seek(APIOffset + 40 + 12 + 8 + 64, SeekOrigin.Begin);
                        KSMSharedMem.Read(Writebuf, 0, 4);
                        Details.CycleTime = BitConverter.ToUInt32(Writebuf, 0);
                        // The status is read last, after all detail fields, into the 4-byte buffer
                        // from CycleTime.
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(Writebuf, 0, 4);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();

                        return (ReturnCode)BitConverter.ToInt32(Writebuf, 0);
                    }
                    catch (Exception)
                    {
                        // Fields are assigned one at a time as they are read, so an exception
                        // partway through can leave Details partly updated while Failed is
                        // returned.
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Sends command 107 with the index at offset 8 and the alias as a 32-bit value at
            /// offset 12, then returns the status at offset 4. Nothing else is read back.
            /// </summary>
            public ReturnCode SetAlias(int Index, int Alias)
            {
                lock (MemoryLock)
                {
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

                        byte[] Writebuf = BitConverter.GetBytes(107);

                        byte[] Zerobuffer = new byte[APISMemSize];

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(Zerobuffer, 0, APISMemSize);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(Writebuf, 0, Writebuf.Length);
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        Writebuf = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(Writebuf, 0, Writebuf.Length);
                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        Writebuf = BitConverter.GetBytes(Alias);
                        KSMSharedMem.Write(Writebuf, 0, Writebuf.Length);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        if (!(hAPIAckEvt.WaitOne(10000)))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        // Writebuf holds the 4-byte Alias encoding at this point, which is large
                        // enough to receive the status.
                        KSMSharedMem.Read(Writebuf, 0, 4);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();

                        return (ReturnCode)BitConverter.ToInt32(Writebuf, 0);
                    }
                    catch (Exception)
                    {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Sends command 253 with the index at offset 8. After acknowledgement it reads the
            /// alias from offset 12, the slot SetAlias writes, and then the status at offset 4.
            /// </summary>
            public ReturnCode GetAlias(int Index, ref int Alias)
            {
                lock (MemoryLock)
                {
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

                        byte[] Writebuf = BitConverter.GetBytes(253);

                        byte[] Zerobuffer = new byte[APISMemSize];

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(Zerobuffer, 0, APISMemSize);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(Writebuf, 0, Writebuf.Length);
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        Writebuf = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(Writebuf, 0, Writebuf.Length);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        if (!(hAPIAckEvt.WaitOne(10000)))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        KSMSharedMem.Read(Writebuf, 0, 4);
                        // Alias takes whatever sits at offset 12 whatever the status turns out to
                        // be. Because the area was zeroed, a reply that leaves offset 12 untouched
                        // yields 0. On LinkBusy, WrongEnv or timeout, the caller's value is kept.
                        Alias = BitConverter.ToInt32(Writebuf, 0);
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(Writebuf, 0, 4);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();

                        return (ReturnCode)BitConverter.ToInt32(Writebuf, 0);
                    }
                    catch (Exception)
                    {
                        // If an exception occurs after the alias read, Alias already holds the new
                        // value even though Failed is returned.
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            #endregion

            #region Data writing functions

            /// <summary>
            /// Sends command 108 with the index at 8, BitOffset at 12 and the value as a 32-bit 1
            /// or 0 at 16, then returns the status at offset 4. BitOffset is passed on unchecked.
            /// </summary>
            public ReturnCode WriteOutputBit(int Index, int BitOffset, bool Value)
            {
                lock (MemoryLock)
                {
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

                        // Hex first holds the command number and is reused below for the encoded
                        // bit value.
                        int Hex = 108;
                        byte[] Writebuf = BitConverter.GetBytes(Hex);

                        byte[] Zerobuffer = new byte[APISMemSize];

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(Zerobuffer, 0, APISMemSize);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(Writebuf, 0, Writebuf.Length);
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        Writebuf = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(Writebuf, 0, Writebuf.Length);
                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        Writebuf = BitConverter.GetBytes(BitOffset);
                        KSMSharedMem.Write(Writebuf, 0, Writebuf.Length);
                        KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
                        // True becomes 1 and false 0, written as four bytes, so offsets 16 to 19
                        // are set either way.
                        Hex = 0;
                        if (Value)
                        {
                            Hex = 1;
                        }
                        Writebuf = BitConverter.GetBytes(Hex);
                        KSMSharedMem.Write(Writebuf, 0, Writebuf.Length);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        if (!(hAPIAckEvt.WaitOne(10000)))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        // The 4-byte encoding of the bit value is reused as the receive buffer for
                        // the status.
                        KSMSharedMem.Read(Writebuf, 0, 4);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();

                        return (ReturnCode)BitConverter.ToInt32(Writebuf, 0);
                    }
                    catch (Exception)
                    {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Sends command 109 with the index at 8, WordOffset at 12 and the 16-bit value at 16,
            /// and returns the status at offset 4. The offset and value are written unchecked.
            /// </summary>
            public ReturnCode WriteOutputWord(int Index, int WordOffset, ushort Value)
            {
                lock (MemoryLock)
                {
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

                        byte[] Writebuf = BitConverter.GetBytes(109);

                        byte[] Zerobuffer = new byte[APISMemSize];

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(Zerobuffer, 0, APISMemSize);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(Writebuf, 0, Writebuf.Length);
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        Writebuf = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(Writebuf, 0, Writebuf.Length);
                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        Writebuf = BitConverter.GetBytes(WordOffset);
                        KSMSharedMem.Write(Writebuf, 0, Writebuf.Length);
                        KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
                        // A ushort converts to two bytes, so only offsets 16 and 17 are written,
                        // and 18 and 19 keep their zero fill.
                        Writebuf = BitConverter.GetBytes(Value);
                        KSMSharedMem.Write(Writebuf, 0, Writebuf.Length);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        if (!(hAPIAckEvt.WaitOne(10000)))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        // After the value write Writebuf is only 2 bytes long, so a 4-byte array
                        // is needed. Reading 4 bytes into the old buffer would throw and end in
                        // Failed.
                        Writebuf = new byte[4];
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(Writebuf, 0, 4);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();

                        return (ReturnCode)BitConverter.ToInt32(Writebuf, 0);
                    }
                    catch (Exception)
                    {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// The same exchange as WriteOutputWord under command 110, with ByteOffset written to
            /// offset 12 unchanged.
            /// </summary>
            public ReturnCode WriteOutputWordB(int Index, int ByteOffset, ushort Value)
            {
                lock (MemoryLock)
                {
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

                        byte[] Writebuf = BitConverter.GetBytes(110);

                        byte[] Zerobuffer = new byte[APISMemSize];

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(Zerobuffer, 0, APISMemSize);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(Writebuf, 0, Writebuf.Length);
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        Writebuf = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(Writebuf, 0, Writebuf.Length);
                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        Writebuf = BitConverter.GetBytes(ByteOffset);
                        KSMSharedMem.Write(Writebuf, 0, Writebuf.Length);
                        KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
                        // The 2-byte value fills offsets 16 and 17, and 18 and 19 stay zero from
                        // the clear.
                        Writebuf = BitConverter.GetBytes(Value);
                        KSMSharedMem.Write(Writebuf, 0, Writebuf.Length);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        if (!(hAPIAckEvt.WaitOne(10000)))
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        // As in WriteOutputWord, the 2-byte value buffer cannot hold the 4-byte
                        // status, so a new array is allocated.
                        Writebuf = new byte[4];
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(Writebuf, 0, 4);
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIMutex.ReleaseMutex();

                        return (ReturnCode)BitConverter.ToInt32(Writebuf, 0);
                    }
                    catch (Exception)
                    {
                        // Every exception from the stream or the events ends here with the mutex
                        // released and Failed returned.
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            #endregion
        }

        #endregion
    }
}
