using System;
using System.Linq;
using System.Text;

namespace RennoLix.KINGSTAR.API
{
    public partial class Subsystem : IApiSubsystem
    {
        public partial class SdoObject : ISdoObject
        {
            #region ISdoObject members

            /// <summary>
            /// Reads an SDO value from a slave SDO object.
            /// </summary>
            /// <param name="SlaveID">Index of the target slave on the network.</param>
            /// <param name="ObIndex">Index of the SDO object to read.</param>
            /// <param name="ObSubIndex">Subindex of the SDO object to read.</param>
            /// <param name="Length">Length of the value to read.</param>
            /// <param name="Value">Buffer that returns the read value.</param>
            /// <returns>Operation return code</returns>
            public ReturnCode Read(int SlaveID, int ObIndex, int ObSubIndex, int Length, ref byte[] Value)
            {
                // This method uses the same locked exchange as the servo commands. Its arguments
                // take four int slots at offsets 8, 12, 16 and 20, and the data starts at offset
                // 24.
                lock (MemoryLock)
                {
                    if (!hAPIMutex.WaitOne(1000))
                        return ReturnCode.LinkBusy;

                    try
                    {
                        if (!CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        //Operation ID
                        byte[] Data;
                        Data = BitConverter.GetBytes((int)KSFunctions.eSdoReadParam);

                        //Clear 
                        byte[] Empty = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        // Clearing the block means that bytes past what the real-time side writes
                        // at offset 24 read back as zero.
                        KSMSharedMem.Write(Empty, 0, APISMemSize);

                        //Write Operation ID
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(Data, 0, Data.Length);

                        //Write Arguments
                        KSMSharedMem.Seek(APIOffset + 8, System.IO.SeekOrigin.Begin);
                        Data = BitConverter.GetBytes(SlaveID);
                        KSMSharedMem.Write(Data, 0, Data.Length);
                        KSMSharedMem.Seek(APIOffset + 12, System.IO.SeekOrigin.Begin);
                        Data = BitConverter.GetBytes(ObIndex);
                        KSMSharedMem.Write(Data, 0, Data.Length);
                        KSMSharedMem.Seek(APIOffset + 16, System.IO.SeekOrigin.Begin);
                        Data = BitConverter.GetBytes(ObSubIndex);
                        KSMSharedMem.Write(Data, 0, Data.Length);
                        KSMSharedMem.Seek(APIOffset + 20, System.IO.SeekOrigin.Begin);
                        // Length tells the real-time side how many bytes to return. The same count
                        // is copied into Value below, so Value must hold at least Length bytes,
                        // and 24 + Length must fit within the command area.
                        Data = BitConverter.GetBytes(Length);
                        KSMSharedMem.Write(Data, 0, Data.Length);
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);

                        //Trigger Event to process API
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        //Wait processing to complete
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            // On timeout Value is left untouched.
                            return ReturnCode.Failed;
                        }

                        //Get Out Value
                        KSMSharedMem.Seek(APIOffset + 24, System.IO.SeekOrigin.Begin);
                        // Length bytes are copied straight into the caller's array from offset 24,
                        // even if the return code read next reports an error. For example, with
                        // Length 4 the bytes come from offsets 24 to 27.
                        KSMSharedMem.Read(Value, 0, Length);

                        //Get Return code
                        KSMSharedMem.Seek(APIOffset + 4, System.IO.SeekOrigin.Begin);
                        // Data still holds the 4-byte Length conversion, so it can take the return
                        // code.
                        KSMSharedMem.Read(Data, 0, 4);
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);

                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode)BitConverter.ToInt32(Data, 0);
                    }
                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            /// <summary>
            /// Writes an SDO value to a slave SDO object.
            /// </summary>
            /// <param name="SlaveID">Index of the target slave on the network.</param>
            /// <param name="ObIndex">Index of the SDO object to write.</param>
            /// <param name="ObSubIndex">Subindex of the SDO object to write.</param>
            /// <param name="Value">Value to write.</param>
            /// <param name="Length">Length of the value to write.</param>
            /// <returns>Operation return code</returns>
            public ReturnCode Write(int SlaveID, int ObIndex, int ObSubIndex, byte[] Value, int Length)
            {
                lock (MemoryLock)
                {
                    if (!hAPIMutex.WaitOne(1000))
                        return ReturnCode.LinkBusy;

                    try
                    {
                        if (!CheckLinkStatus())
                        {
                            hAPIMutex.ReleaseMutex();
                            return ReturnCode.WrongEnv;
                        }

                        //Operation ID
                        byte[] Data;
                        // The layout matches Read: SlaveID, ObIndex, ObSubIndex and Length at
                        // offsets 8 to 20, and the payload at 24.
                        Data = BitConverter.GetBytes((int)KSFunctions.eSdoWriteParam);

                        //Clear 
                        byte[] Empty = new byte[APISMemSize];
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(Empty, 0, APISMemSize);

                        //Write Operation ID
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Write(Data, 0, Data.Length);

                        //Write Arguments
                        KSMSharedMem.Seek(APIOffset + 8, System.IO.SeekOrigin.Begin);
                        Data = BitConverter.GetBytes(SlaveID);
                        KSMSharedMem.Write(Data, 0, Data.Length);
                        KSMSharedMem.Seek(APIOffset + 12, System.IO.SeekOrigin.Begin);
                        Data = BitConverter.GetBytes(ObIndex);
                        KSMSharedMem.Write(Data, 0, Data.Length);
                        KSMSharedMem.Seek(APIOffset + 16, System.IO.SeekOrigin.Begin);
                        Data = BitConverter.GetBytes(ObSubIndex);
                        KSMSharedMem.Write(Data, 0, Data.Length);
                        KSMSharedMem.Seek(APIOffset + 20, System.IO.SeekOrigin.Begin);
                        // Length is sent as the size the real-time side should use. The bytes
                        // copied below are Value.Length, which is a separate number.
                        Data = BitConverter.GetBytes(Length);
                        KSMSharedMem.Write(Data, 0, Data.Length);
                        KSMSharedMem.Seek(APIOffset + 24, System.IO.SeekOrigin.Begin);
                        // The whole Value array is copied from offset 24, so its size must fit in
                        // the command area after that offset.
                        KSMSharedMem.Write(Value, 0, Value.Length);
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);

                        //Trigger Event to process API
                        hAPIAckEvt.Reset();
                        hAPICmdEvt.Set();

                        //Wait processing to complete
                        if (!hAPIAckEvt.WaitOne(10000))
                        {
                            hAPIMutex.ReleaseMutex();
                            // On timeout the slave object may or may not have been written.
                            return ReturnCode.Failed;
                        }

                        //Get Return code
                        KSMSharedMem.Seek(APIOffset + 4, System.IO.SeekOrigin.Begin);
                        KSMSharedMem.Read(Data, 0, 4);
                        KSMSharedMem.Seek(APIOffset, System.IO.SeekOrigin.Begin);

                        hAPIMutex.ReleaseMutex();
                        return (ReturnCode)BitConverter.ToInt32(Data, 0);
                    }
                    catch
                    {
                        hAPIMutex.ReleaseMutex();
                        return ReturnCode.Failed;
                    }
                }
            }

            #endregion
        }
    }
}
