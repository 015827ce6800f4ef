/*
 * Exposes KINGSTAR subsystem commands and status queries as OPC UA method calls. Each one goes
 * through the shared LockExecute helper, which receives the remote method name, a GetNodeId
 * resolver, a factory for input arguments, a parser for output arguments and a lambda that turns a
 * KsError into the method's return type. The command methods send at most one argument and read
 * their results by position from the output array. GetStatus and GetStatusEx fill objects the
 * caller owns by decoding fixed-layout byte buffers: output 0 is the return code, output 1 the
 * subsystem status block and output 2 the diagnostics block. Both decoders read fields at
 * hard-coded byte offsets with BitConverter in host byte order, so every offset must match the
 * server's buffer layout exactly.
 */
using System;
using System.Text;
using Opc.Ua.Client;
using Opc.Ua;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;


namespace RennoLix.KINGSTAR.OpcUa.Api
{
    /// <summary>
    /// Client implementation that uses KINGSTAR Api Base but making OpcUa calls on top of a BaseUA implementation 
    /// </summary>
    public partial class Api : IApi, IApiInternal
    {

        #region Signature Implementations


        /// <summary>
        /// Sends Stop with no input arguments. The output array is converted by ParseCommandStatus,
        /// and a KsError reaching the last lambda is wrapped in a KsCommandStatus, so both paths
        /// give the caller a command status object.
        /// </summary>
        public KsCommandStatus Stop()
        {
            // nameof(Stop) is the method name handed to LockExecute, so renaming this C# method
            // also changes the name passed along with the call.
            return LockExecute<KsCommandStatus>(
                nameof(Stop),
                node => GetNodeId(node),
                () => null, //input arguments
                outputArguments => ParseCommandStatus(outputArguments), //output arguments 
                ksErr => new KsCommandStatus(ksErr),
                0);
        }

        /// <summary>
        /// Same call shape as Stop; only the method name passed to LockExecute differs, and it also
        /// comes from nameof.
        /// </summary>
        public KsCommandStatus Restart()
        {

            return LockExecute<KsCommandStatus>(
                nameof(Restart),
                node => GetNodeId(node),
                () => null, //input arguments
                outputArguments => ParseCommandStatus(outputArguments), //output arguments 
                ksErr => new KsCommandStatus(ksErr),
                0);
        }

        /// <summary>
        /// Requests an EtherCAT state transition. The enum is sent as its underlying int value, so
        /// its numeric values must match the ones the server expects.
        /// </summary>
        public KsCommandStatus RequestState(EthercatState State)
        {
            // The name here is a string literal rather than nameof, so unlike Stop and Restart it
            // does not follow a rename of this method.
            return LockExecute<KsCommandStatus>(
                "RequestState",
                node => GetNodeId(node),
                () => new object[] { (int)State }, //input arguments
                outputArguments => ParseCommandStatus(outputArguments), //output arguments 
                ksErr => new KsCommandStatus(ksErr),
                0);
        }

