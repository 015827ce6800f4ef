using System;
using System.IO;
using System.Timers;

using RennoLix.RTX64.RTAPI;
using RennoLix.RTX64.RTAPI.Threading;

using RennoLix.KINGSTAR.Base.Api;


namespace RennoLix.KINGSTAR.API
{
    // API main class
    public partial class Subsystem : IApiSubsystem
    {
        // Actuator nested class
        public partial class ServoAmplifier : IServoAmplifier
        {
            // Configure the count of servo amplifiers.
            public ReturnCode ConfigureCount(Int32 Count)
            {
                // synchronize memory access
                lock (MemoryLock)
                {
                    // Gain ownership of API mutex
                    if (!hAPIMutex.WaitOne(1000))
                        return ReturnCode.LinkBusy;

                    // From here to the end, every return releases the mutex by hand, and no
                    // finally block does it. Any new exit path must call ReleaseMutex too, or the
                    // next command will hit LinkBusy.
                    try
                    {
                        // Check if link is running
                        if (!CheckLinkStatus())
                        {
                            //Release ownership of API mutex before exit this function
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        // Layout of the API block: the command code at offset 0, the result code
                        // at +4, and parameters from +8 on. The code is prepared here but written
                        // only after the clear.
                        byte[] tmpBytes = BitConverter.GetBytes(28);
                        // Clear input/output data area from the API block
                        byte[] clearBytes = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(clearBytes, 0, APISMemSize);
                        //write API command
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // The command code goes in after the clear, because the clear would wipe
                        // it.
                        KSMSharedMem.Write(tmpBytes, 0, tmpBytes.Length);

                        //assign slave count
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        tmpBytes = BitConverter.GetBytes(Count);
                        // The count is 4 bytes at +8. No range check is done here; zero or
                        // negative values go to the engine as they are.
                        KSMSharedMem.Write(tmpBytes, 0, tmpBytes.Length);

                        // Set the API command event and wait for the acknowledge event
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // The command event is set only after every parameter is in place. Setting
                        // it earlier would let the engine read a half-written block.
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        // The engine has 10000 ms to acknowledge. On timeout the result is Failed,
                        // and the block may still be changed by the engine later.
                        if (!hAPIAckEvt.WaitOne(10000)) //waiting api return command completed event
                        {
                            //Release ownership of API mutex before exit this function
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        //Read back returncode at returned code address
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        // tmpBytes is 4 bytes long here because it holds the count, so it can take
                        // the 4-byte result code.
                        KSMSharedMem.Read(tmpBytes, 0, 4);


                        //Reset read and write offset pointer of shared memory to API command and acknowledge block
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // Release ownership of API mutex before exit this function
                        hAPIMutex.ReleaseMutex();
                        // The engine's code is cast straight to ReturnCode, so values with no
                        // named member come through unchanged.
                        return (ReturnCode)BitConverter.ToInt32(tmpBytes, 0);
                    }
                    catch
                    {
                        //Release ownership of API mutex before exit this function
                        hAPIMutex.ReleaseMutex();
                        // Any exception in the exchange is reported as Failed after the mutex is
                        // released.
                        return ReturnCode.Failed;
                    }
                }

            }
            // Get the configured count of servo amplifiers
            public ReturnCode GetConfiguredCount(ref Int32 Count)
            {
                // synchronize memory access
                lock (MemoryLock)
                {
                    // Gain ownership of API mutex
                    if (!hAPIMutex.WaitOne(1000))
                        return ReturnCode.LinkBusy;

                    try
                    {
                        // Check if link is running
                        if (!CheckLinkStatus())
                        {
                            //Release ownership of API mutex before exit this function
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        // This command carries no parameters; the engine's reply fills +8.
                        byte[] tmpBytes = BitConverter.GetBytes(250);
                        // Clear input/output data area from the API block
                        byte[] clearBytes = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(clearBytes, 0, APISMemSize);
                        //write API command
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(tmpBytes, 0, tmpBytes.Length);

                        // The position is reset before the command event is set, so the stream
                        // sits at the block start, as in the other commands.
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        // Set the API command event and wait for the acknowledge event
                        if (!hAPIAckEvt.WaitOne(10000)) //waiting api return command completed event
                        {
                            //Release ownership of API mutex before exit this function
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        //Read back returned count at returned count address
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        // The count is read before the result code and assigned to Count whatever
                        // the result is. Callers should check the return value before trusting
                        // Count.
                        KSMSharedMem.Read(tmpBytes, 0, 4);
                        // This reuses the 4-byte command buffer, so only 4 bytes are read back.
                        Count = BitConverter.ToInt32(tmpBytes, 0);

                        //Read back returncode at returned code address
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(tmpBytes, 0, 4);


                        //Reset read and write offset pointer of shared memory to API command and acknowledge block
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // Release ownership of API mutex before exit this function
                        hAPIMutex.ReleaseMutex();
                        // This returns the engine's result code, not the count.
                        return (ReturnCode)BitConverter.ToInt32(tmpBytes, 0);
                    }
                    catch
                    {
                        //Release ownership of API mutex before exit this function
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }
            // Configure the index of servo amplifiers
            public ReturnCode Configure(Int32 Index, SlaveStatus Details)
            {
                // synchronize memory access
                lock (MemoryLock)
                {
                    // Gain ownership of API mutex
                    if (!hAPIMutex.WaitOne(1000))
                        return ReturnCode.LinkBusy;

                    try
                    {
                        // Check if link is running
                        if (!CheckLinkStatus())
                        {
                            //Release ownership of API mutex before exit this function
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        // The parameters follow the same block layout as ConfigureCount: the index
                        // at +132 and the slave details from +8 to +131.
                        byte[] tmpBytes = BitConverter.GetBytes(29);
                        // Clear input/output data area from the API block
                        byte[] clearBytes = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(clearBytes, 0, APISMemSize);
                        //write API command
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(tmpBytes, 0, tmpBytes.Length);

                        //assign slave index
                        KSMSharedMem.Seek(APIOffset + 132, SeekOrigin.Begin);
                        tmpBytes = BitConverter.GetBytes(Index);
                        KSMSharedMem.Write(tmpBytes, 0, tmpBytes.Length);

                        
                        //assign slaveinfo
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        tmpBytes = new byte[64];
                        // A null name is sent as an empty string, which leaves the 64-byte field
                        // all zeros.
                        if (Details.Name == null) Details.Name = "";
                        // ASCII encoding gives one byte per character. Characters outside ASCII
                        // are written as '?'.
                        tmpBytes = System.Text.Encoding.ASCII.GetBytes(Details.Name);
                        KSMSharedMem.Write(tmpBytes, 0, tmpBytes.Length);

                        // Fixed fields start at +72 (8 + 64): the vendor id at +72, then the
                        // product code +76, revision +80, serial +84 and slave id +88.
                        KSMSharedMem.Seek(APIOffset + 8 + 64, SeekOrigin.Begin);
                        tmpBytes = BitConverter.GetBytes(Details.VendorId);
                        KSMSharedMem.Write(tmpBytes, 0, 4);

                        KSMSharedMem.Seek(APIOffset + 12 + 64, SeekOrigin.Begin);
                        tmpBytes = BitConverter.GetBytes(Details.ProductCode);
                        KSMSharedMem.Write(tmpBytes, 0, 4);

                        KSMSharedMem.Seek(APIOffset + 16 + 64, SeekOrigin.Begin);
                        tmpBytes = BitConverter.GetBytes(Details.RevisionNumber);
                        KSMSharedMem.Write(tmpBytes, 0, 4);

                        KSMSharedMem.Seek(APIOffset + 20 + 64, SeekOrigin.Begin);
                        tmpBytes = BitConverter.GetBytes(Details.SerialNumber);
                        KSMSharedMem.Write(tmpBytes, 0, 4);

                        KSMSharedMem.Seek(APIOffset + 24 + 64, SeekOrigin.Begin);
                        tmpBytes = BitConverter.GetBytes(Details.SlaveId);
                        KSMSharedMem.Write(tmpBytes, 0, 4);

                        // Two 2-byte fields follow: the alias at +92 and the physical address at
                        // +94.
                        KSMSharedMem.Seek(APIOffset + 28 + 64, SeekOrigin.Begin);
                        tmpBytes = BitConverter.GetBytes(Details.AliasAddress);
                        KSMSharedMem.Write(tmpBytes, 0, 2);

                        KSMSharedMem.Seek(APIOffset + 28 + 2 + 64, SeekOrigin.Begin);
                        tmpBytes = BitConverter.GetBytes(Details.PhysAddress);
                        KSMSharedMem.Write(tmpBytes, 0, 2);

                        // The state is widened to Int32, and only its first 2 bytes are written,
                        // at +96. On little-endian that is the low half, so the state must fit in
                        // 16 bits.
                        KSMSharedMem.Seek(APIOffset + 28 + 4 + 64, SeekOrigin.Begin);
                        tmpBytes = BitConverter.GetBytes((Int32)Details.SlaveState);
                        KSMSharedMem.Write(tmpBytes, 0, 2);

                        // The status takes 2 bytes at +98. Offsets +100 to +103 are left at zero,
                        // so Pitch starts at +104 (28 + 12 + 64).
                        KSMSharedMem.Seek(APIOffset + 28 + 6 + 64, SeekOrigin.Begin);
                        tmpBytes = BitConverter.GetBytes(Details.Status);
                        KSMSharedMem.Write(tmpBytes, 0, 2);

                        // Pitch takes 8 bytes, +104 to +111.
                        KSMSharedMem.Seek(APIOffset + 28 + 12 + 64, SeekOrigin.Begin);
                        tmpBytes = BitConverter.GetBytes(Details.Pitch);
                        KSMSharedMem.Write(tmpBytes, 0, 8);

                        // The 4-byte fields then run on from +112: encoder resolution +112, input
                        // length +116, output length +120, cycle time +124 and variable index
                        // offset +128.
                        KSMSharedMem.Seek(APIOffset + 28 + 12 + 8 + 64, SeekOrigin.Begin);
                        tmpBytes = BitConverter.GetBytes(Details.EncoderRes);
                        KSMSharedMem.Write(tmpBytes, 0, 4);

                        KSMSharedMem.Seek(APIOffset + 32 + 12 + 8 + 64, SeekOrigin.Begin);
                        tmpBytes = BitConverter.GetBytes(Details.InputLength);
                        KSMSharedMem.Write(tmpBytes, 0, 4);

                        KSMSharedMem.Seek(APIOffset + 36 + 12 + 8 + 64, SeekOrigin.Begin);
                        tmpBytes = BitConverter.GetBytes(Details.OutputLength);
                        KSMSharedMem.Write(tmpBytes, 0, 4);

                        KSMSharedMem.Seek(APIOffset + 40 + 12 + 8 + 64, SeekOrigin.Begin);
                        tmpBytes = BitConverter.GetBytes(Details.CycleTime);
                        KSMSharedMem.Write(tmpBytes, 0, 4);

                        KSMSharedMem.Seek(APIOffset + 44 + 12 + 8 + 64, SeekOrigin.Begin);
                        tmpBytes = BitConverter.GetBytes(Details.VariableIndexOffset);
                        KSMSharedMem.Write(tmpBytes, 0, 4);

                        // Set the API command event and wait for the acknowledge event
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        if (!hAPIAckEvt.WaitOne(10000)) //waiting api return command completed event
                        {
                            //Release ownership of API mutex before exit this function
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        //Read back returncode at returned code address
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        KSMSharedMem.Read(tmpBytes, 0, 4);


                        //Reset read and write offset pointer of shared memory to API command and acknowledge block
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // Release ownership of API mutex before exit this function
                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode)BitConverter.ToInt32(tmpBytes, 0);
                    }
                    catch
                    {
                        //Release ownership of API mutex before exit this function
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }
            // Configure the virtual axis module
            public ReturnCode SetVirtualAxis(Int32 Index, McVirtualAxis Axis)
            {
                // synchronize memory access
                lock (MemoryLock)
                {
                    // Gain ownership of API mutex
                    if (!hAPIMutex.WaitOne(1000))
                        return ReturnCode.LinkBusy;

                    try
                    {
                        // Check if link is running
                        if (!CheckLinkStatus())
                        {
                            //Release ownership of API mutex before exit this function
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        // Parameters are laid out as 4-byte slots from +8 to +107: the index, then
                        // a module/offset/invert triple for each of power status, alarm, power
                        // control and reset, then a module/offset/length triple for each of
                        // encoder, target position, target velocity and target torque.
                        byte[] tmpBytes = BitConverter.GetBytes(244);
                        // Clear input/output data area from the API block
                        byte[] clearBytes = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(clearBytes, 0, APISMemSize);
                        //write API command
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        KSMSharedMem.Write(tmpBytes, 0, tmpBytes.Length);

                        //assign virtual axis index
                        tmpBytes = BitConverter.GetBytes(Index);
                        KSMSharedMem.Seek(APIOffset + 8, SeekOrigin.Begin);
                        KSMSharedMem.Write(tmpBytes, 0, tmpBytes.Length);

                        // power status module
                        tmpBytes = BitConverter.GetBytes(Axis.PowerStatusModule);
                        KSMSharedMem.Seek(APIOffset + 12, SeekOrigin.Begin);
                        KSMSharedMem.Write(tmpBytes, 0, tmpBytes.Length);

                        // power status offset
                        tmpBytes = BitConverter.GetBytes(Axis.PowerStatusOffset);
                        KSMSharedMem.Seek(APIOffset + 16, SeekOrigin.Begin);
                        KSMSharedMem.Write(tmpBytes, 0, tmpBytes.Length);

                        // Write the power status signal invert status value
                        int tmpVal = 0;
                        if (Axis.PowerStatusInvert)
                            tmpVal = 1;
                        tmpBytes = BitConverter.GetBytes(tmpVal);
                        KSMSharedMem.Seek(APIOffset + 20, SeekOrigin.Begin);
                        KSMSharedMem.Write(tmpBytes, 0, tmpBytes.Length);

                        // Alarm module
                        tmpBytes = BitConverter.GetBytes(Axis.AlarmModule);
                        KSMSharedMem.Seek(APIOffset + 24, SeekOrigin.Begin);
                        KSMSharedMem.Write(tmpBytes, 0, tmpBytes.Length);

                        // Alarm offset inside alarm module
                        tmpBytes = BitConverter.GetBytes(Axis.AlarmOffset);
                        KSMSharedMem.Seek(APIOffset + 28, SeekOrigin.Begin);
                        KSMSharedMem.Write(tmpBytes, 0, tmpBytes.Length);

                        // Write the alarm signal invert status value
                        tmpVal = 0;
                        if (Axis.AlarmInvert)
                            tmpVal = 1;
                        tmpBytes = BitConverter.GetBytes(tmpVal);
                        KSMSharedMem.Seek(APIOffset + 32, SeekOrigin.Begin);
                        KSMSharedMem.Write(tmpBytes, 0, tmpBytes.Length);

                        // Servo enable module
                        tmpBytes = BitConverter.GetBytes(Axis.PowerControlModule);
                        KSMSharedMem.Seek(APIOffset + 36, SeekOrigin.Begin);
                        KSMSharedMem.Write(tmpBytes, 0, tmpBytes.Length);

                        // Servo enable offset
                        tmpBytes = BitConverter.GetBytes(Axis.PowerControlOffset);
                        KSMSharedMem.Seek(APIOffset + 40, SeekOrigin.Begin);
                        KSMSharedMem.Write(tmpBytes, 0, tmpBytes.Length);

                        // Write the servo enable signal invert status value
                        tmpVal = 0;
                        if (Axis.PowerControlInvert)
                            tmpVal = 1;
                        tmpBytes = BitConverter.GetBytes(tmpVal);
                        KSMSharedMem.Seek(APIOffset + 44, SeekOrigin.Begin);
                        KSMSharedMem.Write(tmpBytes, 0, tmpBytes.Length);

                        // Reset module
                        tmpBytes = BitConverter.GetBytes(Axis.ResetModule);
                        KSMSharedMem.Seek(APIOffset + 48, SeekOrigin.Begin);
                        KSMSharedMem.Write(tmpBytes, 0, tmpBytes.Length);

                        // Reset offset
                        tmpBytes = BitConverter.GetBytes(Axis.ResetOffset);
                        KSMSharedMem.Seek(APIOffset + 52, SeekOrigin.Begin);
                        KSMSharedMem.Write(tmpBytes, 0, tmpBytes.Length);

                        // Write the reset signal invert status value
                        tmpVal = 0;
                        if (Axis.ResetInvert)
                            tmpVal = 1;
                        tmpBytes = BitConverter.GetBytes(tmpVal);
                        KSMSharedMem.Seek(APIOffset + 56, SeekOrigin.Begin);
                        KSMSharedMem.Write(tmpBytes, 0, tmpBytes.Length);

                        // Encoder module
                        tmpBytes = BitConverter.GetBytes(Axis.EncoderModule);
                        KSMSharedMem.Seek(APIOffset + 60, SeekOrigin.Begin);
                        KSMSharedMem.Write(tmpBytes, 0, tmpBytes.Length);

                        // Encoder offset
                        tmpBytes = BitConverter.GetBytes(Axis.EncoderOffset);
                        KSMSharedMem.Seek(APIOffset + 64, SeekOrigin.Begin);
                        KSMSharedMem.Write(tmpBytes, 0, tmpBytes.Length);

                        // Encoder signal length
                        tmpBytes = BitConverter.GetBytes(Axis.EncoderLength);
                        KSMSharedMem.Seek(APIOffset + 68, SeekOrigin.Begin);
                        KSMSharedMem.Write(tmpBytes, 0, tmpBytes.Length);

                        // Target position module
                        tmpBytes = BitConverter.GetBytes(Axis.TargetPositionModule);
                        KSMSharedMem.Seek(APIOffset + 72, SeekOrigin.Begin);
                        KSMSharedMem.Write(tmpBytes, 0, tmpBytes.Length);

                        // Target position offset
                        tmpBytes = BitConverter.GetBytes(Axis.TargetPositionOffset);
                        KSMSharedMem.Seek(APIOffset + 76, SeekOrigin.Begin);
                        KSMSharedMem.Write(tmpBytes, 0, tmpBytes.Length);

                        // Target position signal length
                        tmpBytes = BitConverter.GetBytes(Axis.TargetPositionLength);
                        KSMSharedMem.Seek(APIOffset + 80, SeekOrigin.Begin);
                        KSMSharedMem.Write(tmpBytes, 0, tmpBytes.Length);

                        // Target velocity module
                        tmpBytes = BitConverter.GetBytes(Axis.TargetVelocityModule);
                        KSMSharedMem.Seek(APIOffset + 84, SeekOrigin.Begin);
                        KSMSharedMem.Write(tmpBytes, 0, tmpBytes.Length);

                        // Target velocity offset
                        tmpBytes = BitConverter.GetBytes(Axis.TargetVelocityOffset);
                        KSMSharedMem.Seek(APIOffset + 88, SeekOrigin.Begin);
                        KSMSharedMem.Write(tmpBytes, 0, tmpBytes.Length);

                        // Target velocity signal length
                        tmpBytes = BitConverter.GetBytes(Axis.TargetVelocityLength);
                        KSMSharedMem.Seek(APIOffset + 92, SeekOrigin.Begin);
                        KSMSharedMem.Write(tmpBytes, 0, tmpBytes.Length);

                        // Target torque module
                        tmpBytes = BitConverter.GetBytes(Axis.TargetTorqueModule);
                        KSMSharedMem.Seek(APIOffset + 96, SeekOrigin.Begin);
                        KSMSharedMem.Write(tmpBytes, 0, tmpBytes.Length);

                        // Target torque offset
                        tmpBytes = BitConverter.GetBytes(Axis.TargetTorqueOffset);
                        KSMSharedMem.Seek(APIOffset + 100, SeekOrigin.Begin);
                        KSMSharedMem.Write(tmpBytes, 0, tmpBytes.Length);

                        // Target torque signal length
                        tmpBytes = BitConverter.GetBytes(Axis.TargetTorqueLength);
                        KSMSharedMem.Seek(APIOffset + 104, SeekOrigin.Begin);
                        KSMSharedMem.Write(tmpBytes, 0, tmpBytes.Length);

                        // Reset read and write offset pointer of shared memory to API command and acknowledge block
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

                        // Set the API command event and wait for the acknowledge event
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();
                        // Each write above must finish before the event set just before this
                        // point, or the engine may see a partial mapping.
                        if (!hAPIAckEvt.WaitOne(10000)) //waiting api return command completed event
                        {
                            //Release ownership of API mutex before exit this function
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.Failed;
                        }

                        //Read back returncode at returned code address
                        KSMSharedMem.Seek(APIOffset + 4, SeekOrigin.Begin);
                        // tmpBytes holds the last value written here, at least 4 bytes, so the
                        // result code fits.
                        KSMSharedMem.Read(tmpBytes, 0, 4);

                        //Reset read and write offset pointer of shared memory to API command and acknowledge block
                        KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
                        // Release ownership of API mutex before exit this function
                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode)BitConverter.ToInt32(tmpBytes, 0);
                    }
                    catch
                    {
                        //Release ownership of API mutex before exit this function
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }
        }
    }
}
