using RennoLix.KINGSTAR.Base.Api;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace RennoLix.KINGSTAR.Base.Class
{
    /// <summary>
    /// Represents one field device addressed by Index. Identity and lengths are cached from the
    /// last successful query. Only State raises PropertyChanged. Every request method throws if the
    /// request fails when it is issued; otherwise the outcome travels in the returned command.
    /// </summary>
    internal class Slave : ISlave, INotifyPropertyChanged
    {
        #region RtX layer API
        /// <summary>
        /// Every device call goes through container.aPI, with Index as the only key that selects
        /// this device.
        /// </summary>
        internal BaseSubsystem container;
        #endregion

        #region State
        /// <summary>
        /// Written on every UpdateConfiguration call, even when the device query fails. The public
        /// UpdateConfiguration overload always resets it to 0.
        /// </summary>
        internal ulong ConfigurationStamp { get; set; }

        /// <summary>
        /// These identity values are written only by UpdateConfiguration, and only on a successful
        /// query. After a failed query they keep their previous values, or their defaults if no
        /// query has succeeded yet.
        /// </summary>
        public string Name { get; internal set; }
        public UInt32 VendorId { get; internal set; }
        public UInt32 ProductCode { get; internal set; }
        public UInt32 RevisionNumber { get; internal set; }
        public UInt32 SerialNumber { get; internal set; }
        public UInt16 Alias { get; internal set; }
        public UInt16 ExplicitId { get; internal set; }

        private EthercatState _state;
        /// <summary>
        /// This is the only property that notifies subscribers, so a UI can bind to it. Identity
        /// and lengths change silently.
        /// </summary>
        public EthercatState State
        {
            get
            {
                return _state;
            }
            internal set
            {
                // Assigning the current value again raises nothing, so repeated polls of an
                // unchanged state do not flood subscribers.
                if (value != _state)
                {
                    _state = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// These lengths refresh only through UpdateConfiguration. After OverridePdoConfiguration
        /// they keep the old values until the next refresh.
        /// </summary>
        public UInt32 InputLength { get; private set; }
        public UInt32 OutputLength { get; private set; }
        public int Index { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion


        #region Constructors
        /// <summary>
        /// Builds the wrapper and immediately reads the device's identity. A failed read here does
        /// not throw; the properties stay at their defaults.
        /// </summary>
        internal Slave(
            BaseSubsystem kingstar,
            int slaveIndex
            )
        {
            this.container = kingstar;
            // Index and container must be set before UpdateConfiguration runs, because the query
            // uses both.
            this.Index = slaveIndex;
            ConfigurationStamp = 0;
            UpdateConfiguration();
        }
        #endregion

        /// <summary>
        /// Records a reported state. It also refreshes the cached configuration when the device
        /// rises into ESM_SAFEOP or higher, since the process data lengths can change on that step.
        /// </summary>
        internal void UpdateStatus(EthercatState state)
        {
            // Captured before the assignment, because after it State already equals state and the
            // edge could no longer be detected.
            EthercatState previous = State;
            State = state;
            // Fires only on the rising edge, using the enum's numeric order. ESM_PREOP to
            // ESM_SAFEOP triggers a refresh. Moving within or above ESM_SAFEOP, or dropping back
            // below it, does not.
            if (previous < EthercatState.ecatSafeOP && state >= EthercatState.ecatSafeOP)
            {
                // This refresh assigns State again from the device's own answer. If that answer
                // differs from state, a second PropertyChanged is raised. It also resets
                // ConfigurationStamp to 0.
                UpdateConfiguration();
            }
        }

        #region Slave configuration

        /// <summary>
        /// Overrides the PDO layout from the slave information file (XML description) 
        /// In order to take this new configuration into account, the master must be in a 
        /// lower state (ESM_INIT or ESM_PREOP).
        /// </summary>
        public void OverridePdoConfiguration( int InputLength, int OutputLength )
        {
            // The parameters shadow the InputLength and OutputLength properties, so the values
            // passed are the arguments. The cached properties are left unchanged.
            KsError errorId = container.aPI.OverrideSlavePdoConfiguration( Index, InputLength, OutputLength );

            if ( errorId != KsError.errNoError )
                throw new KsException( "OverrideSlavePdoConfiguration", errorId );
        }


        /// <summary>
        /// Gives a slave state. For detail information about slave states, refer to the section 7.3.7 
        /// of the CANopen philosophy reference.
        /// </summary>
        /// <remarks>
        /// This function also updates map length if slave status has changed. It may be helpfull for 2 purpose:
        /// <list type="number">
        /// <item>The developper does not need to call Master.IsReadyUpdateConfiguration when updating the master configuration.</item>
        /// <item>Lower level by and onboard application may change the slave mapping, so this function is an indicator that lastly fetched values are no longer up to date.</item>
        /// </list>
        /// Note that this function does not raise any error if slave index is out of range.
        /// </remarks>
        public void UpdateConfiguration()
        {
            // The public form cannot choose a stamp; it always stores 0.
            UpdateConfiguration(0);
        }

        internal void UpdateConfiguration(ulong stamp)
        {
            // If the query fails, none of the properties below are assigned and no exception is
            // raised.
            KsReturn<SlaveStatus> slaveStatus = container.aPI.GetSlaveById(Index);
            if (slaveStatus.ErrorId == KsError.errNoError)
            {
                Name = slaveStatus.Value.Name;
                VendorId = slaveStatus.Value.VendorId;
                ProductCode = slaveStatus.Value.ProductCode;
                RevisionNumber = slaveStatus.Value.RevisionNumber;
                SerialNumber = slaveStatus.Value.SerialNumber;
                Alias = slaveStatus.Value.AliasAddress;
                ExplicitId = slaveStatus.Value.ExplicitId;
                // State goes through its setter, so PropertyChanged can fire here. That happens
                // before InputLength and OutputLength are updated, so a handler reading them at
                // that moment sees the previous lengths.
                State = slaveStatus.Value.State;
                InputLength = slaveStatus.Value.InputLength;
                OutputLength = slaveStatus.Value.OutputLength;
            }
            // Outside the success branch, so the stamp advances even when the properties were not
            // refreshed.
            ConfigurationStamp = stamp;
        }

        /// <summary>
        /// Restarts the slave, requesting ESM_INIT state followed by ESM_PREOP then requesting 
        /// the slave current state. (See CAnopen reference afor an explanation about state machine)
        /// </summary>
        /// <remarks>
        /// This implemented procedure allows to restart the slave no mater which state it is in when 
        /// the function is called.
        /// </remarks>
        public IKsCommand Restart()
        {
            // Only a failure reported when the request is issued is thrown here. The command's
            // later result is carried by the returned object.
            KsCommandStatus commandStatus = container.aPI.RestartSlave(Index);
            if (commandStatus.ErrorId != KsError.errNoError)
                throw new KsException(MethodBase.GetCurrentMethod().Name, commandStatus.ErrorId);
            return new KsCommand(container, commandStatus);
        }

        /// <summary>
        /// Requests a specified state for a slave.
        /// </summary>
        public IKsCommand RequestState(EthercatState state)
        {
            // No state validation happens locally; any state value is forwarded and only the API's
            // answer decides.
            KsCommandStatus commandStatus = container.aPI.RequestSlaveState(Index, state);
            if (commandStatus.ErrorId != KsError.errNoError)
            {
                throw new KsException(MethodBase.GetCurrentMethod().Name, commandStatus.ErrorId);
            }
            return new KsCommand(container, commandStatus);
        }


        #region ESC setings

        /// <summary>
        /// Reads local memory of  EtherCAT slave.
        /// </summary>
        /// <param name="offset">Start address relatively to the dual port memory</param>
        /// <param name="length">Number of bytes to read</param>
        public IKsCommand<byte[]> ReadRegister(int offset, int length)
        {
            // offset and length are passed through unchecked; range rules are left to the API.
            KsCommandStatus<byte[]> commandStatus = container.aPI.ReadSlaveRegister(Index, offset, length);
            if (commandStatus.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, commandStatus.ErrorId);
            return new KsCommand<byte[]>(container, commandStatus);
        }



        /// <summary>
        /// Write data to EtherCAT slave's local memory.
        /// </summary>
        /// <param name="offset">Offset adress related to the dual port memory</param>
        /// <param name="data">Data to write</param>
        public IKsCommand WriteRegister(int offset, byte[] data)
        {
            KsCommandStatus commandStatus = container.aPI.WriteSlaveRegister(Index, offset, data);
            if (commandStatus.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, commandStatus.ErrorId);
            return new KsCommand(container, commandStatus);
        }


        /// <summary>
        /// Reads EEprom contents.
        /// </summary>
        /// <param name="offset">offset (2-bytes words) to read</param>
        /// <returns>Content of the EEprom</returns>
        public IKsCommand<UInt32> ReadEEprom(int offset)
        {
            // offset counts 2-byte words, not bytes, as the summary states. Offset 4 therefore
            // starts at byte 8.
            KsCommandStatus<UInt32> commandStatus = container.aPI.ReadSlaveEEprom(Index, offset);
            if (commandStatus.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, commandStatus.ErrorId);
            return new KsCommand<UInt32>(container, commandStatus);
        }


        /// <summary>
        /// Writes eeprom contents.
        /// </summary>
        /// <param name="offset">offset (2-bytes words) of EEprom to Write</param>
        /// <param name="data">value to write in the EEprom</param>
        public IKsCommand WriteEEprom(int offset, UInt32 data)
        {
            KsCommandStatus commandStatus = container.aPI.WriteSlaveEEprom(Index, offset, data);
            if (commandStatus.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, commandStatus.ErrorId);
            return new KsCommand(container, commandStatus);
        }

        /// <summary>
        /// Reads the alias slave address.
        /// </summary>
        /// <returns>Alias of the slave</returns>
        public IKsCommand<UInt16> ReadAlias()
        {
            KsCommandStatus <UInt16> commandStatus = container.aPI.ReadSlaveAlias(Index);
            if (commandStatus.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, commandStatus.ErrorId);
            return new KsCommand<UInt16>(container, commandStatus);
        }

        /// <summary>
        /// Writes address sets of EtherCAT slave (alias)
        /// </summary>
        public IKsCommand WriteAlias(UInt16 alias)
        {
            KsCommandStatus commandStatus = container.aPI.WriteSlaveAlias(Index, alias);
            if (commandStatus.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, commandStatus.ErrorId);
            return new KsCommand(container, commandStatus);
        }

        /// <summary>
        /// Reset EtherCAT slave's process unit.
        /// </summary>
        public IKsCommand ResetEsc()
        {
            KsCommandStatus commandStatus = container.aPI.ResetSlaveEsc(Index);
            if (commandStatus.ErrorId != KsError.errNoError)
                throw new KsException(MethodBase.GetCurrentMethod().Name, commandStatus.ErrorId);
            return new KsCommand(container, commandStatus);
        }


        /// <summary>
        ///  Reloads EtherCAT slave's EEpRom into ESC 
        /// </summary>
        /// <remarks>
        /// The Master must be in the INIT state in order to use this function.
        /// </remarks>
        public IKsCommand ReloadEEprom()
        {
            KsCommandStatus commandStatus = container.aPI.ReloadSlaveEEprom(Index);
            if (commandStatus.ErrorId != KsError.errNoError)
                throw new KsException(MethodBase.GetCurrentMethod().Name, commandStatus.ErrorId);
            return new KsCommand(container, commandStatus);
        }

        /// <summary>
        /// Reads the entire EEprom memory from EtherCAT slave and writes it in a file.
        /// </summary>
        /// <param name="file">file path to save the EEprom content</param>
        public IKsCommand ReadAllEEprom(string file)
        {
            // The file path is handed to the API unchanged; this method neither opens nor checks
            // it.
            KsCommandStatus commandStatus = container.aPI.ReadAllSlaveEEprom(Index, file);
            if (commandStatus.ErrorId != KsError.errNoError)
                throw new KsException(MethodBase.GetCurrentMethod().Name, commandStatus.ErrorId);
            return new KsCommand(container, commandStatus);
        }


        /// <summary>
        /// Writes the entire EEprom memory from EtherCAT slave from a file.
        /// </summary>
        /// <param name="file">file to be written to in the the EEprom</param>
        public IKsCommand WriteAllEEprom(string file)
        {
            KsCommandStatus commandStatus = container.aPI.WriteAllSlaveEEprom(Index, file);
            if (commandStatus.ErrorId != KsError.errNoError)
                throw new KsException(MethodBase.GetCurrentMethod().Name, commandStatus.ErrorId);
            return new KsCommand(container, commandStatus);
        }
        #endregion

        #region EtherCAT mailbox's services.


        #region AoE services


        /// <summary>
        /// Sends an ADS/AoE read device info request. 
        /// Works when the slave is in PreOP state or higher. 
        /// if AoE error is errSlaveRejected, then you can read the ADS error via GetInSyncLatch method.
        /// </summary>
        /// <param name="obIndex"> Index of the object</param>
        /// <param name="obSubIndex"> Sub index of the object</param>
        /// <param name="completeAccess">Use 0 for standard read access.<para>
        ///                              Set the parameter to 1 to read enumerations of all sub-indexes.</para></param>
        /// <param name="port">SDO Information service port number (value 3).
        ///                    Can be 3</param>
        /// <param name="length">length of data to receive.</param>
        /// <returns>SDO object value.</returns>
        /// <remarks>* Port is used to set targeted part of the slave mailbox services.
        /// In most of case, AoE command are sent to port 3.
        /// Slave implmentation of the AoE mailbox is optional.
        /// Please read slave documentation for usage and implementation details.
        /// AoE serivces must be implemented along with SoE and FoE services.
        /// </remarks>
        public IKsCommand<Byte[]> AoeReadSdoObject(int port, int obIndex, int obSubIndex, bool completeAccess, int length)
        {
            // A device-side refusal comes back as errSlaveRejected, with the device's own code in
            // InSyncLatch. That code is cast to AoeError so the exception names the protocol
            // fault. Every other failure stays a KsException with the API error.
            KsCommandStatus<Byte[]> commandStatus = container.aPI.AoeReadSdoObject(Index, port, obIndex, obSubIndex, completeAccess, length );

            if (commandStatus.Error)
            {
                if (commandStatus.ErrorId == KsError.errSlaveRejected )
                    throw new AoeException(MethodBase.GetCurrentMethod().Name, (AoeError)commandStatus.InSyncLatch);
                throw new KsException( MethodBase.GetCurrentMethod().Name, commandStatus.ErrorId);
            }
            return new KsCommand<Byte[]>(container, commandStatus);
        }

        /// <summary>
        /// Sends an AoE SDO write request.
        /// </summary>
        /// <param name="port">SDO Information service port number (value 3).</param>
        /// <param name="obIndex">Index of the object</param>
        /// <param name="obSubIndex">Sub index of the object</param>
        /// <param name="completeAccess">Use 0 for standard read access.<para>Set the flag to 1 in order to read all sub-indexes enumeration.</para></param>
        /// <param name="value">SDO object value.</param>
        /// <remarks>
        /// * Port is used to set targeted part of the slave mailbox services.
        /// In most of case, AoE command are sent to port 3.
        /// Slave implmentation of the AoE mailbox is optional.
        /// Please read slave documentation for usage and implementation details.
        /// AoE serivces must be implemented along with SoE and FoE services.
        /// </remarks>
        public IKsCommand AoeWriteSdoObject(int port, int obIndex, int obSubIndex, bool completeAccess, Byte[] value)
        {
            // Same error mapping as the AoE read: errSlaveRejected becomes AoeException from
            // InSyncLatch, anything else becomes KsException.
            KsCommandStatus commandStatus = container.aPI.AoeWriteSdoObject(Index, port, obIndex, obSubIndex, completeAccess, value);
            if (commandStatus.Error)
            {
                if (commandStatus.ErrorId == KsError.errSlaveRejected )
                    throw new AoeException(MethodBase.GetCurrentMethod().Name,(AoeError)commandStatus.InSyncLatch);
                throw new KsException(MethodBase.GetCurrentMethod().Name, commandStatus.ErrorId);
            }
            return new KsCommand(container, commandStatus);
        }


        /// <summary>
        /// Sends ADS/AoE read command request.
        /// Works when the slave is in PreOP state or higher. 
        /// if AoE error is errSlaveRejected, then you can read the ADS error via GetInSyncLatch method.
        /// </summary>
        /// <param name="indexGroup">ADS index group</param>
        /// <param name="indexOffset">ADS index offset</param>
        /// <param name="length">length of data to recieive</param>
        /// <param name="port">SDO Information service port number (value 3)..</param>
        /// <returns>Data sent by slave</returns>
        public IKsCommand<Byte[]> AoeReadCommand(int port, int indexGroup, int indexOffset, int length)
        {
            // Same AoE error mapping; a rejected read yields AoeException carrying the cast
            // InSyncLatch value.
            KsCommandStatus<Byte[]> commandStatus = container.aPI.AoeReadCommand(Index, port, indexGroup, indexOffset, length);
            if (commandStatus.Error)
            {
                if (commandStatus.ErrorId == KsError.errSlaveRejected )
                    throw new AoeException(MethodBase.GetCurrentMethod().Name, (AoeError)commandStatus.InSyncLatch);
                throw new KsException(MethodBase.GetCurrentMethod().Name, commandStatus.ErrorId);
            }
            return new KsCommand<Byte[]>(container, commandStatus);
        }

        /// <summary>
        /// Sends an ADS/AoE write command request.
        /// Works when the slave is in PreOP state or higher. 
        /// if AoE error is errSlaveRejected, then you can read the ADS error via GetInSyncLatch method.
        /// </summary>
        /// <param name="port">SDO Information service port number.</param>
        /// <param name="indexGroup">AoE contiguous memory index group</param>
        /// <param name="indexOffset">ADS index offset</param>
        /// <param name="value">Data to write</param>
        public IKsCommand AoeWriteCommand(int port, int indexGroup, int indexOffset, Byte[] value)
        {
            // Same AoE error mapping as the other AoE requests.
            KsCommandStatus commandStatus = container.aPI.AoeWriteCommand(Index, port, indexGroup, indexOffset, value);
            if (commandStatus.Error)
            {
                if (commandStatus.ErrorId == KsError.errSlaveRejected)
                    throw new AoeException(MethodBase.GetCurrentMethod().Name, (AoeError)commandStatus.InSyncLatch);
                throw new KsException(MethodBase.GetCurrentMethod().Name, commandStatus.ErrorId);
            }
            return new KsCommand(container, commandStatus);
        }

        /// <summary>
        ///  Sends AoE write control command.
        /// Works when the slave is in PreOP state or higher. 
        /// if AoE error is errSlaveRejected, then you can read the ADS error via GetInSyncLatch method.
        /// </summary>
        /// <param name="port">SDO Information service port number.</param>
        /// <param name="aoeState">AoE state that has been requested. (see the IEC 61158-5-12 documentation for more information)</param>
        /// <param name="deviceState">device state that has been requested.(see the IEC 61158-5-12 documentation for more information)</param>
        /// <param name="value">data to send</param>
        public IKsCommand AoeWriteControlCommand(int port, UInt16 aoeState, UInt16 deviceState, Byte[] value)
        {
            // aoeState and deviceState are forwarded untouched; only errors are translated.
            KsCommandStatus commandStatus = container.aPI.AoeWriteControlCommand(Index, port, aoeState, deviceState, value);
            if (commandStatus.Error)
            {
                if (commandStatus.ErrorId == KsError.errSlaveRejected )
                    throw new AoeException(MethodBase.GetCurrentMethod().Name, (AoeError)commandStatus.InSyncLatch);
                throw new KsException(MethodBase.GetCurrentMethod().Name, commandStatus.ErrorId);
            }
            return new KsCommand(container, commandStatus);
        }

        /// <summary>
        /// Sends an ADS/AoE read write command request.
        /// Works when the slave is in PreOP state or higher. 
        /// if AoE error is errSlaveRejected, then you can read the ADS error via GetInSyncLatch method.
        /// </summary>
        /// <param name="port">SDO Information service port number.</param>
        /// <param name="indexGroup">AoE contiguous memory index group</param>
        /// <param name="indexOffset">ADS index offset</param>
        /// <param name="readLength">length of data to read byte array</param>
        /// <param name="writeValue">Data to write</param>
        public IKsCommand<Byte[]> AoeReadWriteCommand(int port, int indexGroup, int indexOffset, int readLength, Byte[] writeValue)
        {
            // Same AoE error mapping; readLength bounds the reply, while writeValue is sent as
            // given.
            KsCommandStatus<Byte[]> commandStatus = container.aPI.AoeReadWriteCommand(Index, port, indexGroup, indexOffset, readLength, writeValue);
            if (commandStatus.Error)
            {
                if (commandStatus.ErrorId == KsError.errSlaveRejected)
                    throw new AoeException(MethodBase.GetCurrentMethod().Name, (AoeError)commandStatus.InSyncLatch);
                throw new KsException(MethodBase.GetCurrentMethod().Name, commandStatus.ErrorId);
            }
            return new KsCommand<Byte[]>(container, commandStatus);
        }

        #endregion

        #region CoE services 

        /// <summary>
        /// Sends a CoE SDO read request.
        /// </summary>
        /// <param name="obIndex">Index of the object</param>
        /// <param name="obSubIndex">Sub index of the object</param>
        /// <param name="completeAccess">Use 0 for standard read access.<para>
        ///                              Set the flag to 1.  in order to read enumerations of all sub-indexes.</para></param>
        /// <returns>SDO object value.</returns>
        /// <remarks>
        /// * Use complete access to change the size in bit and encodign of the integer.<br/>
        /// For more details about CANopen and CoE implementation, 
        /// please refer to the "EtherCAT CANopen implementation technical serie".
        /// </remarks>
        public IKsCommand<Byte[]> CoeReadSdoObject(int obIndex, int obSubIndex, bool completeAccess, int length)
        {
            // A CoE refusal puts the abort code in InSyncLatch, which is cast to CoeError. Other
            // failures remain KsException.
            KsCommandStatus<Byte[]> commandStatus = container.aPI.CoeReadSdoObject(Index, obIndex, obSubIndex, completeAccess, length);
            if (commandStatus.Error)
            {
                if (commandStatus.ErrorId == KsError.errSlaveRejected)
                    throw new CoeException(MethodBase.GetCurrentMethod().Name, (CoeError)commandStatus.InSyncLatch);
                throw new KsException(MethodBase.GetCurrentMethod().Name, commandStatus.ErrorId);
            }
            return new KsCommand<Byte[]>(container, commandStatus);
        }

        /// <summary>
        /// Sends a CoE SDO write request.
        /// </summary>
        /// <param name="obIndex">Index of the object</param>
        /// <param name="obSubIndex">Sub index of the object</param>
        /// <param name="completeAccess">Use 0 for standard read access.<para>Set the flag to 1 in order to read all sub-indexes enumeration.</para></param>
        /// <param name="value">SDO object value.</param>
        /// <remarks>
        /// * Use complete access to change the size in bit and encodign of the integer.<br/>
        /// For more details about CANopen and CoE implementation, 
        /// please refer to the "EtherCAT CANopen implementation technical serie".
        /// </remarks>
        public IKsCommand CoeWriteSdoObject(int obIndex, int obSubIndex, bool completeAccess, Byte[] value)
        {
            // Same CoE mapping as CoeReadSdoObject.
            KsCommandStatus commandStatus = container.aPI.CoeWriteSdoObject(Index, obIndex, obSubIndex, completeAccess, value);
            if (commandStatus.Error)
            {
                if (commandStatus.ErrorId == KsError.errSlaveRejected )
                    throw new CoeException(MethodBase.GetCurrentMethod().Name, (CoeError)commandStatus.InSyncLatch);
                throw new KsException(MethodBase.GetCurrentMethod().Name, commandStatus.ErrorId);
            }
            return new KsCommand(container, commandStatus);
        }
       

        /// <summary>
        /// Sends a CoE request sequence in order to read the SDO object dictioanry list from the EtherCAT slave.
        /// </summary>
        /// <param name="listType">Type of SDO object dictionnary list to read.</param>
        /// <returns>SDO object dictionary list (as an array of index).</returns>
        /// <remarks>
        /// Supports full list and RxPDO mappable objects.
        /// </remarks>
        public IKsCommand<UInt16[]> CoeReadSdoODList(int listType)
        {
            // listType is passed unchanged; errors follow the CoE mapping.
            KsCommandStatus<UInt16[]> commandStatus = container.aPI.CoeReadSdoODList(Index, listType);
            if (commandStatus.Error)
            {
                if (commandStatus.ErrorId == KsError.errSlaveRejected )
                    throw new CoeException(MethodBase.GetCurrentMethod().Name, (CoeError)commandStatus.InSyncLatch);
                throw new KsException(MethodBase.GetCurrentMethod().Name, commandStatus.ErrorId);
            }
            return new KsCommand<UInt16[]>(container, commandStatus);
        }

        /// <summary>
        /// Sends a CoE SDO information request in order to read the SDO object description
        /// </summary>
        /// <param name="obIndex">Index of the SDO object that sub indexes should be read.</param>
        /// <returns>SDO object description.</returns>
        public IKsCommand<SdoObjectDescription> CoeReadSdoObjectDescription(int obIndex)
        {
            // Same CoE mapping; a refused description request becomes CoeException.
            KsCommandStatus<SdoObjectDescription> commandStatus = container.aPI.CoeReadSdoObjectDescription(Index, obIndex);
            if (commandStatus.Error)
            {
                if (commandStatus.ErrorId == KsError.errSlaveRejected )
                    throw new CoeException(MethodBase.GetCurrentMethod().Name, (CoeError)commandStatus.InSyncLatch);
                throw new KsException(MethodBase.GetCurrentMethod().Name, commandStatus.ErrorId);
            }
            return new KsCommand<SdoObjectDescription>(container, commandStatus);
        }

        /// <summary>
        /// Sends a CoE SDO information request in order to read SDO's entry description.
        /// </summary>
        /// <param name="obIndex">Index of the SDO object</param>
        /// <param name="obSubIndex">Sub index of the SDO object</param>
        /// <returns>Entry description structure</returns>
        public IKsCommand<SdoEntryDescription> CoeReadSdoEntryDescription(int obIndex, int obSubIndex)
        {
            // Same CoE mapping for entry descriptions.
            KsCommandStatus<SdoEntryDescription> commandStatus = container.aPI.CoeReadSdoEntryDescription(Index, obIndex, obSubIndex);
            if (commandStatus.Error)
            {
                if (commandStatus.ErrorId == KsError.errSlaveRejected )
                    throw new CoeException(MethodBase.GetCurrentMethod().Name, (CoeError)commandStatus.InSyncLatch);
                throw new KsException(MethodBase.GetCurrentMethod().Name, commandStatus.ErrorId);
            }
            return new KsCommand<SdoEntryDescription>(container, commandStatus);
        }


        #endregion

        #region EoE services


        /// <summary>
        /// Sends Ethernet over EtherCAT ressource request to a slave in order to allow it to 
        /// send and recieve ethernet frames over an EtherCAT segment. 
        /// </summary>
        /// <param name="mac">MAC address. If set to 0 then dynamic MAC address is used.</param>
        /// <param name="ip">IP address</param>
        /// <param name="subnet">IP subnet mask.</param>
        /// <param name="gateway"> gateway</param>
        /// <param name="dns">DNS server.</param>
        /// <param name="dnsName">DNS name.</param>
        public IKsCommand EoeSetSlaveEoeIp(Byte[] mac, Byte[] ip, Byte[] subnet, Byte[] gateway, Byte[] dns, String dnsName)
        {
            // Unlike the AoE, CoE, FoE and SoE methods, this has no protocol-specific branch. A
            // device refusal surfaces as KsException carrying errSlaveRejected.
            KsCommandStatus commandStatus = container.aPI.EoeSetSlaveEoeIp(Index, mac, ip, subnet, gateway, dns, dnsName);
            if (commandStatus.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, commandStatus.ErrorId);
            return new KsCommand(container, commandStatus);
        }


        #endregion

        #region FoE services.


        /// <summary>
        /// Sends a read file request and writes data recieve to slave to a file
        /// </summary>
        /// <param name="bootState">false to preop, true to boot</param>
        /// <param name="name">file name</param>
        /// <param name="password">password</param>
        /// <param name="file">file where to write to the data received from the slave</param>
        public IKsCommand FoeReadFile(bool bootState, String name, UInt32 password, String file)
        {
            // A FoE refusal carries its code in InSyncLatch, cast to FoeError.
            KsCommandStatus commandStatus = container.aPI.FoeReadFileToFile(Index, bootState, name, password, file);
            if (commandStatus.Error)
            {
                if (commandStatus.ErrorId == KsError.errSlaveRejected )
                    throw new FoeException(MethodBase.GetCurrentMethod().Name, (FoeError)commandStatus.InSyncLatch);
                throw new KsException(MethodBase.GetCurrentMethod().Name, commandStatus.ErrorId);
            }
            return new KsCommand(container, commandStatus);
        }



        /// <summary>
        /// Sends a write file request and reads a file to send to the slave
        /// </summary>
        public IKsCommand FoeWriteFile(bool bootState, String name, UInt32 password, String file)
        {
            // Same FoE mapping as FoeReadFile; the file path is forwarded unchanged.
            KsCommandStatus commandStatus = container.aPI.FoeWriteFileFromFile(Index, bootState, name, password, file);
            if (commandStatus.Error)
            {
                if (commandStatus.ErrorId == KsError.errSlaveRejected )
                    throw new FoeException(MethodBase.GetCurrentMethod().Name, (FoeError)commandStatus.InSyncLatch);
                throw new KsException(MethodBase.GetCurrentMethod().Name, commandStatus.ErrorId);
            }
            return new KsCommand(container, commandStatus);
        }

        #endregion

        #region SoE services


        /// <summary>
        /// Sends SoE SSC ressource request.
        /// Works when the slave is in PreOP state or higher.
        /// </summary>
        /// <param name="driveNo">Drive number: Sercos drive connected to the slave. Drive number is an index starting from 0.</param>
        /// <param name="elementFlags">Element flag - Element bits 0 to 3, must contain the element flag to manipulate
        /// Mask flags with ElementFlag enumeration's value.</param>
        /// <param name="idn">A 2 byte integer containing IDN value of the Service channel</param>
        /// <param name="length">length of data to receive</param>
        /// <returns>list of remote parameter values</returns>
        public IKsCommand<Byte[]> SoeReadSsc(Byte driveNo, Byte elementFlags, UInt16 idn, int length)
        {
            // A SoE refusal carries its code in InSyncLatch, cast to SoeError. The message then
            // comes from SoeException.GetMessage, for example "SoeReadSsc: No valid IDN".
            KsCommandStatus<Byte[]> commandStatus = container.aPI.SoeReadSsc( Index, driveNo, elementFlags, idn, length);
            if (commandStatus.Error)
            {
                if (commandStatus.ErrorId == KsError.errSlaveRejected )
                    throw new SoeException(MethodBase.GetCurrentMethod().Name,(SoeError)commandStatus.InSyncLatch);
                throw new KsException(MethodBase.GetCurrentMethod().Name, commandStatus.ErrorId);
            }
            return new KsCommand<Byte[]>(container, commandStatus);
        }


        /// <summary>
        /// Sends write SoE SSC ressource request.
        /// Works when the slave is in PreOP state or higher.
        /// </summary>
        /// <param name="driveNo">Drive number: Sercos drive connected to the slave. Drive number is an index starting from 0.</param>
        /// <param name="elementFlags">
        /// Element flag - element bit 0 to 3, must contain the element flag to manipulate.
        ///                Mask flags with ElementFlag enumeration's value.
        /// </param>
        /// <param name="idn">A 2 byte integer containing IDN value of the Service channel.</param>
        /// <param name="value">Data to copy</param>
        public IKsCommand SoeWriteSsc( Byte driveNo, Byte elementFlags, UInt16 idn, Byte[] value)
        {
            // Same SoE mapping as SoeReadSsc.
            KsCommandStatus commandStatus = container.aPI.SoeWriteSsc( Index, driveNo, elementFlags, idn, value);
            if (commandStatus.Error)
            {
                if (commandStatus.ErrorId == KsError.errSlaveRejected )
                    throw new SoeException(MethodBase.GetCurrentMethod().Name,(SoeError)commandStatus.InSyncLatch);
                throw new KsException(MethodBase.GetCurrentMethod().Name, commandStatus.ErrorId);
            }
            return new KsCommand(container, commandStatus);
        }


        #endregion

        #region VoE services


        /// <summary>
        /// Sends VoE write request to a slave.
        /// </summary>
        /// <param name="vendorId">Vendor ID</param>
        /// <param name="vendorType">Vendor Type ID</param>
        /// <param name="data">Data to write.</param>
        public IKsCommand VoeWrite(UInt32 vendorId, UInt16 vendorType, Byte[] data)
        {
            // There is no VoE-specific exception, so a refusal surfaces as KsException with
            // errSlaveRejected.
            KsCommandStatus commandStatus = container.aPI.VoeWrite(Index, vendorId, vendorType, data);
            if (commandStatus.Error)
                throw new KsException(MethodBase.GetCurrentMethod().Name, commandStatus.ErrorId);
            return new KsCommand(container, commandStatus);
        }
        #endregion

        #endregion

        #endregion

        /// <summary>
        /// CallerMemberName supplies "State" when this is called from that setter. Handlers run
        /// synchronously inside the setter, before the setter returns.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The delegate is read once. With no subscribers nothing is raised and nothing is
            // allocated beyond the check.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raised synchronously on the thread that calls SendMailboxMessage. Without subscribers
        /// the message is dropped.
        /// </summary>
        public event MailboxMessageEventHandler MailboxMessage;
        internal virtual void SendMailboxMessage(IMailboxMessage message)
        {
            MailboxMessage?.Invoke(this, message);
        }
    }
}