        /// <summary>
        /// Versão OpcUa de GetStatus
        /// </summary>
        public KsError GetStatus(SubsystemStatus Status, SubsystemDiagnostics Diagnostics)
        {
            // argumentos de entrada nulos, retorna *Invalid Pointer*
            if (Status == null && Diagnostics == null)
                return KsError.errNullParameter;

            // The earlier check returns errNullParameter only when both targets are null; if just
            // one is given, the other is skipped during decoding. The last lambda returns a
            // KsError unchanged.
            return LockExecute<KsError>(
                nameof(GetStatus),
                node => GetNodeId(node),
                () => null, //input arguments
                outputArguments => //output arguments 
                {
                    // guarda o codigo de retorno
                    int retVal = (int)outputArguments[0];
                   
                    // Declared outside the Status branch so the diagnostics decoding can size its
                    // slave array even when the caller passed no Status object.
                    int slaveCount = 0; // guarda o numero de escravos

                    // verifica se o estado deve ser lido
                    if (Status != null)
                    {
                        // The status header is five Int32 values: state at 0, requested state at
                        // 4, slave count at 8, IO count at 12 and axes count at 16. Per-item data
                        // therefore starts at byte 20.
                        Status.State = (EthercatState)BitConverter.ToInt32((byte[])outputArguments[1], 0);
                        Status.RequestedState = (EthercatState)BitConverter.ToInt32((byte[])outputArguments[1], 4);
                        Status.SlaveCount = BitConverter.ToInt32((byte[])outputArguments[1], 8);
                        // The count copied here also bounds the diagnostics slave loop below.
                        slaveCount = Status.SlaveCount;
                        Status.IOCount = BitConverter.ToInt32((byte[])outputArguments[1], 12);
                        Status.AxesCount = BitConverter.ToInt32((byte[])outputArguments[1], 16);

                        #region Status.SlaveStates
                        // A zero or negative count leaves SlaveStates null rather than an empty
                        // array, so callers must null-check it.
                        if (Status.SlaveCount > 0)
                        {
                            // Sized by the reported slave count, unlike the IO and axes arrays,
                            // which always hold 256 entries.
                            Status.SlaveStates = new EthercatState[Status.SlaveCount];
                            for (int i = 0; i < Status.SlaveCount; i++)
                            {
                                // Slave states are 4-byte entries starting at byte 20; for
                                // example, slave 3 is read at 20 + 4*3 = 32. The region reserves
                                // 256 entries, because the IO block starts at 20 + 256*4 = 1044.
                                Status.SlaveStates[i] = (EthercatState)BitConverter.ToInt32((byte[])outputArguments[1], 20 + (4 * i));
                            }
                        }
                        else
                        {
                            Status.SlaveStates = null;
                        }
                        #endregion

                        #region Status.IOStates
                        if (Status.IOCount > 0)
                        {
                            // When IOCount is positive, all 256 slots are read regardless of the
                            // count, so entries past IOCount hold whatever the server placed
                            // there.
                            Status.IOStates = new EthercatState[256];
                            for (int i = 0; i < 256; i++)
                            {
                                // IO state i sits at 1044 + 4*i. The last one, i = 255, ends at
                                // byte 2067, right before the axes block at 2068.
                                Status.IOStates[i] = (EthercatState)BitConverter.ToInt32((byte[])outputArguments[1], 1044 + (4 * i));
                            }

                        }
                        else
                        {
                            Status.IOStates = null;
                        }
                        #endregion

                        #region Status.AxesStates
                        if (Status.AxesCount > 0)
                        {
                            // Like IOStates, this is a fixed 256-entry array that is filled in
                            // full whenever AxesCount is positive.
                            Status.AxesStates = new AxisState[256];
                            for (int i = 0; i < 256; i++)
                            {
                                // Axis state i is at 2068 + 4*i, so the status buffer must hold at
                                // least 2068 + 1024 = 3092 bytes for this loop to stay in range.
                                Status.AxesStates[i] = (AxisState)BitConverter.ToInt32((byte[])outputArguments[1], 2068 + (4 * i));
                            }
                        }
                        else
                        {
                            Status.AxesStates = null;
                        }
                        #endregion
                    }
                    else
                    {
                        // Without a Status object, only the slave count at offset 8 is read,
                        // because the diagnostics loop still needs it.
                        slaveCount = BitConverter.ToInt32((byte[])outputArguments[1], 8);
                    }

                    //verifica se o diagnostico deve ser recuperado
                    if (Diagnostics != null)
                    {
                        // The diagnostics header is six UInt32 values at offsets 0, 4, 8, 12, 16
                        // and 20, so the per-slave records begin at byte 24.
                        Diagnostics.VendorId = BitConverter.ToUInt32((byte[])outputArguments[2], 0);
                        Diagnostics.ProductCode = BitConverter.ToUInt32((byte[])outputArguments[2], 4);
                        Diagnostics.RevisionNo = BitConverter.ToUInt32((byte[])outputArguments[2], 8);
                        Diagnostics.SerialNo = BitConverter.ToUInt32((byte[])outputArguments[2], 12);
                        Diagnostics.CyclicPacketLost = BitConverter.ToUInt32((byte[])outputArguments[2], 16);
                        Diagnostics.AcyclicPacketLost = BitConverter.ToUInt32((byte[])outputArguments[2], 20);
                       
                        #region Diagnostics.Slaves
                        // The slave count comes from the status buffer, not the diagnostics
                        // buffer, so both outputs must describe the same set of slaves.
                        if (slaveCount > 0)
                        {
                            // Allocates a fresh array and fresh SlaveDiagnostics objects,
                            // replacing anything the caller left in Diagnostics.Slaves.
                            Diagnostics.Slaves = new SlaveDiagnostics[slaveCount];
                            for (int i = 0; i < slaveCount; i++)
                            {
                                Diagnostics.Slaves[i] = new SlaveDiagnostics();
                                // Each slave record is 202 bytes long and starts at 24 + 202*i.
                                // For i = 2 the record begins at 24 + 404 = 428, and FixedAddress
                                // is its first UInt16.
                                Diagnostics.Slaves[i].FixedAddress = BitConverter.ToUInt16((byte[])outputArguments[2], 24 + (202 * i));
                                // Type is 64 bytes of UTF-16, so at most 32 characters, taken from
                                // record offsets 2 to 65. NUL padding is trimmed from both ends.
                                Diagnostics.Slaves[i].Type = Encoding.Unicode.GetString((byte[])outputArguments[2], 24 + (202 * i) + 2, 64).Trim('\0');
                                // Name follows directly at record offset 66, with the same 64-byte
                                // UTF-16 layout, and ends at offset 129.
                                Diagnostics.Slaves[i].Name = Encoding.Unicode.GetString((byte[])outputArguments[2], 24 + (202 * i) + 66, 64).Trim('\0');
                                // Five consecutive UInt32 fields occupy record offsets 130, 134,
                                // 138, 142 and 146.
                                Diagnostics.Slaves[i].DeviceType = BitConverter.ToUInt32((byte[])outputArguments[2], 24 + (202 * i) + 130);
                                Diagnostics.Slaves[i].VendorId = BitConverter.ToUInt32((byte[])outputArguments[2], 24 + (202 * i) + 134);
                                Diagnostics.Slaves[i].ProductCode = BitConverter.ToUInt32((byte[])outputArguments[2], 24 + (202 * i) + 138);
                                Diagnostics.Slaves[i].RevisionNo = BitConverter.ToUInt32((byte[])outputArguments[2], 24 + (202 * i) + 142);
                                Diagnostics.Slaves[i].SerialNo = BitConverter.ToUInt32((byte[])outputArguments[2], 24 + (202 * i) + 146);
                                // Two UInt16 fields follow at record offsets 150 and 152.
                                Diagnostics.Slaves[i].MailboxIn = BitConverter.ToUInt16((byte[])outputArguments[2], 24 + (202 * i) + 150);
                                Diagnostics.Slaves[i].MailboxOut = BitConverter.ToUInt16((byte[])outputArguments[2], 24 + (202 * i) + 152);
                                // Three single bytes follow at 154, 155 and 156. Record offset 157
                                // is not read, and StationAddress resumes at 158.
                                Diagnostics.Slaves[i].LinkStatus = ((byte[])outputArguments[2])[24 + (202 * i) + 154];
                                Diagnostics.Slaves[i].LinkPreset = ((byte[])outputArguments[2])[24 + (202 * i) + 155];
                                Diagnostics.Slaves[i].Flags = ((byte[])outputArguments[2])[24 + (202 * i) + 156];
                                // Five consecutive UInt16 fields occupy record offsets 158 to 167,
                                // followed by two single bytes at 168 and 169.
                                Diagnostics.Slaves[i].StationAddress = BitConverter.ToUInt16((byte[])outputArguments[2], 24 + (202 * i) + 158);
                                Diagnostics.Slaves[i].DlStatus = BitConverter.ToUInt16((byte[])outputArguments[2], 24 + (202 * i) + 160);
                                Diagnostics.Slaves[i].AlStatus = BitConverter.ToUInt16((byte[])outputArguments[2], 24 + (202 * i) + 162);
                                Diagnostics.Slaves[i].AlControl = BitConverter.ToUInt16((byte[])outputArguments[2], 24 + (202 * i) + 164);
                                Diagnostics.Slaves[i].AlStatusCode = BitConverter.ToUInt16((byte[])outputArguments[2], 24 + (202 * i) + 166);
                                Diagnostics.Slaves[i].LinkConnStatus = ((byte[])outputArguments[2])[24 + (202 * i) + 168];
                                Diagnostics.Slaves[i].LinkConnControl = ((byte[])outputArguments[2])[24 + (202 * i) + 169];
                                // The four-element arrays are newly allocated for each slave.
                                // PortAddress takes UInt16 values at 170, 172, 174 and 176, while
                                // FrameCrc, PhyCrc and LostLink each take four single bytes
                                // starting at 178, 182 and 186.
                                Diagnostics.Slaves[i].PortAddress = new ushort[4];
                                Diagnostics.Slaves[i].PortAddress[0] = BitConverter.ToUInt16((byte[])outputArguments[2], 24 + (202 * i) + 170);
                                Diagnostics.Slaves[i].PortAddress[1] = BitConverter.ToUInt16((byte[])outputArguments[2], 24 + (202 * i) + 172);
                                Diagnostics.Slaves[i].PortAddress[2] = BitConverter.ToUInt16((byte[])outputArguments[2], 24 + (202 * i) + 174);
                                Diagnostics.Slaves[i].PortAddress[3] = BitConverter.ToUInt16((byte[])outputArguments[2], 24 + (202 * i) + 176);
                                Diagnostics.Slaves[i].FrameCrc = new byte[4];
                                Diagnostics.Slaves[i].FrameCrc[0] = ((byte[])outputArguments[2])[24 + (202 * i) + 178];
                                Diagnostics.Slaves[i].FrameCrc[1] = ((byte[])outputArguments[2])[24 + (202 * i) + 179];
                                Diagnostics.Slaves[i].FrameCrc[2] = ((byte[])outputArguments[2])[24 + (202 * i) + 180];
                                Diagnostics.Slaves[i].FrameCrc[3] = ((byte[])outputArguments[2])[24 + (202 * i) + 181];
                                Diagnostics.Slaves[i].PhyCrc = new byte[4];
                                Diagnostics.Slaves[i].PhyCrc[0] = ((byte[])outputArguments[2])[24 + (202 * i) + 182];
                                Diagnostics.Slaves[i].PhyCrc[1] = ((byte[])outputArguments[2])[24 + (202 * i) + 183];
                                Diagnostics.Slaves[i].PhyCrc[2] = ((byte[])outputArguments[2])[24 + (202 * i) + 184];
                                Diagnostics.Slaves[i].PhyCrc[3] = ((byte[])outputArguments[2])[24 + (202 * i) + 185];
                                Diagnostics.Slaves[i].LostLink = new byte[4];
                                Diagnostics.Slaves[i].LostLink[0] = ((byte[])outputArguments[2])[24 + (202 * i) + 186];
                                Diagnostics.Slaves[i].LostLink[1] = ((byte[])outputArguments[2])[24 + (202 * i) + 187];
                                Diagnostics.Slaves[i].LostLink[2] = ((byte[])outputArguments[2])[24 + (202 * i) + 188];
                                Diagnostics.Slaves[i].LostLink[3] = ((byte[])outputArguments[2])[24 + (202 * i) + 189];
                                // The last three UInt32 fields at 190, 194 and 198 end at record
                                // offset 201, which is why the record stride is 202.
                                Diagnostics.Slaves[i].CyclicWc = BitConverter.ToUInt32((byte[])outputArguments[2], 24 + (202 * i) + 190);
                                Diagnostics.Slaves[i].NotPresent = BitConverter.ToUInt32((byte[])outputArguments[2], 24 + (202 * i) + 194);
                                Diagnostics.Slaves[i].AbnormalState = BitConverter.ToUInt32((byte[])outputArguments[2], 24 + (202 * i) + 198);
                            }
                        }
                        else
                        {
                            // With no slaves, Slaves is set to null instead of an empty array.
                            Diagnostics.Slaves = null;
                        }
                        #endregion

                    }

                    // The code from output 0 is cast to KsError only after decoding; unlike
                    // GetStatusEx, this method decodes both buffers whatever that code is.
                    return (KsError)retVal;

                },
                ksErr => ksErr,
                0);  


        }

