using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Threading;
using RennoLix.RTX64.RTAPI.Threading;
using System.Collections;

namespace RennoLix.KINGSTAR.API
{
	/// <summary>
	/// Parts of KINGSTAR subsystem interface which related to ServoAmplifier
	/// </summary>
	/// <remarks>
	/// <para>
	/// Servo amplifier or servo drive is a component in a motion control system 
	/// of other type of industrial control equipment that drives a robotic mechanism 
	/// or part of an actuator. ServoAmplifier interface provides methods to get servo 
	/// amplifier's feedback or control servo amplifier's move.
	/// </para>
	/// <para>
	/// This interface is DEPRECATED. To get more detail information please use 
	/// <see cref="RennoLix.KINGSTAR.API.Drive"/> instead.
	/// </para>
	/// </remarks>
	public partial class Subsystem : IApiSubsystem
	{
        public partial class ServoAmplifier : IServoAmplifier
        {
			/// <summary>
			/// Get the details of servo amplifier or servo drive.
			/// </summary>
			/// <param name="Index">
			/// <para>
			/// Servo amplifier or drive Index.
			/// </para>
			/// </param>
			/// <param name="Details">
			/// <para>
			/// Servo amplifier or servo drive information contained in <see cref="RennoLix.KINGSTAR.API.SlaveStatus"/>.
			/// </para>
			/// </param>
			/// <remarks>
			/// <para>
            /// This routine retrieves the details of servo amplifier or servo drive.
			/// </para>
			/// <para>
			/// This interface is DEPRECATED. To get more detail information please use 
			/// <see cref="RennoLix.KINGSTAR.API.Drive"/> instead.
			/// </para>
			/// </remarks>
			/// <returns>
			/// <para>
			/// For this routine, KINGSTAR returns one of the <see cref="RennoLix.KINGSTAR.API.ReturnCode"/>
			/// </para>
			/// </returns>
			/// <seealso cref="RennoLix.KINGSTAR.API.IDriveExt.GetDetail"/>
            public ReturnCode GetDetails(int Index, ref SlaveStatus Details)
            {
                // MemoryLock serialises threads in this process before the cross-process mutex is
                // taken, so the shared stream position is never moved by two callers at once.
                // Every exit path below must release hAPIMutex exactly once, which is why each
                // early return releases it by hand.
                lock (Subsystem.MemoryLock)
                {
                    // Waits at most Timeout1s for the API mutex shared with the real-time process;
                    // if it is not obtained the mutex is not owned, so LinkBusy is returned
                    // without any release.
                    if (Subsystem.hAPIMutex.WaitOne(Timeout1s) != true)
                        return ReturnCode.LinkBusy;
                    try
                    {
                        // The link is checked only after the mutex is held, and a failed check
                        // must still release the mutex before returning WrongEnv.
                        if (Subsystem.CheckLinkStatus() == false)
                        {
                            Subsystem.hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        // The command code goes in the first four bytes of the API block; the
                        // real-time side reads it after hAPICmdEvt is set.
                        Byte[] Buffer = BitConverter.GetBytes(30);
                        Byte[] ZeroBuff = new Byte[Subsystem.APISMemSize];

                        // The whole API block of APISMemSize bytes is cleared first so that no
                        // argument or result left by an earlier command can be read as part of
                        // this one. The command code is written only after the clear, so the order
                        // of these two writes matters.
                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                        Subsystem.KSMSharedMem.Write(ZeroBuff, 0, Subsystem.APISMemSize);
                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);                        
                        Subsystem.KSMSharedMem.Write(Buffer, 0, Buffer.Length);

                        // Arguments start at pDATA inside the block; here the only argument is the
                        // drive index as a 4-byte int in machine byte order.
                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + APIDATAParms.pDATA, SeekOrigin.Begin);
                        Buffer = BitConverter.GetBytes(Index);
                        Subsystem.KSMSharedMem.Write(Buffer, 0, Buffer.Length);

                        // The stream is rewound to the block start before signalling, which leaves
                        // it at the same position every call expects.
                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                        // Setting hAPICmdEvt hands the block to the real-time process; no field
                        // may be written after this until the ack arrives.
                        Subsystem.hAPIAckEvt.Reset();
                        Subsystem.hAPICmdEvt.Set();

                        // If no ack comes within Timeout10s, Failed is returned and no result
                        // field is read, since the block may still be in use on the other side.
                        if (Subsystem.hAPIAckEvt.WaitOne(Timeout10s) != true)
                        {
                            Subsystem.hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        // Results are read back from the same pDATA area that held the index, so
                        // the index is overwritten by the reply. The name is read as NAME_MAX
                        // bytes into a 64-byte buffer; if NAME_MAX were larger than 64, Read would
                        // throw and the call would return Failed through the catch.
                        Buffer = new Byte[64];
                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + APIDATAParms.pDATA, SeekOrigin.Begin);
                        Subsystem.KSMSharedMem.Read(Buffer, 0, CharDef.NAME_MAX);
                        // The name is fixed-width and NUL-padded, so trailing and leading '\0'
                        // characters are trimmed. A name that fills the whole field comes back
                        // untrimmed at full length.
                        Details.Name = new string(System.Text.Encoding.ASCII.GetChars(Buffer)).Trim('\0');

                        // Fields after the name sit at fixed offsets from pDATA + NAME_MAX: four
                        // 32-bit values at +0, +4, +8 and +12, then SlaveId at +16.
                        Buffer = new Byte[4];
                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + (APIDATAParms.pDATA + CharDef.NAME_MAX), SeekOrigin.Begin);
                        Subsystem.KSMSharedMem.Read(Buffer, 0, 4);
                        Details.VendorId = BitConverter.ToUInt32(Buffer, 0);

                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + (APIDATAParms.pDATA + 4 + CharDef.NAME_MAX), SeekOrigin.Begin);
                        Subsystem.KSMSharedMem.Read(Buffer, 0, 4);
                        Details.ProductCode = BitConverter.ToUInt32(Buffer, 0);

                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + (APIDATAParms.pDATA + 8 + CharDef.NAME_MAX), SeekOrigin.Begin);
                        Subsystem.KSMSharedMem.Read(Buffer, 0, 4);
                        Details.RevisionNumber = BitConverter.ToUInt32(Buffer, 0);

                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + (APIDATAParms.pDATA + 12 + CharDef.NAME_MAX), SeekOrigin.Begin);
                        Subsystem.KSMSharedMem.Read(Buffer, 0, 4);
                        Details.SerialNumber = BitConverter.ToUInt32(Buffer, 0);

                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + (APIDATAParms.pDATA + 16 + CharDef.NAME_MAX), SeekOrigin.Begin);
                        Subsystem.KSMSharedMem.Read(Buffer, 0, 4);
                        Details.SlaveId = BitConverter.ToUInt32(Buffer, 0);

                        // The 16-bit fields follow at +20, +22, +24 and +26, so each one needs
                        // only a 2-byte buffer.
                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + (APIDATAParms.pDATA + 20 + CharDef.NAME_MAX), SeekOrigin.Begin);
                        Buffer = new Byte[2];
                        Subsystem.KSMSharedMem.Read(Buffer, 0, 2);
                        Details.AliasAddress = BitConverter.ToUInt16(Buffer, 0);

                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + (APIDATAParms.pDATA + 22 + CharDef.NAME_MAX), SeekOrigin.Begin);
                        Subsystem.KSMSharedMem.Read(Buffer, 0, 2);
                        Details.PhysAddress = BitConverter.ToUInt16(Buffer, 0);

                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + (APIDATAParms.pDATA + 24 + CharDef.NAME_MAX), SeekOrigin.Begin);
                        Subsystem.KSMSharedMem.Read(Buffer, 0, 2);
                        // The raw 16-bit value is cast to EcatState unchecked; a value with no
                        // matching member is kept as an unnamed enum value rather than rejected.
                        Details.SlaveState = (EcatState)((UInt16)BitConverter.ToUInt16(Buffer, 0));

                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + (APIDATAParms.pDATA + 26 + CharDef.NAME_MAX), SeekOrigin.Begin);
                        Subsystem.KSMSharedMem.Read(Buffer, 0, 2);
                        Details.Status = BitConverter.ToUInt16(Buffer, 0);

                        // Pitch is an 8-byte double at +32 from pDATA + NAME_MAX, so bytes +28 to
                        // +31 are not read into any field.
                        Buffer = new Byte[8];
                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + (APIDATAParms.pDATA + 32 + CharDef.NAME_MAX), SeekOrigin.Begin);
                        Subsystem.KSMSharedMem.Read(Buffer, 0, 8);
                        Details.Pitch = BitConverter.ToDouble(Buffer, 0);

                        // EncoderRes is a 32-bit value at +40. The next field is read at +52, so
                        // bytes +44 to +51 are not read.
                        Buffer = new Byte[4];
                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + (APIDATAParms.pDATA + 40 + CharDef.NAME_MAX), SeekOrigin.Begin);
                        Subsystem.KSMSharedMem.Read(Buffer, 0, 4);
                        Details.EncoderRes = BitConverter.ToUInt32(Buffer, 0);

                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + (APIDATAParms.pDATA + 52 + CharDef.NAME_MAX), SeekOrigin.Begin);
                        Subsystem.KSMSharedMem.Read(Buffer, 0, 4);
                        Details.CycleTime = BitConverter.ToUInt32(Buffer, 0);

                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + (APIDATAParms.pDATA + 56 + CharDef.NAME_MAX), SeekOrigin.Begin);
                        Subsystem.KSMSharedMem.Read(Buffer, 0, 4);
                        Details.VariableIndexOffset = BitConverter.ToUInt32(Buffer, 0); 

                        // hbREADY holds the status written by the real-time side; it is read only
                        // after all data fields, and its int value becomes the ReturnCode.
                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + APIDATAParms.hbREADY, SeekOrigin.Begin);
                        Subsystem.KSMSharedMem.Read(Buffer, 0, 4);
                        // Rewinds to the block start before the mutex is released, so the next
                        // command begins from a known position.
                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);

                        Subsystem.hAPIMutex.ReleaseMutex();
                        // The cast accepts any int, so a value with no ReturnCode member passes
                        // through unchanged.
                        return (ReturnCode)(BitConverter.ToInt32(Buffer, 0));
                    }
                    catch
                    {
                        // Any exception after the mutex was taken, including a stream read or
                        // write error, releases the mutex and maps to Failed.
                        Subsystem.hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

			/// <summary>
			/// Set the alias of servo amplifier or servo drive.
			/// </summary>
			/// <param name="Index">
			/// <para>
			/// Servo amplifier or drive Index.
			/// </para>
			/// </param>
			/// <param name="Alias">
			/// <para>
			/// The 1st set alias of the servo amplifier or servo drive.
			/// </para>
			/// </param>
			/// <remarks>
			/// <para>
			/// This routine sets the alias of servo amplifier or servo drive. This routine should 
			/// be called when the system is in EcatInit state.
			/// </para>
			/// <para>
			/// This interface is DEPRECATED. To set alias please use 
			/// <see cref="RennoLix.KINGSTAR.API.IDriveExt.SetAlias"/> and 
			/// <see cref="RennoLix.KINGSTAR.API.IDriveExt.WriteAlias"/> instead.
			/// </para>
			/// </remarks>
			/// <returns>
			/// <para>
			/// For this routine, KINGSTAR returns one of the <see cref="RennoLix.KINGSTAR.API.ReturnCode"/>
			/// </para>
			/// </returns>
            public ReturnCode SetAlias(int Index, int Alias)
            {
                // Same request sequence as GetDetails: local lock, shared mutex, link check,
                // clear, command, arguments, signal, ack, status.
                lock (Subsystem.MemoryLock)
                {
                    if (Subsystem.hAPIMutex.WaitOne(Timeout1s) != true)
                        return ReturnCode.LinkBusy;
                    try
                    {
                        if (Subsystem.CheckLinkStatus() == false)
                        {
                            Subsystem.hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }
                        // Command code for this request; the arguments are the index at pDATA and
                        // the alias at pDATA + 4.
                        Byte[] Buffer = BitConverter.GetBytes(31);
                        Byte[] ZeroBuff = new Byte[Subsystem.APISMemSize];

                        // Clearing the block first means only the two argument words written below
                        // are non-zero in the request.
                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                        Subsystem.KSMSharedMem.Write(ZeroBuff, 0, Subsystem.APISMemSize);
                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);                        
                        Subsystem.KSMSharedMem.Write(Buffer, 0, Buffer.Length);

                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + APIDATAParms.pDATA, SeekOrigin.Begin);
                        Buffer = BitConverter.GetBytes(Index);
                        Subsystem.KSMSharedMem.Write(Buffer, 0, Buffer.Length);

                        // The alias is sent as a full 4-byte int even though the alias field read
                        // by GetDetails is 16 bits wide; the real-time side decides how the value
                        // is used.
                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + (APIDATAParms.pDATA + 4), SeekOrigin.Begin);
                        Buffer = BitConverter.GetBytes(Alias);
                        Subsystem.KSMSharedMem.Write(Buffer, 0, Buffer.Length);

                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                        Subsystem.hAPIAckEvt.Reset();
                        Subsystem.hAPICmdEvt.Set();

                        // On timeout the alias may or may not have been applied; the caller only
                        // sees Failed.
                        if (Subsystem.hAPIAckEvt.WaitOne(Timeout10s) != true)
                        {
                            Subsystem.hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        // Buffer still holds the 4 alias bytes, which is exactly the size the
                        // status read needs, so it is reused.
                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + APIDATAParms.hbREADY, SeekOrigin.Begin);
                        Subsystem.KSMSharedMem.Read(Buffer, 0, 4);
                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);

                        Subsystem.hAPIMutex.ReleaseMutex();
                        return (ReturnCode)(BitConverter.ToInt32(Buffer, 0));
                    }
                    catch
                    {
                        // Releases the mutex on any exception so later calls are not blocked until
                        // the 1 s wait gives LinkBusy.
                        Subsystem.hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

			/// <summary>
			/// Get the alias of servo amplifier or servo drive.
			/// </summary>
			/// <param name="Index">
			/// <para>
			/// Servo amplifier or drive Index.
			/// </para>
			/// </param>
			/// <param name="Alias">
			/// <para>
			/// The 1st set alias of the servo amplifier or servo drive.
			/// </para>
			/// </param>
			/// <remarks>
			/// <para>
			/// This routine is used to get the alias of servo amplifier or servo drive.
			/// </para>
			/// <para>
			/// This interface is DEPRECATED. To get alias please use 
			/// <see cref="RennoLix.KINGSTAR.API.IDriveExt.ReadAlias"/> and 
			/// <see cref="RennoLix.KINGSTAR.API.IDriveExt.GetAlias"/> instead.
			/// </para>
			/// </remarks>
			/// <returns>
			/// <para>
			/// For this routine, KINGSTAR returns one of the <see cref="RennoLix.KINGSTAR.API.ReturnCode"/>
			/// </para>
			/// </returns>
            public ReturnCode GetAlias(int Index, ref int Alias)
            {
                // Same request sequence as the other members; only the command code and the reply
                // layout differ.
                lock (Subsystem.MemoryLock)
                {
                    if (Subsystem.hAPIMutex.WaitOne(Timeout1s) != true)
                        return ReturnCode.LinkBusy;
                    try
                    {
                        if (Subsystem.CheckLinkStatus() == false)
                        {
                            Subsystem.hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }
                        // Command code for reading the alias; the only argument is the index at
                        // pDATA.
                        Byte[] Buffer = BitConverter.GetBytes(252);
                        Byte[] ZeroBuff = new Byte[Subsystem.APISMemSize];

                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                        Subsystem.KSMSharedMem.Write(ZeroBuff, 0, Subsystem.APISMemSize);
                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);                        
                        Subsystem.KSMSharedMem.Write(Buffer, 0, Buffer.Length);

                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + APIDATAParms.pDATA, SeekOrigin.Begin);
                        Buffer = BitConverter.GetBytes(Index);
                        Subsystem.KSMSharedMem.Write(Buffer, 0, Buffer.Length);
                        // Rewinds to the block start before signalling, as in every other request.
                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                        Subsystem.hAPIAckEvt.Reset();
                        Subsystem.hAPICmdEvt.Set();                        

                        // On timeout Alias is left as the caller passed it in.
                        if (Subsystem.hAPIAckEvt.WaitOne(Timeout10s) != true)
                        {
                            Subsystem.hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        // The reply alias is a 4-byte signed int at pDATA + 4, the same slot
                        // SetAlias writes to.
                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + (APIDATAParms.pDATA + 4), SeekOrigin.Begin);
                        Subsystem.KSMSharedMem.Read(Buffer, 0, 4);
                        // Alias is assigned before the status is read, so it is set even when the
                        // returned code reports an error.
                        Alias = BitConverter.ToInt32(Buffer, 0);

                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + APIDATAParms.hbREADY, SeekOrigin.Begin);
                        Subsystem.KSMSharedMem.Read(Buffer, 0, 4);
                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);

                        Subsystem.hAPIMutex.ReleaseMutex();
                        return (ReturnCode)(BitConverter.ToInt32(Buffer, 0));
                    }
                    catch
                    {
                        Subsystem.hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }
			
			/// <summary>
			/// Get the status of servo amplifier or servo drive.
			/// </summary>
			/// <param name="Index">
			/// <para>
			/// Servo amplifier or drive Index.
			/// </para>
			/// </param>
			/// <param name="Status">
			/// <para>
			/// Servo amplifier or servo drive status contained in <see cref="RennoLix.KINGSTAR.API.ServoStatus"/>.
			/// </para>
			/// </param>
			/// <remarks>
			/// <para>
			/// This routine is used to get the status of servo amplifier or servo drive.
			/// </para>
			/// <para>
			/// This interface is DEPRECATED. To get more detail information please use 
			/// <see cref="RennoLix.KINGSTAR.API.IDriveExt.IsLimitActive"/>,
			/// <see cref="RennoLix.KINGSTAR.API.IDriveExt.IsFault"/>,
			/// <see cref="RennoLix.KINGSTAR.API.IDriveExt.IsWarning"/>,
			/// <see cref="RennoLix.KINGSTAR.API.IDrive.IsInMotion"/> instead.
			/// </para>
			/// </remarks>
			/// <returns>
			/// <para>
			/// For this routine, KINGSTAR returns one of the <see cref="RennoLix.KINGSTAR.API.ReturnCode"/>
			/// </para>
			/// </returns>
            public ReturnCode GetStatus(int Index, ref ServoStatus Status)
            {
                // Same request sequence as the other members; the reply fills four flags and a
                // state in Status.
                lock (Subsystem.MemoryLock)
                {
                    if (Subsystem.hAPIMutex.WaitOne(Timeout1s) != true)
                        return ReturnCode.LinkBusy;
                    try
                    {
                        if (Subsystem.CheckLinkStatus() == false)
                        {
                            Subsystem.hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }
                        // Command code for the status request; the only argument is the index at
                        // pDATA.
                        Byte[] Buffer = BitConverter.GetBytes(32);
                        Byte[] ZeroBuff = new Byte[Subsystem.APISMemSize];

                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                        Subsystem.KSMSharedMem.Write(ZeroBuff, 0, Subsystem.APISMemSize);
                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);                        
                        Subsystem.KSMSharedMem.Write(Buffer, 0, Buffer.Length);

                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + APIDATAParms.pDATA, SeekOrigin.Begin);
                        Buffer = BitConverter.GetBytes(Index);
                        Subsystem.KSMSharedMem.Write(Buffer, 0, Buffer.Length);

                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                        Subsystem.hAPIAckEvt.Reset();
                        Subsystem.hAPICmdEvt.Set();

                        // On timeout Status is left unchanged.
                        if (Subsystem.hAPIAckEvt.WaitOne(Timeout10s) != true)
                        {
                            Subsystem.hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        // Reply layout after pDATA: state at +4, then warning, fault, in-target
                        // and limit flags at +8, +12, +16 and +20, each a 32-bit word.
                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + (APIDATAParms.pDATA + 4), SeekOrigin.Begin);
                        Subsystem.KSMSharedMem.Read(Buffer, 0, 4);
                        // The state is cast unchecked, so an unknown value is kept as an unnamed
                        // CiA402State.
                        Status.CiA402State = (CiA402State)((int)BitConverter.ToUInt32(Buffer, 0));

                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + (APIDATAParms.pDATA + 8), SeekOrigin.Begin);
                        Subsystem.KSMSharedMem.Read(Buffer, 0, 4);
                        // Each flag word counts as true for any non-zero value, not only 1.
                        if (BitConverter.ToUInt32(Buffer, 0) == 0)
                            Status.Warning = false;
                        else
                            Status.Warning = true;

                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + (APIDATAParms.pDATA + 12), SeekOrigin.Begin);
                        Subsystem.KSMSharedMem.Read(Buffer, 0, 4);
                        if (BitConverter.ToUInt32(Buffer, 0) == 0)
                            Status.Fault = false;
                        else
                            Status.Fault = true;

                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + (APIDATAParms.pDATA + 16), SeekOrigin.Begin);
                        Subsystem.KSMSharedMem.Read(Buffer, 0, 4);
                        if (BitConverter.ToUInt32(Buffer, 0) == 0)
                            Status.InTarget = false;
                        else
                            Status.InTarget = true;

                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + (APIDATAParms.pDATA + 20), SeekOrigin.Begin);
                        Subsystem.KSMSharedMem.Read(Buffer, 0, 4);
                        if (BitConverter.ToUInt32(Buffer, 0) == 0)
                            Status.LimitActive = false;
                        else
                            Status.LimitActive = true;

                        // The status word is read after the data, as in every other request.
                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + APIDATAParms.hbREADY, SeekOrigin.Begin);
                        Subsystem.KSMSharedMem.Read(Buffer, 0, 4);
                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);

                        Subsystem.hAPIMutex.ReleaseMutex();
                        return (ReturnCode)(BitConverter.ToInt32(Buffer, 0));
                    }
                    catch
                    {
                        Subsystem.hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

			/// <summary>
			/// Get the mode of servo amplifier or servo drive.
			/// </summary>
			/// <param name="Index">
			/// <para>
			/// Servo amplifier or drive Index.
			/// </para>
			/// </param>
			/// <param name="ControlMode">
			/// <para>
			/// Servo amplifier or servo drive mode contained in <see cref="RennoLix.KINGSTAR.API.ControlMode"/>.
			/// </para>
			/// </param>
			/// <remarks>
			/// <para>
			/// This routine is used to get the mode of servo amplifier or servo drive.
			/// </para>
			/// <para>
			/// This interface is DEPRECATED. To get control mode please use 
			/// <see cref="RennoLix.KINGSTAR.API.IDriveExt.ControlMode"/>.
			/// </para>
			/// </remarks>
			/// <returns>
			/// <para>
			/// For this routine, KINGSTAR returns one of the <see cref="RennoLix.KINGSTAR.API.ReturnCode"/>
			/// </para>
			/// </returns>
            public ReturnCode GetControlMode(int Index, ref ControlMode ControlMode)
            {
                // Same request sequence as the other members; the reply is one mode value.
                lock (Subsystem.MemoryLock)
                {
                    if (Subsystem.hAPIMutex.WaitOne(Timeout1s) != true)
                        return ReturnCode.LinkBusy;
                    try
                    {
                        if (Subsystem.CheckLinkStatus() == false)
                        {
                            Subsystem.hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }
                        // Command code for reading the current control mode.
                        Byte[] Buffer = BitConverter.GetBytes(33);
                        Byte[] ZeroBuff = new Byte[Subsystem.APISMemSize];

                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                        Subsystem.KSMSharedMem.Write(ZeroBuff, 0, Subsystem.APISMemSize);
                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);                        
                        Subsystem.KSMSharedMem.Write(Buffer, 0, Buffer.Length);

                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + APIDATAParms.pDATA, SeekOrigin.Begin);
                        Buffer = BitConverter.GetBytes(Index);
                        Subsystem.KSMSharedMem.Write(Buffer, 0, Buffer.Length);

                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                        Subsystem.hAPIAckEvt.Reset();
                        Subsystem.hAPICmdEvt.Set();

                        if (Subsystem.hAPIAckEvt.WaitOne(Timeout10s) != true)
                        {
                            Subsystem.hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        // The mode is a 32-bit word at pDATA + 4, cast unchecked to ControlMode,
                        // so an unknown value is kept as an unnamed member.
                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + (APIDATAParms.pDATA + 4), SeekOrigin.Begin);
                        Subsystem.KSMSharedMem.Read(Buffer, 0, 4);
                        // ControlMode is assigned before the status is read, so it changes even
                        // when the returned code reports an error.
                        ControlMode = (ControlMode)((int)BitConverter.ToUInt32(Buffer, 0));

                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + APIDATAParms.hbREADY, SeekOrigin.Begin);
                        Subsystem.KSMSharedMem.Read(Buffer, 0, 4);
                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);

                        Subsystem.hAPIMutex.ReleaseMutex();
                        return (ReturnCode)(BitConverter.ToInt32(Buffer, 0));
                    }
                    catch
                    {
                        Subsystem.hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

			/// <summary>
			/// Get the available modes of servo amplifier or servo drive.
			/// </summary>
			/// <param name="Index">
			/// <para>
			/// Servo amplifier or drive Index.
			/// </para>
			/// </param>
			/// <param name="ControlModes">
			/// <para>
			/// Servo amplifier or servo drive available modes contained in <see cref="RennoLix.KINGSTAR.API.ControlMode"/>.
			/// </para>
			/// </param>
			/// <remarks>
			/// <para>
			/// This routine is used to get the available control modes of servo amplifier or servo drive.
			/// </para>
			/// <para>
			/// This interface is DEPRECATED. To get control mode please use 
			/// <see cref="RennoLix.KINGSTAR.API.IDriveExt.AvailableControlModes"/>
			/// </para>
			/// </remarks>
			/// <returns>
			/// <para>
			/// For this routine, KINGSTAR returns one of the <see cref="RennoLix.KINGSTAR.API.ReturnCode"/>
			/// </para>
			/// </returns>
            public ReturnCode GetAvailableControlModes(int Index, ref IList<ControlMode> ControlModes)
            {
                // Same request sequence as the other members; the reply is a bit mask of supported
                // modes.
                lock (Subsystem.MemoryLock)
                {
                    if (Subsystem.hAPIMutex.WaitOne(Timeout1s) != true)
                        return ReturnCode.LinkBusy;
                    try
                    {
                        if (Subsystem.CheckLinkStatus() == false)
                        {
                            Subsystem.hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }
                        // Command code for listing supported control modes.
                        Byte[] Buffer = BitConverter.GetBytes(211);
                        Byte[] ZeroBuff = new Byte[Subsystem.APISMemSize];

                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                        Subsystem.KSMSharedMem.Write(ZeroBuff, 0, Subsystem.APISMemSize);
                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);                        
                        Subsystem.KSMSharedMem.Write(Buffer, 0, Buffer.Length);

                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + APIDATAParms.pDATA, SeekOrigin.Begin);
                        Buffer = BitConverter.GetBytes(Index);
                        Subsystem.KSMSharedMem.Write(Buffer, 0, Buffer.Length);

                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                        Subsystem.hAPIAckEvt.Reset();
                        Subsystem.hAPICmdEvt.Set();

                        if (Subsystem.hAPIAckEvt.WaitOne(Timeout10s) != true)
                        {
                            Subsystem.hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        // Despite its name, NumOfModes holds a bit mask, not a count; each set bit
                        // below adds one mode.
                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + (APIDATAParms.pDATA + 4), SeekOrigin.Begin);
                        Subsystem.KSMSharedMem.Read(Buffer, 0, 4);
                        uint NumOfModes = BitConverter.ToUInt32(Buffer, 0);

                        // The status is read before the mutex is released, while the block still
                        // holds this reply.
                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + APIDATAParms.hbREADY, SeekOrigin.Begin);
                        Subsystem.KSMSharedMem.Read(Buffer, 0, 4);
                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);

                        // After this release only local data is used, so building the list needs
                        // no shared memory.
                        Subsystem.hAPIMutex.ReleaseMutex();
                        // A new list always replaces the caller's reference, so an empty mask
                        // gives an empty list rather than null. Example: a mask of 5 (bits 1 and
                        // 4) yields DirectVelocity then InterpolationPosition.
                        ControlModes = new List<ControlMode>();
                        // Modes are added in ascending bit order, so list order follows bit
                        // position, not enum value. Bits above 256 are ignored.
                        if ((NumOfModes & 1u) == 1u)
                            ControlModes.Add(ControlMode.DirectVelocity);
                        if ((NumOfModes & 2u) == 2u)
                            ControlModes.Add(ControlMode.InterpolationVelocity);
                        if ((NumOfModes & 4u) == 4u)
                            ControlModes.Add(ControlMode.InterpolationPosition);
                        if ((NumOfModes & 8u) == 8u)
                            ControlModes.Add(ControlMode.SlaveInterpolation);
                        if ((NumOfModes & 16u) == 16u)
                            ControlModes.Add(ControlMode.DirectTorque);
                        if ((NumOfModes & 32u) == 32u)
                            ControlModes.Add(ControlMode.DirectPosition);
                        if ((NumOfModes & 64u) == 64u)
                            ControlModes.Add(ControlMode.InterpolationTorque);
                        if ((NumOfModes & 128u) == 128u)
                            ControlModes.Add(ControlMode.PidVelocity);
                        if ((NumOfModes & 256u) == 256u)
                            ControlModes.Add(ControlMode.PidTorque);

                        return (ReturnCode)(BitConverter.ToInt32(Buffer, 0));
                    }
                    catch
                    {
                        Subsystem.hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }
			
			/// <summary>
			/// Sets the mode of servo amplifier or servo drive.
			/// </summary>
			/// <param name="Index">
			/// <para>
			/// Servo amplifier or drive Index.
			/// </para>
			/// </param>
			/// <param name="ControlMode">
			/// <para>
			/// Servo amplifier or servo drive mode contained in <see cref="RennoLix.KINGSTAR.API.ControlMode"/>.
			/// </para>
			/// </param>
			/// <remarks>
			/// <para>
			/// This routine is used to set a new control mode to servo amplifier or servo drive.
			/// </para>
			/// <para>
			/// This interface is DEPRECATED. To set control mode please use 
			/// <see cref="RennoLix.KINGSTAR.API.IDriveExt.ControlMode"/>.
			/// </para>
			/// </remarks>
			/// <returns>
			/// <para>
			/// For this routine, KINGSTAR returns one of the <see cref="RennoLix.KINGSTAR.API.ReturnCode"/>
			/// </para>
			/// </returns>
            public ReturnCode SetControlMode(int Index, ControlMode ControlMode)
            {
                // Same request sequence as the other members; the arguments are the index and the
                // requested mode.
                lock (Subsystem.MemoryLock)
                {
                    if (Subsystem.hAPIMutex.WaitOne(Timeout1s) != true)
                        return ReturnCode.LinkBusy;
                    try
                    {
                        if (Subsystem.CheckLinkStatus() == false)
                        {
                            Subsystem.hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }
                        // Command code for setting the control mode.
                        Byte[] Buffer = BitConverter.GetBytes(34);
                        Byte[] ZeroBuff = new Byte[Subsystem.APISMemSize];

                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                        Subsystem.KSMSharedMem.Write(ZeroBuff, 0, Subsystem.APISMemSize);
                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                        Subsystem.KSMSharedMem.Write(Buffer, 0, Buffer.Length);

                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + APIDATAParms.pDATA, SeekOrigin.Begin);
                        Buffer = BitConverter.GetBytes(Index);
                        Subsystem.KSMSharedMem.Write(Buffer, 0, Buffer.Length);

                        // The mode is sent as its enum value in a 32-bit word at pDATA + 4, the
                        // same slot GetControlMode reads from.
                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + (APIDATAParms.pDATA + 4), SeekOrigin.Begin);
                        Buffer = BitConverter.GetBytes((int)ControlMode); ;
                        Subsystem.KSMSharedMem.Write(Buffer, 0, Buffer.Length);

                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                        Subsystem.hAPIAckEvt.Reset();
                        Subsystem.hAPICmdEvt.Set();

                        // On timeout the mode change may or may not have been applied; the caller
                        // only sees Failed.
                        if (Subsystem.hAPIAckEvt.WaitOne(Timeout10s) != true)
                        {
                            Subsystem.hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        // Buffer still holds the 4 mode bytes, so it is reused for the status
                        // word.
                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + APIDATAParms.hbREADY, SeekOrigin.Begin);
                        Subsystem.KSMSharedMem.Read(Buffer, 0, 4);
                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);

                        Subsystem.hAPIMutex.ReleaseMutex();
                        return (ReturnCode)(BitConverter.ToInt32(Buffer, 0));
                    }
                    catch
                    {
                        Subsystem.hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

			/// <summary>
			/// Gets the interpolation period of servo amplifier or servo drive.
			/// </summary>
			/// <param name="Index">
			/// <para>
			/// Servo amplifier or drive Index.
			/// </para>
			/// </param>
			/// <param name="Cycle">
			/// <para>
			/// Interpolation cycle of servo amplifier or servo drive.
			/// </para>
			/// </param>
			/// <remarks>
			/// <para>
			/// This routine is used to get the interpolation cycle of servo amplifier or servo drive.
			/// </para>
			/// <para>
			/// This interface is DEPRECATED. To get interpolation cycle please use 
			/// <see cref="RennoLix.KINGSTAR.API.IDriveExt.InterpolationCycle"/> instead.
			/// </para>
			/// </remarks>
			/// <returns>
			/// <para>
			/// For this routine, KINGSTAR returns one of the <see cref="RennoLix.KINGSTAR.API.ReturnCode"/>
			/// </para>
			/// </returns>
            public ReturnCode GetInterpolation(int Index, ref int Cycle)
            {
                // Same request sequence as the other members; the reply is one cycle value.
                lock (Subsystem.MemoryLock)
                {
                    if (Subsystem.hAPIMutex.WaitOne(Timeout1s) != true)
                        return ReturnCode.LinkBusy;
                    try
                    {
                        if (Subsystem.CheckLinkStatus() == false)
                        {
                            Subsystem.hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }
                        // Command code for reading the interpolation cycle.
                        Byte[] Buffer = BitConverter.GetBytes(35);
                        Byte[] ZeroBuff = new Byte[Subsystem.APISMemSize];

                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                        Subsystem.KSMSharedMem.Write(ZeroBuff, 0, Subsystem.APISMemSize);
                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                        Subsystem.KSMSharedMem.Write(Buffer, 0, Buffer.Length);

                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + APIDATAParms.pDATA, SeekOrigin.Begin);
                        Buffer = BitConverter.GetBytes(Index);
                        Subsystem.KSMSharedMem.Write(Buffer, 0, Buffer.Length);

                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);
                        Subsystem.hAPIAckEvt.Reset();
                        Subsystem.hAPICmdEvt.Set();

                        if (Subsystem.hAPIAckEvt.WaitOne(Timeout10s) != true)
                        {
                            Subsystem.hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        // The cycle is read as an unsigned 32-bit value and cast to int, so values
                        // above int.MaxValue come back negative.
                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + (APIDATAParms.pDATA + 4), SeekOrigin.Begin);
                        Subsystem.KSMSharedMem.Read(Buffer, 0, 4);
                        // Cycle is assigned before the status is read, so it is set even when the
                        // returned code reports an error.
                        Cycle = (int)BitConverter.ToUInt32(Buffer, 0);

                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset + APIDATAParms.hbREADY, SeekOrigin.Begin);
                        Subsystem.KSMSharedMem.Read(Buffer, 0, 4);
                        Subsystem.KSMSharedMem.Seek(Subsystem.APIOffset, SeekOrigin.Begin);

                        Subsystem.hAPIMutex.ReleaseMutex();
                        return (ReturnCode)(BitConverter.ToInt32(Buffer, 0));
                    }
                    catch
                    {
                        // Releases the mutex on any exception so the next caller can take it.
                        Subsystem.hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }             
        }
	}
}
