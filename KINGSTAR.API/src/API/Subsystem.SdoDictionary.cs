/*
 * Each method runs one request/reply exchange with another party over a shared-memory region at
 * APIOffset in KSMSharedMem. The steps are: take MemoryLock, then hAPIMutex, check the link, zero
 * the region, write a command code at offset 0, SlaveID at offset 8 and parameters from offset 12,
 * signal hAPICmdEvt, wait for hAPIAckEvt, then read the results and a status word from offset 4.
 * The methods differ only in command code, parameter layout and how the reply bytes are decoded
 * into the caller's arrays or description objects. Every path that holds the mutex releases it
 * before returning. Busy, link and timeout failures map to LinkBusy, WrongEnv and Failed.
 */
using RennoLix.RTX64.RTAPI.Threading;
using System;
using System.Linq;
using System.IO;
using System.Windows;
using RennoLix.RTX64.RTAPI;
using System.Net.NetworkInformation;
using System.Text;
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.API
{
    public partial class Subsystem : IApiSubsystem
    {
                public partial class SdoObject : ISdoObject
        {
            /// <summary>
            /// Asks for a list of 16-bit values for SlaveID and ListType and always hands back a
            /// newly allocated Data array, replacing whatever the caller passed. The request
            /// carries the region size minus 20 at offset 16. The reply gives a byte count at
            /// offset 20 and the payload from offset 24.
            /// </summary>
            public ReturnCode ReadODList(int SlaveID, int ListType, ref UInt16[] Data)
            {
                // MemoryLock keeps this process's threads from interleaving their Seek/Write/Read
                // sequences on the one shared stream. hAPIMutex, taken next, guards the same
                // region against the other side of the exchange.
                lock (MemoryLock)
                {

                    // Waits at most one second for the mutex. On timeout it returns LinkBusy
                    // without touching shared memory, and nothing is released because the mutex
                    // was never acquired.
                    if (hAPIMutex.WaitOne(1000) == false)
                        return ReturnCode.LinkBusy;

                    try
                    {

                        // The catch below only runs on exceptions, so this early return must
                        // release the mutex itself before reporting WrongEnv.
                        if (CheckLinkStatus() == false) { hAPIMutex.ReleaseMutex(); return ReturnCode.WrongEnv; }


                        byte[] iDataIn;
                        // iRef1 is an all-zero buffer as large as the whole region. Writing it
                        // clears bytes left by an earlier command, so unused parameter fields read
                        // as zero. The same array is reused later as the receive buffer.
                        byte[] iRef1 = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(iRef1, 0, APISMemSize);


                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // The command code occupies offset 0 to 3 and offset 4 holds the reply
                        // status read back later. SlaveID follows at offset 8 and command-specific
                        // fields start at 12, the same layout used by every method here.
                        iDataIn = BitConverter.GetBytes(239);
                        KSMSharedMem.Write(iDataIn, 0, iDataIn.Length);

                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        iDataIn = BitConverter.GetBytes(SlaveID);
                        KSMSharedMem.Write(iDataIn, 0, iDataIn.Length);

                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        iDataIn = BitConverter.GetBytes((Int32)ListType);
                        KSMSharedMem.Write(iDataIn, 0, iDataIn.Length);

                        KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
                        // The capacity is derived from APISMemSize: for a 1024-byte region this
                        // writes 1004.
                        iDataIn = BitConverter.GetBytes((Int32)(APISMemSize - 20));
                        KSMSharedMem.Write(iDataIn, 0, iDataIn.Length);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        // The acknowledgement is reset before the command is signalled so that an
                        // acknowledgement still set from a previous exchange cannot satisfy the
                        // wait below.
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        // Allows ten seconds for the reply. On timeout the mutex is released and
                        // Failed returned, and the region keeps whatever the request or a late
                        // reply left in it.
                        if (hAPIAckEvt.WaitOne(10000) == false) { hAPIMutex.ReleaseMutex(); return ReturnCode.Failed; }

                        uint iSize;
                        KSMSharedMem.Seek(APIOffset + 20, SeekOrigin.Begin);
                        // iDataIn still holds the four bytes produced by the last GetBytes of an
                        // Int32, so it serves as a four-byte receive buffer here.
                        KSMSharedMem.Read(iDataIn, 0, 4);
                        iSize = BitConverter.ToUInt32(iDataIn, 0);

                        KSMSharedMem.Seek(APIOffset + 24, SeekOrigin.Begin);
                        // If the reported byte count exceeds the length of iRef1, Read throws and
                        // the catch turns it into Failed.
                        KSMSharedMem.Read(iRef1, 0, (Int32)iSize);

                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        // The status word from offset 4 is kept in iDataIn until the final
                        // conversion to ReturnCode.
                        KSMSharedMem.Read(iDataIn, 0, 4);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        // The mutex is released before decoding, because the words are built only
                        // from the local copy in iRef1.
                        hAPIMutex.ReleaseMutex();


                        // Entries come from consecutive byte pairs in machine byte order. With
                        // iSize 6 there are three entries, from bytes 0–1, 2–3 and 4–5. With 7 the
                        // last byte is dropped, and with 0 Data is an empty array.
                        Data = new UInt16[iSize / 2];
                        for (int i = 0; i < iSize / 2; i++)
                            Data[i] = (UInt16)BitConverter.ToUInt16(iRef1, 2 * i);

                        return (ReturnCode)BitConverter.ToInt32(iDataIn, 0);

                    } //End try block
                    catch
                    {

                        // Any exception inside the try ends here, with the mutex released and
                        // Failed returned in place of the status from shared memory.
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;

                    } //End catch block

                } //End lock block

            } //End ReadODList

            /// <summary>
            /// Sends Object.Index for SlaveID and fills DataType, MaxSubIndex, ObjectCode and Name
            /// on the same object in place. Fields not assigned below keep the caller's values.
            /// </summary>
            public ReturnCode ReadObjectDescription(int SlaveID, ref SdoObjectDescription Object)
            {
                lock (MemoryLock)
                {

                    if (hAPIMutex.WaitOne(1000) == false)
                        return ReturnCode.LinkBusy;

                    try
                    {

                        if (CheckLinkStatus() == false) { hAPIMutex.ReleaseMutex(); return ReturnCode.WrongEnv; }


                        byte[] iDataIn;
                        byte[] iRef1 = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(iRef1, 0, APISMemSize);


                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        iDataIn = BitConverter.GetBytes(240);
                        KSMSharedMem.Write(iDataIn, 0, iDataIn.Length);

                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        iDataIn = BitConverter.GetBytes(SlaveID);
                        KSMSharedMem.Write(iDataIn, 0, iDataIn.Length);

                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        iDataIn = BitConverter.GetBytes(Object.Index);
                        KSMSharedMem.Write(iDataIn, 0, iDataIn.Length);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        if (hAPIAckEvt.WaitOne(10000) == false) { hAPIMutex.ReleaseMutex(); return ReturnCode.Failed; }


                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        // Reads 70 bytes starting at offset 12, so iRef1[i] mirrors offset 12+i.
                        // DataType comes from offset 14, MaxSubIndex from 16, ObjectCode from 17
                        // and a 64-byte name field from 18 to 81.
                        KSMSharedMem.Read(iRef1, 0, 64 + 6);//70
                        Object.DataType = BitConverter.ToUInt16(iRef1, 2);
                        Object.MaxSubIndex = (byte)iRef1[4];
                        Object.ObjectCode = (byte)iRef1[5];
                        byte[] shortArray = new byte[64];
                        Array.Copy(iRef1, 6, shortArray, 0, 64);// From 6
                        // The name is decoded as ASCII, so bytes above 0x7F become '?'. Trim('\0')
                        // strips zero padding at both ends: "ABC" followed by 61 zero bytes yields
                        // "ABC".
                        Object.Name = new string(Encoding.ASCII.GetChars(shortArray)).Trim('\0');

                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(iDataIn, 0, 4);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        hAPIMutex.ReleaseMutex();

                        // The status was read after the description fields, so on a non-success
                        // status Object may already hold values decoded from the reply area.
                        return (ReturnCode)BitConverter.ToInt32(iDataIn, 0);

                    } //End try block
                    catch
                    {

                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;

                    } //End catch block

                } //End lock block

            } //End ReadObjectDescription

            /// <summary>
            /// Sends Entry.Index, SubIndex and ValueInfo for SlaveID. It fills DataType, BitLength
            /// and ObjectAccess and replaces Entry.Data with a new array holding the entry's value
            /// bytes.
            /// </summary>
            public ReturnCode ReadEntryDescription(int SlaveID, ref SdoEntryDescription Entry)
            {
                lock (MemoryLock)
                {

                    if (hAPIMutex.WaitOne(1000) == false)
                        return ReturnCode.LinkBusy;

                    try
                    {

                        if (CheckLinkStatus() == false) { hAPIMutex.ReleaseMutex(); return ReturnCode.WrongEnv; }


                        byte[] iDataIn;
                        byte[] iRef1 = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(iRef1, 0, APISMemSize);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        iDataIn = BitConverter.GetBytes(241);
                        KSMSharedMem.Write(iDataIn, 0, iDataIn.Length);

                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        iDataIn = BitConverter.GetBytes(SlaveID);
                        KSMSharedMem.Write(iDataIn, 0, iDataIn.Length);

                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        iDataIn = BitConverter.GetBytes(Entry.Index);
                        KSMSharedMem.Write(iDataIn, 0, iDataIn.Length);

                        KSMSharedMem.Seek(APIOffset + 12 + 2, SeekOrigin.Begin);
                        // Both SubIndex and ValueInfo are written as two-byte Int16 values, and
                        // the ValueInfo write starts one byte later at 15. The request therefore
                        // carries SubIndex's low byte at 14 and ValueInfo's two bytes at 15–16.
                        iDataIn = BitConverter.GetBytes((Int16)Entry.SubIndex);
                        KSMSharedMem.Write(iDataIn, 0, iDataIn.Length);

                        KSMSharedMem.Seek(APIOffset + 12 + 2 + 1, SeekOrigin.Begin);
                        iDataIn = BitConverter.GetBytes((Int16)Entry.ValueInfo);
                        KSMSharedMem.Write(iDataIn, 0, iDataIn.Length);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        if (hAPIAckEvt.WaitOne(10000) == false) { hAPIMutex.ReleaseMutex(); return ReturnCode.Failed; }

                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        // Reads 74 bytes from offset 12, so iRef1[i] mirrors offset 12+i. DataType
                        // sits at 16, BitLength at 18, ObjectAccess at 20 and the value bytes
                        // start at 22, which is iRef1[10].
                        KSMSharedMem.Read(iRef1, 0, 74);
                        Entry.DataType = BitConverter.ToUInt16(iRef1, 4);
                        Entry.BitLength = BitConverter.ToUInt16(iRef1, 6);
                        Entry.ObjectAccess = BitConverter.ToUInt16(iRef1, 8);
                        // The byte count is BitLength divided by 8 with integer division. A
                        // BitLength of 16 gives 2 bytes and 12 gives 1. Anything below 8 gives an
                        // empty array.
                        Entry.Data = new byte[Entry.BitLength / 8];
                        Array.Copy(iRef1, 10, Entry.Data, 0, Entry.BitLength / 8);


                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(iDataIn, 0, 4);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        hAPIMutex.ReleaseMutex();

                        return (ReturnCode)BitConverter.ToInt32(iDataIn, 0);

                    } //End try block
                    catch
                    {

                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;

                    } //End catch block

                } //End lock block

            } //End ReadEntryDescription


            /// <summary>
            /// Sends an addressing set (mac, ip, subnet, gateway, dns and an ASCII name) for
            /// SlaveID. Only the status word comes back, and no caller data is modified.
            /// </summary>
            public ReturnCode SetEoEIp(int SlaveID, UInt64 mac, UInt64 ip, UInt64 subnet, UInt64 gateway, UInt64 dns, string dnsName)
            {
                lock (MemoryLock)
                {

                    if (hAPIMutex.WaitOne(1000) == false)
                        return ReturnCode.LinkBusy;

                    try
                    {

                        if (CheckLinkStatus() == false) { hAPIMutex.ReleaseMutex(); return ReturnCode.WrongEnv; }


                        byte[] iDataIn;
                        byte[] iRef1 = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(iRef1, 0, APISMemSize);


                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        iDataIn = BitConverter.GetBytes(225);
                        KSMSharedMem.Write(iDataIn, 0, iDataIn.Length);

                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        iDataIn = BitConverter.GetBytes(SlaveID);
                        KSMSharedMem.Write(iDataIn, 0, iDataIn.Length);

                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        iDataIn = BitConverter.GetBytes(mac);
                        KSMSharedMem.Write(iDataIn, 0, iDataIn.Length);

                        KSMSharedMem.Seek(APIOffset + 20, SeekOrigin.Begin);
                        iDataIn = BitConverter.GetBytes(ip);
                        KSMSharedMem.Write(iDataIn, 0, iDataIn.Length);

                        KSMSharedMem.Seek(APIOffset + 24, SeekOrigin.Begin);
                        iDataIn = BitConverter.GetBytes(subnet);
                        KSMSharedMem.Write(iDataIn, 0, iDataIn.Length);

                        KSMSharedMem.Seek(APIOffset + 28, SeekOrigin.Begin);
                        iDataIn = BitConverter.GetBytes(gateway);
                        KSMSharedMem.Write(iDataIn, 0, iDataIn.Length);

                        KSMSharedMem.Seek(APIOffset + 32, SeekOrigin.Begin);
                        iDataIn = BitConverter.GetBytes(dns);
                        KSMSharedMem.Write(iDataIn, 0, iDataIn.Length);

                        KSMSharedMem.Seek(APIOffset + 36, SeekOrigin.Begin);
                        // A null name is treated as empty: nothing is written, so the name field
                        // stays as the zeroes from the clearing write.
                        if(dnsName==null)
                        {
                            dnsName = "";
                        }
                        // ASCII encoding replaces characters outside the ASCII range with '?'. No
                        // terminator is appended; the zeroes already in the cleared region follow
                        // the text.
                        iDataIn = System.Text.Encoding.ASCII.GetBytes(dnsName);
                        KSMSharedMem.Write(iDataIn, 0, iDataIn.Length);

                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        if (hAPIAckEvt.WaitOne(10000) == false) { hAPIMutex.ReleaseMutex(); return ReturnCode.Failed; }


                        // A fresh four-byte buffer is needed because iDataIn now holds the name
                        // bytes. With an empty name that array is zero-length, and reading four
                        // bytes into it would throw.
                        iDataIn = BitConverter.GetBytes(0);
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(iDataIn, 0, 4);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        hAPIMutex.ReleaseMutex();

                        return (ReturnCode)BitConverter.ToInt32(iDataIn, 0);

                    } //End try block
                    catch
                    {

                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;

                    } //End catch block

                } //End lock block

            } //End SetEoeIp


            /// <summary>
            /// Sends Port, ObIndex, ObSubIndex and Length as Int32 values at offsets 12, 16, 20 and
            /// 24. It then copies Length reply bytes from offset 28 into the caller's Value array,
            /// which is filled in place and never reallocated.
            /// </summary>
            public ReturnCode AoeSdoRead(int SlaveID, int Port, int ObIndex, int ObSubIndex, int Length, ref byte[] Value)
            {

                lock (MemoryLock)
                {

                    if (hAPIMutex.WaitOne(1000) == false)
                        return ReturnCode.LinkBusy;

                    try
                    {

                        if (CheckLinkStatus() == false) { hAPIMutex.ReleaseMutex(); return ReturnCode.WrongEnv; }


                        byte[] iDataIn;
                        byte[] iRef1 = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(iRef1, 0, APISMemSize);


                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        iDataIn = BitConverter.GetBytes(227);
                        KSMSharedMem.Write(iDataIn, 0, iDataIn.Length);

                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        iDataIn = BitConverter.GetBytes(SlaveID);
                        KSMSharedMem.Write(iDataIn, 0, iDataIn.Length);

                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        iDataIn = BitConverter.GetBytes((Int32)Port);
                        KSMSharedMem.Write(iDataIn, 0, iDataIn.Length);

                        KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
                        iDataIn = BitConverter.GetBytes((Int32)ObIndex);
                        KSMSharedMem.Write(iDataIn, 0, iDataIn.Length);

                        KSMSharedMem.Seek(APIOffset + 20, SeekOrigin.Begin);
                        iDataIn = BitConverter.GetBytes((Int32)ObSubIndex);
                        KSMSharedMem.Write(iDataIn, 0, iDataIn.Length);

                        KSMSharedMem.Seek(APIOffset + 24, SeekOrigin.Begin);
                        iDataIn = BitConverter.GetBytes((Int32)Length);
                        KSMSharedMem.Write(iDataIn, 0, iDataIn.Length);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        if (hAPIAckEvt.WaitOne(10000) == false) { hAPIMutex.ReleaseMutex(); return ReturnCode.Failed; }

                        KSMSharedMem.Seek(APIOffset + 28, SeekOrigin.Begin);
                        // Value must be non-null and at least Length bytes long. Otherwise Read
                        // throws, and the catch releases the mutex and returns Failed.
                        KSMSharedMem.Read(Value, 0, Length);

                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(iDataIn, 0, 4);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        hAPIMutex.ReleaseMutex();

                        return (ReturnCode)BitConverter.ToInt32(iDataIn, 0);

                    } //End try block
                    catch
                    {

                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;

                    } //End catch block

                } //End lock block

            } //End AoeSdoRead


            /// <summary>
            /// Uses the same header layout as the read above, then places Length bytes of Value at
            /// offset 28 before signalling, so the payload is in the region when the command is
            /// raised.
            /// </summary>
            public ReturnCode AoeSdoWrite(int SlaveID, int Port, int ObIndex, int ObSubIndex, byte[] Value, int Length)
            {

                lock (MemoryLock)
                {

                    if (hAPIMutex.WaitOne(1000) == false)
                        return ReturnCode.LinkBusy;

                    try
                    {

                        if (CheckLinkStatus() == false) { hAPIMutex.ReleaseMutex(); return ReturnCode.WrongEnv; }


                        byte[] iDataIn;
                        byte[] iRef1 = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(iRef1, 0, APISMemSize);


                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        iDataIn = BitConverter.GetBytes(228);
                        KSMSharedMem.Write(iDataIn, 0, iDataIn.Length);

                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        iDataIn = BitConverter.GetBytes(SlaveID);
                        KSMSharedMem.Write(iDataIn, 0, iDataIn.Length);

                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        iDataIn = BitConverter.GetBytes((Int32)Port);
                        KSMSharedMem.Write(iDataIn, 0, iDataIn.Length);

                        KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
                        iDataIn = BitConverter.GetBytes((Int32)ObIndex);
                        KSMSharedMem.Write(iDataIn, 0, iDataIn.Length);

                        KSMSharedMem.Seek(APIOffset + 20, SeekOrigin.Begin);
                        iDataIn = BitConverter.GetBytes((Int32)ObSubIndex);
                        KSMSharedMem.Write(iDataIn, 0, iDataIn.Length);

                        KSMSharedMem.Seek(APIOffset + 24, SeekOrigin.Begin);
                        iDataIn = BitConverter.GetBytes((Int32)Length);
                        KSMSharedMem.Write(iDataIn, 0, iDataIn.Length);

                        KSMSharedMem.Seek(APIOffset + 28, SeekOrigin.Begin);
                        // If Length exceeds Value's length, Write throws before the command event
                        // is set, so no command is issued and Failed is returned.
                        KSMSharedMem.Write(Value, 0, Length);


                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        if (hAPIAckEvt.WaitOne(10000) == false) { hAPIMutex.ReleaseMutex(); return ReturnCode.Failed; }


                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(iDataIn, 0, 4);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        hAPIMutex.ReleaseMutex();

                        return (ReturnCode)BitConverter.ToInt32(iDataIn, 0);

                    } //End try block
                    catch
                    {

                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;

                    } //End catch block

                } //End lock block

            } //End AoeSdoWrite


            /// <summary>
            /// Same exchange as the dictionary read above, but the two address fields are UInt32
            /// IndexGroup and IndexOffset, written as four bytes each at offsets 16 and 20.
            /// </summary>
            public ReturnCode AoeRead(int SlaveID, int Port, UInt32 IndexGroup, UInt32 IndexOffset, int Length, ref byte[] Value)
            {

                lock (MemoryLock)
                {

                    if (hAPIMutex.WaitOne(1000) == false)
                        return ReturnCode.LinkBusy;

                    try
                    {

                        if (CheckLinkStatus() == false) { hAPIMutex.ReleaseMutex(); return ReturnCode.WrongEnv; }


                        byte[] iDataIn;
                        byte[] iRef1 = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(iRef1, 0, APISMemSize);


                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        iDataIn = BitConverter.GetBytes(229);
                        KSMSharedMem.Write(iDataIn, 0, iDataIn.Length);

                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        iDataIn = BitConverter.GetBytes(SlaveID);
                        KSMSharedMem.Write(iDataIn, 0, iDataIn.Length);

                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        iDataIn = BitConverter.GetBytes((Int32)Port);
                        KSMSharedMem.Write(iDataIn, 0, iDataIn.Length);

                        KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
                        iDataIn = BitConverter.GetBytes(IndexGroup);
                        KSMSharedMem.Write(iDataIn, 0, iDataIn.Length);

                        KSMSharedMem.Seek(APIOffset + 20, SeekOrigin.Begin);
                        iDataIn = BitConverter.GetBytes(IndexOffset);
                        KSMSharedMem.Write(iDataIn, 0, iDataIn.Length);

                        KSMSharedMem.Seek(APIOffset + 24, SeekOrigin.Begin);
                        iDataIn = BitConverter.GetBytes((Int32)Length);
                        KSMSharedMem.Write(iDataIn, 0, iDataIn.Length);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        if (hAPIAckEvt.WaitOne(10000) == false) { hAPIMutex.ReleaseMutex(); return ReturnCode.Failed; }

                        KSMSharedMem.Seek(APIOffset + 28, SeekOrigin.Begin);
                        // Fills the caller's Value in place with Length bytes from offset 28.
                        // Value must already be at least that long, or the catch returns Failed.
                        KSMSharedMem.Read(Value, 0, Length);

                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(iDataIn, 0, 4);

                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        hAPIMutex.ReleaseMutex();

                        // The status word read from offset 4 becomes the return value, independent
                        // of how many data bytes were copied.
                        return (ReturnCode)BitConverter.ToInt32(iDataIn, 0);

                    } //End try block
                    catch
                    {

                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;

                    } //End catch block

                } //End lock block

            }
        }
    }
}