        /// <summary>
        /// Versão OpcUa de GetStatusEx
        /// </summary>
       public KsError GetStatusEx(SubsystemStatusEx Status, SubsystemDiagnostics Diagnostics){
            // argumentos de entrada nulos, retorna *Invalid Pointer*
            if (Status == null && Diagnostics == null)
                return KsError.errNullParameter;

            // Follows the same null-argument rule and call shape as GetStatus. The status block
            // has a longer header, adds groups and cams, and carries a configuration stamp for
            // every item kind.
            return LockExecute<KsError>(
                nameof(GetStatusEx),
                node => GetNodeId(node),
                () => null, //input arguments
                outputArguments => //output arguments 
                {
                    // guarda o codigo de retorno
                    int retVal = (int)outputArguments[0];

                    // se houver erro, retorna o erro
                    if (retVal != (int)KsError.errNoError)
                    {
                        // Any code other than errNoError is returned here before the buffers are
                        // touched, so Status and Diagnostics keep whatever values they had.
                        return (KsError)retVal;
                    }

                    // As in GetStatus, declared outside the Status branch so diagnostics can be
                    // sized without a Status object.
                    int slaveCount = 0; // guarda o numero de escravos

                    // verifica se o estado deve ser lido
                    if (Status != null)
                    {
                        // The extended header holds seven Int32 values at offsets 0 to 24 and one
                        // UInt64 stamp at 28 to 35, so per-item data starts at byte 36.
                        Status.State = (EthercatState)BitConverter.ToInt32((byte[])outputArguments[1], 0);
                        Status.RequestedState = (EthercatState)BitConverter.ToInt32((byte[])outputArguments[1], 4);
                        Status.SlaveCount = BitConverter.ToInt32((byte[])outputArguments[1], 8);
                        slaveCount = Status.SlaveCount;
                        Status.IOCount = BitConverter.ToInt32((byte[])outputArguments[1], 12);
                        Status.AxesCount = BitConverter.ToInt32((byte[])outputArguments[1], 16);
                        Status.GroupCount = BitConverter.ToInt32((byte[])outputArguments[1], 20);
                        Status.CamCount = BitConverter.ToInt32((byte[])outputArguments[1], 24);
                        Status.SubsystemConfigurationStamp = BitConverter.ToUInt64((byte[])outputArguments[1], 28);


                        #region Status.SlaveState e Status.SlaveConfigurationStamps
                        // Slave states and their stamps are filled together, and both arrays are
                        // null when the count is zero or negative.
                        if (Status.SlaveCount > 0)
                        {
                            Status.SlaveStates = new EthercatState[Status.SlaveCount];
                            Status.SlaveConfigurationStamps = new ulong[Status.SlaveCount];
                            for (int i = 0; i < Status.SlaveCount; i++)
                            {
                                // Each state region reserves 256 four-byte entries: slaves from
                                // 36, IO from 1060, axes from 2084 and groups from 3108, each
                                // region starting 1024 bytes after the previous one.
                                Status.SlaveStates[i] = (EthercatState)BitConverter.ToInt32((byte[])outputArguments[1], 36 + (4 * i));
                                // Each stamp region holds 256 eight-byte entries, starting 2048
                                // bytes after the previous one: slaves at 4388, IO at 6436, axes
                                // at 8484, groups at 10532 and cams at 12580. For example, slave
                                // 3's stamp is at 4388 + 24 = 4412.
                                Status.SlaveConfigurationStamps[i] = BitConverter.ToUInt64((byte[])outputArguments[1], 4388 + (8 * i));
                            }
                        }
                        else
                        {
                            Status.SlaveStates = null;
                            Status.SlaveConfigurationStamps = null;
                        }
                        #endregion

                        #region Status.IOStates e Status.IOConfigurationStamps
                        if (Status.IOCount > 0)
                        {
                            // As in GetStatus, the IO arrays are fixed at 256 entries and read in
                            // full whenever IOCount is positive.
                            Status.IOStates = new EthercatState[256];
                            Status.IOConfigurationStamps = new ulong[256];
                            for (int i = 0; i < 256; i++)
                            {
                                // IO state i is at 1060 + 4*i, and its stamp is at 6436 + 8*i.
                                Status.IOStates[i] = (EthercatState)BitConverter.ToInt32((byte[])outputArguments[1], 1060 + (4 * i));
                                Status.IOConfigurationStamps[i] = BitConverter.ToUInt64((byte[])outputArguments[1], 6436 + (8 * i));
                            }

                        }
                        else
                        {
                            Status.IOStates = null;
                            Status.IOConfigurationStamps = null;
                        }
                        #endregion

                        #region Status.AxesStates e Status.AxesConfigurationStamps
                        if (Status.AxesCount > 0)
                        {
                            Status.AxesStates = new AxisState[256];
                            Status.AxesConfigurationStamps = new ulong[256];
                            for (int i = 0; i < 256; i++)
                            {
                                // Axis state i is at 2084 + 4*i, and its stamp is at 8484 + 8*i;
                                // both arrays hold 256 entries.
                                Status.AxesStates[i] = (AxisState)BitConverter.ToInt32((byte[])outputArguments[1], 2084 + (4 * i));
                                Status.AxesConfigurationStamps[i] = BitConverter.ToUInt64((byte[])outputArguments[1], 8484 + (8 * i));
                            }
                        }
                        else
                        {
                            Status.AxesStates = null;
                            Status.AxesConfigurationStamps = null;
                        }
                        #endregion

                        #region Status.GroupStates e Status.GroupConfigurationStamps
                        if (Status.GroupCount > 0)
                        {
                            // Group arrays are sized by GroupCount, like the slave arrays, rather
                            // than fixed at 256.
                            Status.GroupStates = new GroupState[Status.GroupCount];
                            Status.GroupConfigurationStamps = new ulong[Status.GroupCount];
                            for (int i = 0; i < Status.GroupCount; i++)
                            {
                                // Group state i is read at 3108 + 4*i; group 0 begins right after
                                // the axes region ends at byte 3107.
                                Status.GroupStates[i] = (GroupState)BitConverter.ToInt32((byte[])outputArguments[1], 3108 + (4 * i));
                                Status.GroupConfigurationStamps[i] = BitConverter.ToUInt64((byte[])outputArguments[1], 10532 + (8 * i));
                            }
                        }
                        else
                        {
                            Status.GroupStates = null;
                            Status.GroupConfigurationStamps = null;
                        }
                        #endregion

                        #region Status.CamStates e Status.CamConfigurationStamps
                        if (Status.CamCount > 0)
                        {
                            // Cam arrays are sized by CamCount and are set to null when it is zero
                            // or negative.
                            Status.CamStates = new bool[Status.CamCount];
                            Status.CamConfigurationStamps = new ulong[Status.CamCount];
                            for (int i = 0; i < Status.CamCount; i++)
                            {
                                // Cam states are one byte each, starting at 4132. Only a byte
                                // equal to 1 gives true; any other value gives false. The 256-byte
                                // cam region ends at 4387, just before the slave stamps at 4388.
                                Status.CamStates[i] = ((byte[])outputArguments[1])[4132 + i] == 1;
                                // Cam stamp i is at 12580 + 8*i, so reading cam i requires the
                                // status buffer to reach byte 12587 + 8*i.
                                Status.CamConfigurationStamps[i] = BitConverter.ToUInt64((byte[])outputArguments[1], 12580 + (8 * i));
                            }
                        }
                        else
                        {
                            Status.CamStates= null;
                            Status.CamConfigurationStamps = null;
                        }
                        #endregion
                    }
                    else
                    {
                        // Same fallback as in GetStatus: only the slave count is read, and the
                        // extended header also keeps it at offset 8.
                        slaveCount = BitConverter.ToInt32((byte[])outputArguments[1], 8);
                    }

                    //verifica se o diagnostico deve ser recuperado
                    if (Diagnostics != null)
                    {
                        // The diagnostics layout is the same as in GetStatus: a 24-byte header of
                        // six UInt32 values followed by 202-byte slave records.
                        Diagnostics.VendorId = BitConverter.ToUInt32((byte[])outputArguments[2], 0);
                        Diagnostics.ProductCode = BitConverter.ToUInt32((byte[])outputArguments[2], 4);
                        Diagnostics.RevisionNo = BitConverter.ToUInt32((byte[])outputArguments[2], 8);
                        Diagnostics.SerialNo = BitConverter.ToUInt32((byte[])outputArguments[2], 12);
                        Diagnostics.CyclicPacketLost = BitConverter.ToUInt32((byte[])outputArguments[2], 16);
                        Diagnostics.AcyclicPacketLost = BitConverter.ToUInt32((byte[])outputArguments[2], 20);

                        #region Diagnostics.Slaves
                        // The array is sized from the status buffer's slave count, so any records
                        // in the diagnostics block beyond that count are not read.
                        if (slaveCount > 0)
                        {
                            Diagnostics.Slaves = new SlaveDiagnostics[slaveCount];
                            for (int i = 0; i < slaveCount; i++)
                            {
                                Diagnostics.Slaves[i] = new SlaveDiagnostics();
                                // Record i begins at 24 + 202*i, with the same field offsets as in
                                // GetStatus, so a layout change must be made in both methods.
                                Diagnostics.Slaves[i].FixedAddress = BitConverter.ToUInt16((byte[])outputArguments[2], 24 + (202 * i));
                                // Holds at most 32 UTF-16 characters from record offsets 2 to 65,
                                // with NUL padding trimmed.
                                Diagnostics.Slaves[i].Type = Encoding.Unicode.GetString((byte[])outputArguments[2], 24 + (202 * i) + 2, 64).Trim('\0');
                                Diagnostics.Slaves[i].Name = Encoding.Unicode.GetString((byte[])outputArguments[2], 24 + (202 * i) + 66, 64).Trim('\0');
                                Diagnostics.Slaves[i].DeviceType = BitConverter.ToUInt32((byte[])outputArguments[2], 24 + (202 * i) + 130);
                                Diagnostics.Slaves[i].VendorId = BitConverter.ToUInt32((byte[])outputArguments[2], 24 + (202 * i) + 134);
                                Diagnostics.Slaves[i].ProductCode = BitConverter.ToUInt32((byte[])outputArguments[2], 24 + (202 * i) + 138);
                                Diagnostics.Slaves[i].RevisionNo = BitConverter.ToUInt32((byte[])outputArguments[2], 24 + (202 * i) + 142);
                                Diagnostics.Slaves[i].SerialNo = BitConverter.ToUInt32((byte[])outputArguments[2], 24 + (202 * i) + 146);
                                Diagnostics.Slaves[i].MailboxIn = BitConverter.ToUInt16((byte[])outputArguments[2], 24 + (202 * i) + 150);
                                Diagnostics.Slaves[i].MailboxOut = BitConverter.ToUInt16((byte[])outputArguments[2], 24 + (202 * i) + 152);
                                Diagnostics.Slaves[i].LinkStatus = ((byte[])outputArguments[2])[24 + (202 * i) + 154];
                                Diagnostics.Slaves[i].LinkPreset = ((byte[])outputArguments[2])[24 + (202 * i) + 155];
                                Diagnostics.Slaves[i].Flags = ((byte[])outputArguments[2])[24 + (202 * i) + 156];
                                Diagnostics.Slaves[i].StationAddress = BitConverter.ToUInt16((byte[])outputArguments[2], 24 + (202 * i) + 158);
                                Diagnostics.Slaves[i].DlStatus = BitConverter.ToUInt16((byte[])outputArguments[2], 24 + (202 * i) + 160);
                                Diagnostics.Slaves[i].AlStatus = BitConverter.ToUInt16((byte[])outputArguments[2], 24 + (202 * i) + 162);
                                Diagnostics.Slaves[i].AlControl = BitConverter.ToUInt16((byte[])outputArguments[2], 24 + (202 * i) + 164);
                                Diagnostics.Slaves[i].AlStatusCode = BitConverter.ToUInt16((byte[])outputArguments[2], 24 + (202 * i) + 166);
                                Diagnostics.Slaves[i].LinkConnStatus = ((byte[])outputArguments[2])[24 + (202 * i) + 168];
                                Diagnostics.Slaves[i].LinkConnControl = ((byte[])outputArguments[2])[24 + (202 * i) + 169];
                                Diagnostics.Slaves[i].PortAddress = new ushort[4];
                                Diagnostics.Slaves[i].PortAddress[0] = BitConverter.ToUInt16((byte[])outputArguments[2], 24 + (202 * i) + 170);
                                Diagnostics.Slaves[i].PortAddress[1] = BitConverter.ToUInt16((byte[])outputArguments[2], 24 + (202 * i) + 172);
                                Diagnostics.Slaves[i].PortAddress[2] = BitConverter.ToUInt16((byte[])outputArguments[2], 24 + (202 * i) + 174);
                                Diagnostics.Slaves[i].PortAddress[3] = BitConverter.ToUInt16((byte[])outputArguments[2], 24 + (202 * i) + 176);
                                Diagnostics.Slaves[i].FrameCrc = new byte[4];
                                Diagnostics.Slaves[i].FrameCrc[0] = ((byte[])outputArguments[2])[24 + (202 * i) + 178];
                                Diagnostics.Slaves[i].FrameCrc[1] = ((byte[])outputArguments[2])[24 + (202 * i) + 179];
                                Diagnostics.Slaves[i].FrameCrc[2] = ((byte[])outputArguments[2])[24 + (202 * i) + 180];
                                Diagnostics.Slaves[i].FrameCrc[3] = ((byte[])outputArguments[2])[24 + (202 * i) + 181];
                                Diagnostics.Slaves[i].PhyCrc = new byte[4];
                                Diagnostics.Slaves[i].PhyCrc[0] = ((byte[])outputArguments[2])[24 + (202 * i) + 182];
                                Diagnostics.Slaves[i].PhyCrc[1] = ((byte[])outputArguments[2])[24 + (202 * i) + 183];
                                Diagnostics.Slaves[i].PhyCrc[2] = ((byte[])outputArguments[2])[24 + (202 * i) + 184];
                                Diagnostics.Slaves[i].PhyCrc[3] = ((byte[])outputArguments[2])[24 + (202 * i) + 185];
                                Diagnostics.Slaves[i].LostLink = new byte[4];
                                Diagnostics.Slaves[i].LostLink[0] = ((byte[])outputArguments[2])[24 + (202 * i) + 186];
                                Diagnostics.Slaves[i].LostLink[1] = ((byte[])outputArguments[2])[24 + (202 * i) + 187];
                                Diagnostics.Slaves[i].LostLink[2] = ((byte[])outputArguments[2])[24 + (202 * i) + 188];
                                Diagnostics.Slaves[i].LostLink[3] = ((byte[])outputArguments[2])[24 + (202 * i) + 189];
                                Diagnostics.Slaves[i].CyclicWc = BitConverter.ToUInt32((byte[])outputArguments[2], 24 + (202 * i) + 190);
                                Diagnostics.Slaves[i].NotPresent = BitConverter.ToUInt32((byte[])outputArguments[2], 24 + (202 * i) + 194);
                                Diagnostics.Slaves[i].AbnormalState = BitConverter.ToUInt32((byte[])outputArguments[2], 24 + (202 * i) + 198);
                            }
                        }
                        else
                        {
                            Diagnostics.Slaves = null;
                        }
                        #endregion

                    }

                    // Reached only when the return code equals errNoError, so this returns that
                    // code.
                    return (KsError)retVal;

                },
                ksErr => ksErr,
                0);
        }


        /// <summary>
        /// Sends the boolean as the single input. The result is the first output, unboxed as int
        /// and cast to KsError.
        /// </summary>
        public KsError EnableAliases(bool Active)
        {
            return LockExecute<KsError>(
                nameof(EnableAliases),
                node => GetNodeId(node),
                () => new object[] { Active }, //input arguments
                outputArguments => (KsError)(int)outputArguments?[0], //output arguments 
                ksErr => ksErr,
                0);
        }

        /// <summary>
        /// Builds a KsReturn&lt;bool&gt; from the error code in output 0 and the flag in output 1.
        /// </summary>
        public KsReturn<bool> GetAliasesStatus()
        {
            // The last lambda wraps a KsError in a KsReturn<bool> without supplying a value.
            return LockExecute<KsReturn<bool>>(
                nameof(GetAliasesStatus),
                node => GetNodeId(node),
                () => null, //input arguments
                outputArguments => new KsReturn<bool>((KsError)(int)outputArguments?[0], (bool)outputArguments?[1]), //output arguments 
                ksErr => new KsReturn<bool>(ksErr),
                0);
        }

        /// <summary>
        /// The DcCycle enum is sent as its int value. Output 0 is the error code, and output 1 is
        /// unboxed directly as ulong, so it must arrive boxed as exactly that type.
        /// </summary>
        public KsReturn<ulong> GetDCSystemTime(DcCycle Cycle)
        {
            return LockExecute<KsReturn<ulong>>(
                nameof(GetDCSystemTime),
                node => GetNodeId(node),
                () => new object[] { (int)Cycle }, //input arguments
                outputArguments => new KsReturn<ulong>((KsError)(int)outputArguments?[0], (ulong)outputArguments?[1]), //output arguments 
                ksErr => new KsReturn<ulong>(ksErr),
                0);
        }
        #endregion
    }
}
