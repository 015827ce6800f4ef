using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Text;

namespace RennoLix.KINGSTAR.Base.Class
{
    // interface ILogCommand************************************************************************************
    public interface ILogCommand
    {
        /// <summary>
        /// An array, so the length gives the channel count. Get-only stops the array being
        /// replaced, not its elements being written.
        /// </summary>
        LogChannel[] Channels
        {
            get;
        }

        LogStatus Status
        {
            get;
        }

        /// <summary>
        /// Both trigger times are DateTime values. TriggerUtcTime is the one to compare across
        /// machines or time zones.
        /// </summary>
        DateTime TriggerUtcTime
        {
            get;
        }

        DateTime TriggerLocalTime
        {
            get;
        }

        int TotalCycles
        {
            get;
        }

        /// <summary>
        /// Progress can be taken as CurrentCycle over TotalCycles: 500 of 2000 cycles is 25
        /// percent.
        /// </summary>
        int CurrentCycle
        {
            get;
        }

        void Abort();

        /// <summary>
        /// abortOnTimeout decides whether a timeout also ends the logging or only ends the wait.
        /// WaitAsync() with no arguments takes neither a timeout nor that choice.
        /// </summary>
        Task WaitAsync(int millisecondsTimeout, bool abortOnTimeout);

        Task WaitAsync();
    }

    // interface IModule***************************************************************************************
    public interface IModule : INotifyPropertyChanged
    {
        int Index
        {
            get;
        }

        int IndexAlias
        {
            get;
        }

        ModuleType Type
        {
            get;
        }

        /// <summary>
        /// Back-reference to the owning slave. Its SDO methods take int indices, while the ones
        /// here take UInt16.
        /// </summary>
        ISlave Slave
        {
            get;
        }

        string Name
        {
            get;
        }

        /// <summary>
        /// Alias is the only writable identity property. IndexAlias, AliasAddress and the rest stay
        /// get-only, so changing Alias does not reassign them through this interface.
        /// </summary>
        int Alias
        {
            get;
            set;
        }

        uint VendorId
        {
            get;
        }

        uint ProductCode
        {
            get;
        }

        uint RevisionNumber
        {
            get;
        }

        uint SerialNumber
        {
            get;
        }

        int SlotId
        {
            get;
        }

        ushort PhysAddress
        {
            get;
        }

        ushort AliasAddress
        {
            get;
        }

        ushort ExplicitId
        {
            get;
        }

        bool Simulation
        {
            get;
        }

        void UpdateConfiguration();

        /// <summary>
        /// Overloads are chosen by the static type of value. An int literal such as 5 binds to the
        /// Int32 overload and writes four bytes, so cast to byte, UInt16 or another type to match
        /// the object's width.
        /// </summary>
        IKsCommand WriteSdoObject(UInt16 index, byte subIndex, bool completeAccess, byte value);

        IKsCommand WriteSdoObject(UInt16 index, byte subIndex, bool completeAccess, sbyte value);

        IKsCommand WriteSdoObject(UInt16 index, byte subIndex, bool completeAccess, UInt16 value);

        IKsCommand WriteSdoObject(UInt16 index, byte subIndex, bool completeAccess, Int16 value);

        IKsCommand WriteSdoObject(UInt16 index, byte subIndex, bool completeAccess, UInt32 value);

        IKsCommand WriteSdoObject(UInt16 index, byte subIndex, bool completeAccess, Int32 value);

        IKsCommand WriteSdoObject(UInt16 index, byte subIndex, bool completeAccess, Single value);

        IKsCommand WriteSdoObject(UInt16 index, byte subIndex, bool completeAccess, UInt64 value);

        IKsCommand WriteSdoObject(UInt16 index, byte subIndex, bool completeAccess, Int64 value);

        IKsCommand WriteSdoObject(UInt16 index, byte subIndex, bool completeAccess, Double value);

        IKsCommand WriteSdoObject(UInt16 index, byte subIndex, bool completeAccess, Byte[] value);

        /// <summary>
        /// The byte count depends on encoding: "AB" is two bytes in ASCII and four in UTF-16.
        /// </summary>
        IKsCommand WriteSdoObject(UInt16 index, byte subIndex, bool completeAccess, String value, Encoding encoding);

        IKsCommand<Byte> ReadSdoByte(UInt16 index, byte subIndex, bool completeAccess);

        IKsCommand<SByte> ReadSdoSByte(UInt16 index, byte subIndex, bool completeAccess);

        IKsCommand<UInt16> ReadSdoUInt16(UInt16 index, byte subIndex, bool completeAccess);

        IKsCommand<Int16> ReadSdoInt16(UInt16 index, byte subIndex, bool completeAccess);

        IKsCommand<UInt32> ReadSdoUInt32(UInt16 index, byte subIndex, bool completeAccess);

        IKsCommand<Int32> ReadSdoInt32(UInt16 index, byte subIndex, bool completeAccess);

        IKsCommand<Single> ReadSdoSingle(UInt16 index, byte subIndex, bool completeAccess);

        IKsCommand<UInt64> ReadSdoUInt64(UInt16 index, byte subIndex, bool completeAccess);

        IKsCommand<Int64> ReadSdoInt64(UInt16 index, byte subIndex, bool completeAccess);

        IKsCommand<Double> ReadSdoDouble(UInt16 index, byte subIndex, bool completeAccess);

        /// <summary>
        /// length defaults to 64 bytes. An object longer than that needs an explicit larger length
        /// to be read in full.
        /// </summary>
        IKsCommand<Byte[]> ReadSdoBuffer(UInt16 index, byte subIndex, bool completeAccess, int length = 64);

        /// <summary>
        /// The same 64-byte default applies to the raw bytes before decoding. With a two-byte
        /// encoding such as UTF-16, that is at most 32 characters.
        /// </summary>
        IKsCommand<String> ReadSdoString(UInt16 index, byte subIndex, bool completeAccess, Encoding encoding, int length = 64);

        void WriteOutput(int bitOffset, bool value);

        /// <summary>
        /// The first argument counts bits in the bool overload but bytes in every other overload.
        /// Bit offset 10 lies in the same byte as byte offset 1 (10 / 8 = 1, remainder 2).
        /// </summary>
        void WriteOutput(int byteOffset, byte value);

        void WriteOutput(int byteOffset, sbyte value);

        void WriteOutput(int byteOffset, UInt16 value);

        void WriteOutput(int byteOffset, Int16 value);

        void WriteOutput(int byteOffset, UInt32 value);

        /// <summary>
        /// WriteOutput(0, 1) binds here because the literal 1 is an int, so it writes four bytes
        /// starting at byte 0. Cast the value to reach the byte or UInt16 overload.
        /// </summary>
        void WriteOutput(int byteOffset, Int32 value);

        void WriteOutput(int byteOffset, Single value);

        void WriteOutput(int byteOffset, UInt64 value);

        void WriteOutput(int byteOffset, Int64 value);

        void WriteOutput(int byteOffset, Double value);

        /// <summary>
        /// Reads back the output image through the same offsets as WriteOutput. The bool read takes
        /// a bit offset and all others take byte offsets.
        /// </summary>
        bool ReadOutputBool(int bitOffset);

        byte ReadOutputByte(int byteOffset);

        sbyte ReadOutputSByte(int byteOffset);

        UInt16 ReadOutputUInt16(int byteOffset);

        Int16 ReadOutputInt16(int byteOffset);

        UInt32 ReadOutputUInt32(int byteOffset);

        Int32 ReadOutputInt32(int byteOffset);

        Single ReadOutputSingle(int byteOffset);

        UInt64 ReadOutputUInt64(int byteOffset);

        Int64 ReadOutputInt64(int byteOffset);

        Double ReadOutputDouble(int byteOffset);

        /// <summary>
        /// Inputs have no plain write overloads; ForceInput is the only way this interface changes
        /// input data. Offsets follow the WriteOutput rule: bits for bool, bytes otherwise.
        /// </summary>
        void ForceInput(int bitOffset, bool value);

        /// <summary>
        /// This overload appears before the byte overload but resolves the same way. A cast is
        /// needed to reach it from an int literal.
        /// </summary>
        void ForceInput(int byteOffset, UInt16 value);

        void ForceInput(int byteOffset, byte value);

        void ForceInput(int byteOffset, sbyte value);

        void ForceInput(int byteOffset, Int16 value);

        void ForceInput(int byteOffset, UInt32 value);

        void ForceInput(int byteOffset, Int32 value);

        void ForceInput(int byteOffset, Single value);

        void ForceInput(int byteOffset, UInt64 value);

        void ForceInput(int byteOffset, Int64 value);

        void ForceInput(int byteOffset, Double value);

        bool ReadInputBool(int bitOffset);

        byte ReadInputByte(int byteOffset);

        sbyte ReadInputSByte(int byteOffset);

        /// <summary>
        /// A multi-byte read spans sizeof(T) bytes from byteOffset. ReadInputUInt32 at offset 6
        /// covers bytes 6 through 9, so the offset plus the width must stay within the module's
        /// input data.
        /// </summary>
        UInt16 ReadInputUInt16(int byteOffset);

        Int16 ReadInputInt16(int byteOffset);

        UInt32 ReadInputUInt32(int byteOffset);

        Int32 ReadInputInt32(int byteOffset);

        Single ReadInputSingle(int byteOffset);

        UInt64 ReadInputUInt64(int byteOffset);

        Int64 ReadInputInt64(int byteOffset);

        Double ReadInputDouble(int byteOffset);
    }

    // interface IMoveAbsoluteCommand*********************************************************************
    public interface IMoveAbsoluteCommand : IKsCommand, INotifyPropertyChanged
    {
        /// <summary>
        /// Direction and BufferMode are get-only, so they are fixed once the command exists. The
        /// kinematic values below can still be changed through their setters.
        /// </summary>
        McDirection Direction
        {
            get;
        }

        McBufferMode BufferMode
        {
            get;
        }

        /// <summary>
        /// An absolute target, not an offset. The relative and additive moves take Distance.
        /// </summary>
        double Position
        {
            get;
            set;
        }

        double Velocity
        {
            get;
            set;
        }

        double Acceleration
        {
            get;
            set;
        }

        double Deceleration
        {
            get;
            set;
        }

        double Jerk
        {
            get;
            set;
        }
    }

    //interface IMoveAdditiveCommand**************************************************************
    public interface IMoveAdditiveCommand : IKsCommand, INotifyPropertyChanged
    {
        McBufferMode BufferMode
        {
            get;
        }

        /// <summary>
        /// A distance, not a target position, like IMoveRelativeCommand. The two are kept as
        /// separate interfaces.
        /// </summary>
        double Distance
        {
            get;
            set;
        }

        double Velocity
        {
            get;
            set;
        }

        double Acceleration
        {
            get;
            set;
        }

        double Deceleration
        {
            get;
            set;
        }

        double Jerk
        {
            get;
            set;
        }
    }

    //interface IMoveCircularCommand****************************************************************
    public interface IMoveCircularCommand : IKsCommand, INotifyPropertyChanged
    {
        McCircMode CircMode
        {
            get;
        }

        McCircPathChoice PathChoice
        {
            get;
        }

        McCoordSystem CoordSystem
        {
            get;
        }

        McBufferMode BufferMode
        {
            get;
        }

        McTransitionMode TransitionMode
        {
            get;
        }

        /// <summary>
        /// Get-only arrays, like AuxPoint and EndPoint. The reference is fixed but the elements are
        /// not.
        /// </summary>
        double[] TransitionParameter
        {
            get;
        }

        double[] AuxPoint
        {
            get;
        }

        double[] EndPoint
        {
            get;
        }

        double Velocity
        {
            get;
            set;
        }

        double Acceleration
        {
            get;
            set;
        }

        double Deceleration
        {
            get;
            set;
        }

        double Jerk
        {
            get;
            set;
        }
    }

    //interface IMoveContinuousAbsoluteCommand**********************************************************
    public interface IMoveContinuousAbsoluteCommand : IKsCommand, INotifyPropertyChanged
    {
        McDirection Direction
        {
            get;
        }

        McBufferMode BufferMode
        {
            get;
        }

        double Position
        {
            get;
            set;
        }

        double Velocity
        {
            get;
            set;
        }

        /// <summary>
        /// EndVelocity sets a speed that differs from zero at the end of the move. The plain
        /// absolute move has no such property.
        /// </summary>
        double EndVelocity
        {
            get;
            set;
        }

        double Acceleration
        {
            get;
            set;
        }

        double Deceleration
        {
            get;
            set;
        }

        double Jerk
        {
            get;
            set;
        }
    }

    // interface IMoveContinuousRelativeCommand**********************************************************
    public interface IMoveContinuousRelativeCommand : IKsCommand, INotifyPropertyChanged
    {
        McBufferMode BufferMode
        {
            get;
        }

        double Distance
        {
            get;
            set;
        }

        double Velocity
        {
            get;
            set;
        }

        /// <summary>
        /// Same end-speed rule as IMoveContinuousAbsoluteCommand, applied to a distance instead of
        /// a target.
        /// </summary>
        double EndVelocity
        {
            get;
            set;
        }

        double Acceleration
        {
            get;
            set;
        }

        double Deceleration
        {
            get;
            set;
        }

        double Jerk
        {
            get;
            set;
        }
    }

    //interface IMoveDirectCommand*************************************************************
    public interface IMoveDirectCommand : IKsCommand, INotifyPropertyChanged
    {
        McCoordSystem CoordSystem
        {
            get;
        }

        McBufferMode BufferMode
        {
            get;
        }

        McTransitionMode TransitionMode
        {
            get;
        }

        double[] TransitionParameter
        {
            get;
        }

        /// <summary>
        /// One value per element of the array. Get-only stops the array being replaced, not its
        /// elements being written.
        /// </summary>
        double[] Position
        {
            get;
        }

        /// <summary>
        /// The dynamics here are ratios, unlike Velocity and Acceleration in the other moves, so
        /// values are not interchangeable with theirs.
        /// </summary>
        double VelRatio
        {
            get;
            set;
        }

        double AccRatio
        {
            get;
            set;
        }

        double DecRatio
        {
            get;
            set;
        }

        double JerkRatio
        {
            get;
            set;
        }
    }

    //interface IMoveHelicalCommand**************************************************************
    public interface IMoveHelicalCommand : IKsCommand, INotifyPropertyChanged
    {
        McCircMode CircMode
        {
            get;
        }

        McCircPathChoice PathChoice
        {
            get;
        }

        McCoordSystem CoordSystem
        {
            get;
        }

        McBufferMode BufferMode
        {
            get;
        }

        McTransitionMode TransitionMode
        {
            get;
        }

        double[] TransitionParameter
        {
            get;
        }

        double[] AuxPoint
        {
            get;
        }

        double[] EndPoint
        {
            get;
        }

        /// <summary>
        /// Depth and Pitch are get-only, unlike the kinematic values, so they cannot change after
        /// the command exists.
        /// </summary>
        double Depth
        {
            get;
        }

        double Pitch
        {
            get;
        }

        double Velocity
        {
            get;
            set;
        }

        double Acceleration
        {
            get;
            set;
        }

        double Deceleration
        {
            get;
            set;
        }

        double Jerk
        {
            get;
            set;
        }
    }

    //interface IMoveLinearCommand**************************************************************
    public interface IMoveLinearCommand : IKsCommand, INotifyPropertyChanged
    {
        McCoordSystem CoordSystem
        {
            get;
        }

        McBufferMode BufferMode
        {
            get;
        }

        McTransitionMode TransitionMode
        {
            get;
        }

        double[] TransitionParameter
        {
            get;
        }

        double[] Position
        {
            get;
        }

        double Velocity
        {
            get;
            set;
        }

        double Acceleration
        {
            get;
            set;
        }

        double Deceleration
        {
            get;
            set;
        }

        double Jerk
        {
            get;
            set;
        }
    }

    //interface IMoveRelativeCommand****************************************************************
    public interface IMoveRelativeCommand : IKsCommand, INotifyPropertyChanged
    {
        McBufferMode BufferMode
        {
            get;
        }

        double Distance
        {
            get;
            set;
        }

        double Velocity
        {
            get;
            set;
        }

        double Acceleration
        {
            get;
            set;
        }

        double Deceleration
        {
            get;
            set;
        }

        double Jerk
        {
            get;
            set;
        }
    }

    // Interface IMoveVelocityCommand*************************************************************
    public interface IMoveVelocityCommand : IKsCommand, INotifyPropertyChanged
    {
        McDirection Direction
        {
            get;
        }

        McBufferMode BufferMode
        {
            get;
        }

        double Velocity
        {
            get;
            set;
        }

        double Acceleration
        {
            get;
            set;
        }

        double Deceleration
        {
            get;
            set;
        }

        double Jerk
        {
            get;
            set;
        }
    }

    // interface ISlave ***************************************************************************
    // Interface for an EtherCAT slave.
    // This interface allows a slave to be switched between INIT, PRE_OP, SAFE_OP and OP states,
    // and also to directly read and write CoE objects and mailbox messages, EEPROM and process data.
    public delegate void MailboxMessageEventHandler(object sender, IMailboxMessage Message);

    /// <summary>
    /// Every member that talks to the device returns an IKsCommand, so the work is asynchronous.
    /// Only UpdateConfiguration and OverridePdoConfiguration return void.
    /// </summary>
    public interface ISlave : INotifyPropertyChanged
    {
        /// <summary>
        /// This event is raised when a mailbox message is received from a slave.
        /// </summary>
        event MailboxMessageEventHandler MailboxMessage;

        /// <summary>
        /// This property returns the index of the slave.
        /// </summary>
        int Index
        {
            get;
        }

        /// <summary>
        /// This property returns the name of the slave.
        /// </summary>
        string Name
        {
            get;
        }

        /// <summary>
        /// This property returns the vendor ID of the slave.
        /// </summary>
        uint VendorId
        {
            get;
        }

        /// <summary>
        /// This property returns the product code of the slave.
        /// </summary>
        uint ProductCode
        {
            get;
        }

        /// <summary>
        /// This property returns the revision number of the slave.
        /// </summary>
        uint RevisionNumber
        {
            get;
        }

        /// <summary>
        /// This property returns the serial number of the slave.
        /// </summary>
        uint SerialNumber
        {
            get;
        }

        /// <summary>
        /// This property returns the length of the slave input process data in bytes.
        /// </summary>
        uint InputLength
        {
            get;
        }

        /// <summary>
        /// This property returns the length of the slave output process data in bytes.
        /// </summary>
        uint OutputLength
        {
            get;
        }

        /// <summary>
        /// This property returns the alias of the slave.
        /// </summary>
        ushort Alias
        {
            get;
        }

        /// <summary>
        /// This property returns the explicit ID of the slave.
        /// </summary>
        ushort ExplicitId
        {
            get;
        }

        /// <summary>
        /// This property returns the current EtherCAT state of the slave.
        /// </summary>
        EthercatState State
        {
            get;
        }

        /// <summary>
        /// Returns void, unlike the state and restart calls, which return an IKsCommand to wait on.
        /// </summary>
        void UpdateConfiguration();

        /// <summary>
        /// This function restarts the KINGSTAR master.
        /// </summary>
        /// <returns>
        ///     This function returns an <c>IKsCommand</c> object representing the asynchronous command.
        ///     If the function returns without an exception, then the master restart is now in progress.
        ///     Once the master restart has completed (this may take several seconds), the <c>Completed</c>
        ///     property of the <c>IKsCommand</c> object will become <c>true</c>.
        /// </returns>
        IKsCommand Restart();

        /// <summary>
        /// This function requests that the slave enter a new EtherCAT state.
        /// </summary>
        /// <param name="state">The new EtherCAT state.</param>
        /// <returns>
        ///     This function returns an <c>IKsCommand</c> object representing the asynchronous command.
        ///     If the function returns without an exception, then the EtherCAT state change is now in progress.
        ///     Once the state change has completed, the <c>Completed</c> property of the <c>IKsCommand</c> object will become
        ///     <c>true</c>.
        /// </returns>
        IKsCommand RequestState(EthercatState state);

        /// <summary>
        /// This function reads EtherCAT slave registers. It can be used at any point after
        /// the KINGSTAR master has been started.
        /// </summary>
        /// <param name="offset">The offset within the slave memory of data to read.</param>
        /// <param name="length">The number of bytes to read.</param>
        /// <returns>
        ///     This function returns an <c>IKsCommand&lt;Byte[]&gt;</c> object representing the asynchronous read.
        ///     If the function returns without an exception, then the register read is now in progress.
        ///     Once the register read has completed, the <c>Completed</c> property of the <c>IKsCommand</c>
        ///     object will become <c>true</c>.
        /// </returns>
        /// <remarks>
        ///     Register read and write must be used carefully with a good understanding of the EtherCAT slave
        ///     hardware. Incorrect usage of this function can cause the KINGSTAR master to hang or the slave to
        ///     crash.
        /// </remarks>
        IKsCommand<byte[]> ReadRegister(int offset, int length);

        /// <summary>
        /// This function writes EtherCAT slave registers. It can be used at any point after the
        /// KINGSTAR master has been started.
        /// </summary>
        /// <param name="offset">The offset within the slave memory of data to write.</param>
        /// <param name="Data">The data to be written.</param>
        /// <returns>
        ///     This function returns an IKsCommand object representing the asynchronous write. If the function
        ///     returns without an exception, then the register write is now in progress. Once the register write has
        ///     completed, the Completed property of the IKsCommand object will become true.
        /// </returns>
        /// <remarks>
        ///     Register read and write must be used carefully with a good understanding of the EtherCAT slave
        ///     hardware. Incorrect usage of this function can cause the KINGSTAR master to hang or the slave to
        ///     crash.
        /// </remarks>
        IKsCommand WriteRegister(int offset, byte[] data);

        /// <summary>
        /// Each call returns one 32-bit uint, so reading a range takes one command per offset.
        /// </summary>
        IKsCommand<uint> ReadEEprom(int offset);

        IKsCommand WriteEEprom(int offset, uint data);

        /// <summary>
        /// Returns UInt16, the same width as the Alias property, so a read value can be passed
        /// straight to WriteAlias.
        /// </summary>
        IKsCommand<UInt16> ReadAlias();

        /// <summary>
        /// Takes the same UInt16 width that ReadAlias returns and that the Alias property exposes.
        /// </summary>
        IKsCommand WriteAlias(UInt16 alias);

        IKsCommand ResetEsc();

        IKsCommand ReloadEEprom();

        /// <summary>
        /// file is a path string. The EEPROM contents move between the slave and that file, not
        /// through a returned buffer.
        /// </summary>
        IKsCommand ReadAllEEprom(string file);

        IKsCommand WriteAllEEprom(string file);

        /// <summary>
        /// This function sends an ADS read
        /// </summary>
        /// <param name="port">The ADS port.</param>
        /// <param name="obIndex">The index</param>
        /// <param name="obSubIndex">The subindex</param>
        /// <param name="completeAccess">If set TRUE, enables complete access. This is useful for some modules that require a subindex or for accessing the
        /// entire object. When using complete access, the entire object is accessed in a single CoE message instead of multiple messages involving
        /// the subindex.</param>
        /// <param name="length">The size of the buffer to hold the incoming data.</param>
        /// <returns>
        /// This function returns an IKsCommand object representing the data returned by the ADS Read.
        /// If the function returns without an exception, then the data read has arrived.
        /// </returns>
        IKsCommand<byte[]> AoeReadSdoObject(int port, int obIndex, int obSubIndex, bool completeAccess, int length);

        /// <summary>
        /// This function sends an ADS write.
        /// </summary>
        /// <param name="port">The ADS port.</param>
        /// <param name="obIndex">The index</param>
        /// <param name="obSubIndex">The subindex</param>
        /// <param name="completeAccess">If set TRUE, enables complete access. This is useful for some modules that require a subindex or for accessing the
        /// entire object. When using complete access, the entire object is accessed in a single CoE message instead of multiple messages involving
        /// the subindex.</param>
        /// <param name="Data">The data to write.</param>
        /// <returns>
        /// This function returns an IKsCommand object representing the asynchronous write. If the function
        /// returns without an exception, then the ADS write is now in progress. Once the ADS write has
        /// completed, the Completed property of the IKsCommand object will become true.
        /// </returns>
        IKsCommand AoeWriteSdoObject(int port, int obIndex, int obSubIndex, bool completeAccess, byte[] value);

        /// <summary>
        /// This function sends reads data from a remote AoE device by specifying the index group and index offset.
        /// </summary>
        /// <param name="port">The AMS port of the device to read from.</param>
        /// <param name="indexGroup">Specifies the index group.</param>
        /// <param name="indexOffset">Specifies the index offset.</param>
        /// <param name="length">The number of bytes to read.</param>
        /// <returns>
        /// This function returns an IKsCommand object representing the data returned by the AoE read.
        /// If the function returns without an exception, then the data read has arrived.
        /// </returns>
        IKsCommand<byte[]> AoeReadCommand(int port, int indexGroup, int indexOffset, int length);

        /// <summary>
        /// This function writes data to a remote device by specifying the index group and index offset.
        /// </summary>
        /// <param name="port">The AMS port of the device to read from.</param>
        /// <param name="indexGroup">Specifies the index group.</param>
        /// <param name="indexOffset">Specifies the index offset.</param>
        /// <param name="Data">The data to write.</param>
        /// <returns>
        /// This function returns an IKsCommand object representing the asynchronous write. If the function
        /// returns without an exception, then the ADS write is now in progress. Once the ADS write has
        /// completed, the Completed property of the IKsCommand object will become true.
        /// </returns>
        IKsCommand AoeWriteCommand(int port, int indexGroup, int indexOffset, byte[] value);

        /// <summary>
        /// Unlike the other AoE methods, this one carries no index group or offset; it sends two
        /// 16-bit state values with an optional payload.
        /// </summary>
        IKsCommand AoeWriteControlCommand(int port, UInt16 aoeState, UInt16 deviceState, byte[] value);

        /// <summary>
        /// Combined transfer: writeValue goes out and up to readLength bytes come back in a single
        /// command. readLength does not depend on writeValue.Length.
        /// </summary>
        IKsCommand<byte[]> AoeReadWriteCommand(int port, int indexGroup, int indexOffset, int readLength, byte[] writeValue);

        /// <summary>
        /// This function reads CoE objects. It can be used at any point after the KINGSTAR
        /// master has been started. The slave must be in the SAFEOP state to use this function.
        /// Certain types of SDO reads may not be supported on all slaves.
        /// </summary>
        /// <param name="obIndex">The index of the CoE object.</param>
        /// <param name="obSubIndex">The subindex of the CoE object.</param>
        /// <param name="completeAccess">
        ///     If set TRUE, enables complete access. This is useful for some modules that require a subindex or
        ///     for accessing the
        ///     entire object. When using complete access, the entire object is accessed in a single CoE message
        ///     instead of multiple messages involving
        ///     the subindex.
        /// </param>
        /// <param name="length">The desired length of the data to read.</param>
        /// <returns>
        ///     This function returns an IKsCommand object representing the asynchronous read. If the function
        ///     returns without an exception, then the CoE read is now in progress. Once the CoE read has
        ///     completed, the Completed property of the IKsCommand object will become true.
        /// </returns>
        IKsCommand<byte[]> CoeReadSdoObject(int obIndex, int obSubIndex, bool completeAccess, int length);

        /// <summary>
        /// This function writes CoE objects. It can be used at any point after the KINGSTAR
        /// master has been started. The slave must be in the SAFEOP state to use this function.
        /// Certain types of SDO writes may not be supported on all slaves.
        /// </summary>
        /// <param name="obIndex">The index of the CoE object.</param>
        /// <param name="obSubIndex">The subindex of the CoE object.</param>
        /// <param name="completeAccess">
        ///     If set TRUE, enables complete access. This is useful for some modules that require a subindex or
        ///     for accessing the
        ///     entire object. When using complete access, the entire object is accessed in a single CoE message
        ///     instead of multiple messages involving
        ///     the subindex.
        /// </param>
        /// <param name="Data">The data to be written.</param>
        /// <returns>
        ///     This function returns an IKsCommand object representing the asynchronous write. If the function
        ///     returns without an exception, then the CoE write is now in progress. Once the CoE write has
        ///     completed, the Completed property of the IKsCommand object will become true.
        /// </returns>
        IKsCommand CoeWriteSdoObject(int obIndex, int obSubIndex, bool completeAccess, byte[] value);

        /// <summary>
        /// Object indices come back as UInt16, the same width IModule uses for SDO indices, so they
        /// can be passed to IModule methods without narrowing.
        /// </summary>
        IKsCommand<UInt16[]> CoeReadSdoODList(int listType);

        /// <summary>
        /// This function sends an "SDO Get OD Description" mailbox message to the port.
        /// </summary>
        /// <param name="obIndex">Index to be described.  Note that the index given here can be anything, including one that does not exist.</param>
        /// <returns>
        /// This function returns an IKsCommand object representing the asynchronous OD Description CoE request.
        /// If the function returns without an exception, then the request is now in progress.
        /// </returns>
        IKsCommand<SdoObjectDescription> CoeReadSdoObjectDescription(int obIndex);

        /// <summary>
        /// This function sends an "SDO Get Entry Description" mailbox message to the port.
        /// </summary>
        /// <param name="obIndex">The index</param>
        /// <param name="obSubIndex">The subindex</param>
        /// <returns>
        /// This function returns an IKsCommand object representing the asynchronous Entry Description CoE request.
        /// If the function returns without an exception, then the request is now in progress.
        /// </returns>
        IKsCommand<SdoEntryDescription> CoeReadSdoEntryDescription(int obIndex, int obSubIndex);

        /// <summary>
        /// Addresses are raw byte arrays, not parsed types. A MAC address is six bytes.
        /// </summary>
        IKsCommand EoeSetSlaveEoeIp(byte[] mac, byte[] ip, byte[] subnet, byte[] gateway, byte[] dns, string dnsName);

        /// <summary>
        /// name and file are separate strings. Call FoeReadFile only in the slave state that
        /// bootState selects.
        /// </summary>
        IKsCommand FoeReadFile(bool bootState, string name, uint password, string file);

        IKsCommand FoeWriteFile(bool bootState, string name, uint password, string file);

        /// <summary>
        /// idn is 16 bits wide. length sets the size of the returned buffer in the same way as
        /// length in the CoE and AoE reads.
        /// </summary>
        IKsCommand<byte[]> SoeReadSsc(byte driveNo, byte elementFlags, UInt16 idn, int length);

        /// <summary>
        /// Same addressing as SoeReadSsc. The data length is value.Length.
        /// </summary>
        IKsCommand SoeWriteSsc(byte driveNo, byte elementFlags, UInt16 idn, byte[] value);

        /// <summary>
        /// vendorId matches the width of the VendorId property, and vendorType is 16 bits. data is
        /// sent as given, with no length parameter.
        /// </summary>
        IKsCommand VoeWrite(uint vendorId, UInt16 vendorType, Byte[] data);

        /// <summary>
        /// Parameters are int, while the InputLength and OutputLength properties are uint. A
        /// negative argument has no uint counterpart, so pass only values from 0 up.
        /// </summary>
        void OverridePdoConfiguration(int InputLength, int OutputLength);
    }

    // interface IStopCommand***************************************************************************
    public interface IStopCommand : IKsCommand, INotifyPropertyChanged
    {
        /// <summary>
        /// Only the deceleration and jerk can be set. A stop has no target or velocity.
        /// </summary>
        double Deceleration
        {
            get;
            set;
        }

        double Jerk
        {
            get;
            set;
        }
    }

    // interface ISubsystem****************************************************************************************
    public interface ISubsystem : INotifyPropertyChanged
    {
        /// <summary>
        /// A double, so cycle periods that are not whole numbers can be set. The unit is not fixed
        /// by this contract.
        /// </summary>
        double Cycle { get; set; }

        KsAccessMode Access { get; set; }

        bool ServerLog { get; set; }

        bool ShutdownHandler { get; set; }

        bool AxisInput { get; set; }

        bool AxisOutput { get; set; }

        bool ActualVelocity { get; set; }

        bool ActualTorque { get; set; }

        bool ActualCurrent { get; set; }

        bool SecondEncoder { get; set; }

        bool SynchronizedControlMode { get; set; }

        bool FollowingError { get; set; }

        bool TouchProbe { get; set; }

        bool ProfilePosition { get; set; }

        bool MaxTorque { get; set; }

        bool MaxCurrent { get; set; }

        bool AutoRestart { get; set; }

        bool AutoRepair { get; set; }

        bool AutoConfig { get; set; }

        bool Redundancy { get; set; }

        bool HotConnect { get; set; }

        bool TorqueOffset { get; set; }

        bool Dc { get; set; }

        bool DcMasterShift { get; set; }

        bool DcCheck { get; set; }

        /// <summary>
        /// Signed 32-bit, unlike the unsigned identity fields on ISlave.
        /// </summary>
        Int32 DcReference { get; set; }

        /// <summary>
        /// This property specifies whether the KINGSTAR master automatically updates the KINGSTAR
        /// configuration with the current slaves' configuration after the master is started.
        /// The default value for this setting is False.
        /// </summary>
        bool AutoUpdate { get; set; }

        /// <summary>
        /// The Configured lists are settable inputs. The Axes, IoModules, Groups, Tables and Triggers
        /// collections below are read-only results.
        /// </summary>
        IList<IoConfiguration> ConfiguredIoModules { get; set; }

        IList<AxisConfiguration> ConfiguredAxes { get; set; }

        IList<ModuleConfiguration> ConfiguredModules { get; set; }

        /// <summary>
        /// This property returns the list of configured axes.
        /// </summary>
        ReadOnlyCollection<IAxis> Axes
        {
            get;
        }

        /// <summary>
        /// This property returns the list of configured I/Os.
        /// </summary>
        ReadOnlyCollection<IIoModule> IoModules
        {
            get;
        }

        /// <summary>
        /// This property returns the list of configured groups.
        /// </summary>
        ReadOnlyCollection<IGroup> Groups
        {
            get;
        }

        /// <summary>
        /// This property returns the list of configured cam tables.
        /// </summary>
        ReadOnlyCollection<ICamTable> Tables
        {
            get;
        }

        /// <summary>
        /// This property returns the list of configured triggers.
        /// </summary>
        ReadOnlyCollection<ITrigger> Triggers
        {
            get;
        }

        /// <summary>
        /// This property returns the initialized state of the KINGSTAR subsystem.
        /// </summary>
        bool Initialized
        {
            get;
        }

        /// <summary>
        /// This property returns the start state of the KINGSTAR master.
        /// </summary>
        bool Started
        {
            get;
        }

        /// <summary>
        /// This property returns the EtherCAT state of the KINGSTAR subsystem.
        /// </summary>
        EthercatState State
        {
            get;
        }

        /// <summary>
        /// This property returns the logging active state of the KINGSTAR subsystem.
        /// </summary>
        bool Logging
        {
            get;
        }

        /// <summary>
        /// This property indicates if KINGSTAR has reserved the use of Alias
        /// addressing and therefore all such addressing needs to be initiated
        /// by KINGSTAR.
        /// </summary>
        bool Alias
        {
            get;
            set;
        }

        /// <summary>
        /// This property indicates if KINGSTAR software heartbeat functionality is used, and
        /// if it is, what the timeout period of the heartbeat is in seconds.
        /// </summary>
        double HeartbeatTimeout
        {
            // In seconds. With 2.0, PulseHeartbeat must be called often enough that two pulses
            // arrive within every 2 seconds, or the master shuts down.
            get;
            set;
        }

        /// <summary>
        /// This property indicates if KINGSTAR software heartbeat functionality is used or not.
        /// It is set to True when pulses are received, and can be set to false to test the
        /// timeout period or shut down the controller.
        /// </summary>
        bool Heartbeat
        {
            // Setting this to false is how the timeout path can be exercised on purpose. After a
            // timeout, re-enable it before pulsing again.
            get;
            set;
        }

        /// <summary>
        /// Unsigned 64-bit, so it is read as a single value and has no sign.
        /// </summary>
        UInt64 DcSystemTime
        {
            get;
        }

        int CustomerId
        {
            get;
        }

        /// <summary>
        /// This property provides access to the ISlave interfaces for all the slaves in the configured system
        /// </summary>
        ReadOnlyCollection<ISlave> Slaves
        {
            get;
        }

        /// <summary>
        /// This property returns an IVariableRepository interface referencing a repository that
        /// allows User Variables to be added, queried and removed from the KINGSTAR Master.
        /// User Variables are shared memory variables from a User Application into KINGSTAR Master's
        /// memory space. They are of a statically defined type and initially have a value of zero.
        /// User Variables are shared memory variables from a User Application into
        /// KINGSTAR Master's memory space. They are of a statically defined type
        /// and initially have a value of zero.
        /// The KINGSTAR implementation is restricted to ZERO and ONE dimensional variables.
        /// </summary>
        IVariableRepository UserVariableRepository
        {
            get;
        }


        void UpdateConfiguration();

        /// <summary>
        /// This function starts the KINGSTAR master.
        /// </summary>
        /// <returns>
        ///     This function returns an <c>IKsCommand</c> object representing the asynchronous command. If
        ///     the function returns without an
        ///     exception, then the master start is now in progress. Once the master start has completed (this
        ///     may take several seconds), the <c>Completed</c> property of
        ///     the <c>IKsCommand</c> object will become <c>true</c>.
        /// </returns>
        IKsCommand Start();

        /// <summary>
        /// Like Start and Restart, returns an IKsCommand to wait on. Destroy below instead returns
        /// a plain Task.
        /// </summary>
        IKsCommand Stop();

        /// <summary>
        /// Same call shape as ISlave.RequestState, but it applies to the whole subsystem.
        /// </summary>
        IKsCommand RequestState(EthercatState state);

        /// <summary>
        /// This function destroys the KINGSTAR subsystem, causing it to become
        /// uninitialized. It intended for use when the application wishes to
        /// exit and make sure that the KINGSTAR subsystem is shut down. The
        /// Initialized property of the KINGSTAR subsystem returns False after
        /// this function completes successfully. Call this function when the
        /// application is shutting down.
        /// </summary>
        /// <returns>
        /// This function returns a task object representing the asynchronous
        /// operation.  If the function returns without an exception, the
        /// KINGSTAR subsystem is now uninitialized. Note that the function can throw
        /// an exception in which case the state of the KINGSTAR subsystem resources
        /// is indeterminate. This can happen when a KINGSTAR subsystem is partially
        /// initialized, yet there is no reference to the subsystem for further calls
        /// and cleanup.
        /// </returns>
        Task Destroy();

        IKsCommand Restart();

        /// <summary>
        /// ***** Obsolete: Groups are automatically loaded when the master and subsystem are
        /// started. Function will be removed in a future KINGSTAR version! *****
        /// This function adds a group to the KINGSTAR subsystem if one is not already defined.
        /// Groups contain groups of axes and provide a means of common control.
        /// This function must be called once for each controller to create
        /// the group control object for that controller .
        /// </summary>
        /// <returns>
        /// If the function executes without an exception, the group was successfully added.
        /// </returns>
        [Obsolete("This function is deprecated as groups are automatically loaded at startup.", true)]
        IGroup AddGroup();

        /// <summary>
        /// This function sends a heartbeat pulse to the KINGSTAR subsystem.
        /// The controller's HeartbeatTimeout property specifies the timeout period of the
        /// heartbeat in seconds. If a sequence of two pulses are not received within the
        /// specified time, then the KINGTAR master is shut down, the EtherCAT bus is put
        /// into INIT state and the heartbeat monitor is disabled. To re-enable heartbeat pulses,
        /// set the heartbeat functionality back on, the HeartbeatTimeout property to appropriate value,
        /// start the KINGSTAR mater if it is shut down and then call this function to send the first
        /// pulse.
        /// </summary>
        void PulseHeartbeat();

        /// <summary>
        /// This function sets a BOOL value in the shared
        /// memory with the KINGSTAR Master.
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <param name="bitOffset"></param>
        /// <param name="value"></param>
        void WriteMemory(int byteOffset, int bitOffset, bool value);

        /// <summary>
        /// This function sets a byte into shared memory
        /// with the KINGSTAR Master.
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <param name="Value"></param>
        void WriteMemory(int byteOffset, byte value);

        /// <summary>
        /// This function sets a WORD value into shared memory
        /// with the KINGSTAR Master.
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <param name="value"></param>
        void WriteMemory(int byteOffset, char value);

        /// <summary>
        /// This function sets a WORD value into shared memory
        /// with the KINGSTAR Master.
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <param name="Value"></param>
        void WriteMemory(int byteOffset, ushort value);

        /// <summary>
        /// This function sets a INT value into shared memory
        /// with the KINGSTAR Master.
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <param name="Value"></param>
        void WriteMemory(int byteOffset, short value);

        /// <summary>
        /// This function sets a DWORD value into shared memory
        /// with the KINGSTAR Master.
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <param name="Value"></param>
        void WriteMemory(int byteOffset, uint value);

        /// <summary>
        /// This function sets a DINT value into shared memory
        /// with the KINGSTAR Master.
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <param name="Value"></param>
        void WriteMemory(int byteOffset, int value);

        /// <summary>
        /// This function sets a FLOAT value into shared memory
        /// with the KINGSTAR Master.
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <param name="Value"></param>
        void WriteMemory(int byteOffset, float value);

        /// <summary>
        /// This function sets a LWORD value into shared memory
        /// with the KINGSTAR Master.
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <param name="Value"></param>
        void WriteMemory(int byteOffset, ulong value);

        /// <summary>
        /// This function sets a LINT value into shared memory
        /// with the KINGSTAR Master.
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <param name="Value"></param>
        void WriteMemory(int byteOffset, long value);

        /// <summary>
        /// This function sets a LREAL value into shared memory
        /// with the KINGSTAR Master.
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <param name="Value"></param>
        void WriteMemory(int byteOffset, double value);

        /// <summary>
        /// This function reads a BOOL value from the shared
        /// memory with the KINGSTAR Master.
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <param name="bitOffset"></param>
        bool ReadMemoryBool(int byteOffset, int bitOffset);

        /// <summary>
        /// This function reads a byte from shared memory
        /// with the KINGSTAR Master.
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <returns></returns>
        byte ReadMemoryByte(int byteOffset);

        /// <summary>
        /// This function reads a SINT value from shared memory
        /// with the KINGSTAR Master.
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <returns></returns>
        char ReadMemorySByte(int byteOffset);

        /// <summary>
        /// This function reads a WORD value from shared memory
        /// with the KINGSTAR Master.
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <returns></returns>
        ushort ReadMemoryUInt16(int byteOffset);

        /// <summary>
        /// This function reads a INT value from shared memory
        /// with the KINGSTAR Master.
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <returns></returns>
        short ReadMemoryInt16(int byteOffset);

        /// <summary>
        /// This function reads a DWORD value from shared memory
        /// with the KINGSTAR Master.
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <returns></returns>
        uint ReadMemoryUInt32(int byteOffset);

        /// <summary>
        /// This function reads a DINT value from shared memory
        /// with the KINGSTAR Master.
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <returns></returns>
        int ReadMemoryInt32(int byteOffset);

        /// <summary>
        /// This function reads a FLOAT value from shared memory
        /// with the KINGSTAR Master.
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <returns></returns>
        float ReadMemorySingle(int byteOffset);

        /// <summary>
        /// This function reads a LWORD value from shared memory
        /// with the KINGSTAR Master.
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <returns></returns>
        ulong ReadMemoryUInt64(int byteOffset);

        /// <summary>
        /// This function reads a LINT value from shared memory
        /// with the KINGSTAR Master.
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <returns></returns>
        long ReadMemoryInt64(int byteOffset);

        /// <summary>
        /// This function reads a LREAL value from shared memory
        /// with the KINGSTAR Master.
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <returns></returns>
        double ReadMemoryDouble(int byteOffset);

        /// <summary>
        /// This function allows the user to log messages to the KINGSTAR Master log. The
        /// messages are categorized by Category, by severity, and by timestamp.
        /// Use SetCatagoryName to define names for the numeric Categories.
        /// </summary>
        /// <param name="Category"></param>
        /// <param name="Severity"></param>
        /// <param name="Message"></param>
        void DebugMessage(Int32 Category, KsLogSeverity Severity, String Message);

        /// <summary>
        /// This function gives a textual representation for numeric
        /// debug category numbers
        /// </summary>
        /// <param name="Category">Debug message category number to be named.</param>
        /// <param name="Name">Textual representation of this category.</param>
        void SetCategoryName(Int32 Category, String Name);

        /// <summary>
        /// This function gives the textual representation for numeric
        /// debug category numbers
        /// </summary>
        /// <param name="Category">Number of category to retrieve text for.</param>
        /// <returns>Text representation of the inoput category number.</returns>
        String GetCategoryName(Int32 Category);

        /// <summary>
        /// This function configures and initiates high speed local logging to CSV file on the master's workstation.
        /// At the conclusion of the logging started the logging can be accessed via  an SFTP client for post-processing.
        /// If Channels set to null or length = 0, the master will log all channels supported by the network card (maximum 128).
        /// Use ILogCommand class to abort the logging prior to the defined duration.
        /// </summary>
        /// <param name="Channels">Array of channels to be logged.</param>
        /// <param name="TriggerChannel">Channel number to be used for triggering (0-based, filled with arbitrary number if triggering is not desired).</param>
        /// <param name="TriggerValue">Value needed in TriggerChannel to trigger the log.</param>
        /// <param name="TriggerType">Trigger type: KsLogEdgeTriggerLow, KsLogEdgeTriggerHigh, KsLogLevelTriggerLow or KsLogLevelTriggerHigh</param>
        /// <param name="Duration">Duration in seconds of logging.</param>
        /// <returns>This function returns a class which allows the log to be monitored and aborted once triggered, or
        /// null if Channels is null or empty.</returns>
        ILogCommand Log(KsLogChannel[] Channels, int TriggerChannel, Double TriggerValue, KsLogTriggerType TriggerType, Double Duration);

        /// <summary>
        /// Returns void, unlike ILogCommand.Abort, which targets a single log.
        /// </summary>
        void StopAllLogs();
    }

    // interface ITestCommand **************************************************************************************
    // Interface for test commands on an axis.
    // This interface allows the amplitude of the test command to be read.
    public interface ITestCommand : IKsCommand, INotifyPropertyChanged
    {
        /// <summary>
        /// This property returns the amplitude of the test being executed.
        /// </summary>
        double Amplitude
        {
            get;
        }
    }

    // interface ITrigger***************************************************************************************
    // Interface for a trigger.
    // This interface allows triggers to be used, and also for signal sources to be assigned or unassigned.
    public interface ITrigger : INotifyPropertyChanged
    {
        /// <summary>
        /// This property returns the index of the trigger.
        /// </summary>
        int Index
        {
            get;
        }

        /// <summary>
        /// This property returns true if the trigger is defined.
        /// </summary>
        bool Defined
        {
            get;
        }

        /// <summary>
        /// This property returns the source currently assigned to the trigger.
        /// </summary>
        TriggerSource Source
        {
            // Get-only. The source changes only through SetTrigger.
            get;
        }

        /// <summary>
        /// This function assigns a signal source to a trigger.
        /// </summary>
        /// <param name="source">
        /// This property specifies the source to be assigned to the trigger.
        /// The types of objects that can be assigned as sources to triggers
        /// are limited.
        /// </param>
        void SetTrigger(TriggerSource source);

    }

    // interface ITuningCommand*********************************************************
    // Interface for tuning commands on an axis.
    // For example.: this interface allows users to specify parameters
    // for a tuning command and access to the results of the tuning command.
    public interface ITunable
    {
        /// <summary>
        /// This function creates an K-STAR tuning command used to execute an auto-tuning sequence on a KINGSTAR PID controller
        /// </summary>
        /// <param name="loopType">Position25-KP, Position25-KPVI, Position25-KPVIV2,Position25-KPVIA2, Position31-KP, Position31-KPVI, Velocity-KP, Velocity-KPVI </param>
        /// <param name="SingleDirection">True if only will move in positive direction and false will allow inital moves in both directions.</param>
        /// <param name="TcurveReversed">Bool specifying that we want to move in the opposite direction if the axis has continuous motion.</param>
        /// <param name="TcurveDis">Float specifying the distance to move in the t-curve move.</param>
        /// <param name="TcurveVel">Float specifying the velocity to move in the t-curve move.</param>
        /// <param name="TcurveAcc">Float specifying the acceleration to reach the velocity in the t-curve move.</param>
        /// <param name="TcurveDec">Float specifying the deceleration used to decelerate to a stop in the t-curve move.</param>
        /// <param name="TargetOvershoot">Float specifying the desired target overshoot (percent).</param>
        /// <param name="TargetTime">Float specifying the desired target settling time (msecs).</param>
        /// <returns></returns>
        ITuningCommand Tune(int loopType, bool SingleDirection, bool TcurveReversed, double TcurveDis, double TcurveVel, double TcurveAcc,
            double TcurveDec, double TargetOvershoot, double TargetTime);
    }

    /// <summary>
    /// The get-only properties echo the arguments given to ITunable.Tune. StepOK, TCurveOK and
    /// LoggedCycles carry the results.
    /// </summary>
    public interface ITuningCommand : IKsCommand, INotifyPropertyChanged
    {
        /// <summary>
        /// Type of control loop to be tuned.
        /// </summary>
        int loopType
        {
            get;
        }

        /// <summary>
        /// Determines if the axis will only move in the positive direction when tuning.
        /// </summary>
        bool SingleDirection
        {
            get;
        }

        /// <summary>
        /// If true we move in the opposite direction for setting tuning parameters when the axis has continuous motion.
        /// </summary>
        bool TcurveReversed
        {
            get;
        }

        /// <summary>
        /// Float specifying the distance to move in the t-curve move.
        /// </summary>
        double TcurveDis
        {
            get;
        }

        /// <summary>
        /// Float specifying the velocity to move in the t-curve move.
        /// </summary>
        double TcurveVel
        {
            get;
        }

        /// <summary>
        /// Float specifying the acceleration to reach the velocity in the t-curve move.
        /// </summary>
        double TcurveAcc
        {
            get;
        }

        /// <summary>
        /// Float specifying the deceleration used to decelerate to a stop in the t-curve move.
        /// </summary>
        double TcurveDec
        {
            get;
        }

        /// <summary>
        /// Float specifying the desired target overshoot (percent).
        /// </summary>
        double TargetOvershoot
        {
            // A percent: 5 means 5 percent overshoot, not 0.05.
            get;
        }

        /// <summary>
        /// Float specifying the desired target settling time (msecs).
        /// </summary>
        double TargetTime
        {
            // In milliseconds: 20 means 0.02 seconds.
            get;
        }

        /// <summary>
        /// Value filled in after tuning step move indicating if move was okay (true) or if a move failed (false).
        /// </summary>
        bool StepOK
        {
            get;
        }

        /// <summary>
        /// Value filled in after tuning trapezoidal move indicating if move was okay (true) or if a move failed.
        /// </summary>
        bool TCurveOK
        {
            get;
        }

        /// <summary>
        /// A count of cycles, not a time. Multiply by the subsystem Cycle to get a duration.
        /// </summary>
        int LoggedCycles
        {
            get;
        }

        /// <summary>
        /// Returns void. Completion is followed through the IKsCommand and property-change members
        /// this interface inherits.
        /// </summary>
        void RunTest();
    }

    // interface IUserVariable********************************************
    // This interface provides for getting and setting user variable values.
    // User variables are in shared memory and can be type bool, byte, sbyte, word,
    // sword, dword, sdword, float, lword, slword or double.
    public interface IUserVariable
    {
        /// <summary>
        /// This property returns the full name path of the user variable.
        /// </summary>
        String Name
        {
            get;
        }

        /// <summary>
        /// This property returns if the variable has been removed from the Master
        /// by the RemoveVariable() function.
        /// </summary>
        bool Removed
        {
            get;
        }

        /// <summary>
        /// This functions removes the variable from the the master's list of allows
        /// user variables.  The repository will free up the memory for use by another
        /// user variable.
        /// </summary>
        void Remove();
    }

    /// <summary>
    /// This interface provides access to the value of a KINGSTAR user variable using the GetValue and
    /// SetValue functions. Values can be typed: byte, word, dword, lword, sbyte, sword, sdword,
    /// slword, bool, float or double.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface IUserVariable<T> : IUserVariable
    {
        /// <summary>
        /// This function gets the current value of a user variable from shared memory.
        /// </summary>
        /// <returns></returns>
        T GetValue();

        /// <summary>
        /// This function writes a variable into user memory, which can be accessed by KS.
        /// </summary>
        /// <param name="Value"></param>
        void SetValue(T Value);
    }

    /// <summary>
    /// This repository provides a mechanism for allocation of memory located in
    /// the shared memory with KINGSTAR's EtherCAT Master. These variables are
    /// arrays of a given type and length that can be referenced in the sequencer
    /// function variables. They are also linked to the statically defined set of
    /// user variables, and directly viewable from the .NET debugging session.
    /// As variables are created, they are assigned a segment of shared memory.
    /// When the last reference to a variable is destroyed, that memory segment is
    /// recovered and will be used when another variable is created.
    /// The KINGSTAR implementation is restricted to ZERO and ONE dimensional variables.
    /// User Variables are a feature of the KINGSTAR EtherCAT Master.
    /// </summary>
    public interface IVariableRepository
    {
        /// <summary>
        /// Parent defaults to null in every repository method, so a bare name and a name under a
        /// directory variable are looked up separately. Calling Exists before Add lets a caller see
        /// whether the name is already taken.
        /// </summary>
        bool Exists(String Name, IUserVariable Parent = null);

        /// <summary>
        /// Untyped form of the Add methods: the type comes from a KsLogDataType value, not from the
        /// method name. The result is the non-generic interface, so callers cast to
        /// IUserVariable&lt;T&gt; themselves.
        /// </summary>
        IUserVariable AddVariable(String Name, KsLogDataType Type, IUserVariable Parent = null, Int64 FolderSize = 0);
        /// <summary>
        /// Typed names follow PLC sizes, not C# keywords. SInt is sbyte, Word is UInt16, Int is
        /// Int16 (not C# int), DWord is UInt32, DInt is Int32, Float is Single, LWord is UInt64 and
        /// LInt is Int64. Read a variable back with the Get method of the same name so that T
        /// matches.
        /// </summary>
        IUserVariable<bool> AddBoolVariable(String Name, IUserVariable Parent = null);
        IUserVariable<byte> AddByteVariable(String Name, IUserVariable Parent = null);
        IUserVariable<sbyte> AddSIntVariable(String Name, IUserVariable Parent = null);
        IUserVariable<UInt16> AddWordVariable(String Name, IUserVariable Parent = null);
        IUserVariable<Int16> AddIntVariable(String Name, IUserVariable Parent = null);
        IUserVariable<UInt32> AddDWordVariable(String Name, IUserVariable Parent = null);
        IUserVariable<Int32> AddDIntVariable(String Name, IUserVariable Parent = null);
        IUserVariable<Single> AddFloatVariable(String Name, IUserVariable Parent = null);
        IUserVariable<UInt64> AddLWordVariable(String Name, IUserVariable Parent = null);
        IUserVariable<Int64> AddLIntVariable(String Name, IUserVariable Parent = null);
        IUserVariable<Double> AddDoubleVariable(String Name, IUserVariable Parent = null);
        /// <summary>
        /// Only directory variables take FolderSize. Like AddVariable, it defaults to 0 when
        /// omitted.
        /// </summary>
        IUserVariable AddDirectoryVariable(String Name, IUserVariable Parent = null, Int64 FolderSize = 0);

        IUserVariable GetVariable(String Name, IUserVariable Parent = null);
        IUserVariable<bool> GetBoolVariable(String Name, IUserVariable Parent = null);
        IUserVariable<byte> GetByteVariable(String Name, IUserVariable Parent = null);
        IUserVariable<sbyte> GetSIntVariable(String Name, IUserVariable Parent = null);
        IUserVariable<UInt16> GetWordVariable(String Name, IUserVariable Parent = null);
        IUserVariable<Int16> GetIntVariable(String Name, IUserVariable Parent = null);
        IUserVariable<UInt32> GetDWordVariable(String Name, IUserVariable Parent = null);
        IUserVariable<Int32> GetDIntVariable(String Name, IUserVariable Parent = null);
        IUserVariable<Single> GetFloatVariable(String Name, IUserVariable Parent = null);
        IUserVariable<UInt64> GetLWordVariable(String Name, IUserVariable Parent = null);
        IUserVariable<Int64> GetLIntVariable(String Name, IUserVariable Parent = null);
        IUserVariable<Double> GetDoubleVariable(String Name, IUserVariable Parent = null);
        IUserVariable GetDirectoryVariable(String Name, IUserVariable Parent = null);

        /// <summary>
        /// The returned collections are read-only views. Adding or removing variables goes through
        /// the Add methods and IUserVariable.Remove, not through these lists.
        /// </summary>
        ReadOnlyCollection<IUserVariable> GetAllVariables(IUserVariable Parent = null);
        ReadOnlyCollection<IUserVariable<bool>> GetAllBoolVariables(IUserVariable Parent = null);
        ReadOnlyCollection<IUserVariable<byte>> GetAllByteVariables(IUserVariable Parent = null);
        ReadOnlyCollection<IUserVariable<sbyte>> GetAllSIntVariables(IUserVariable Parent = null);
        ReadOnlyCollection<IUserVariable<UInt16>> GetAllWordVariables(IUserVariable Parent = null);
        ReadOnlyCollection<IUserVariable<Int16>> GetAllIntVariables(IUserVariable Parent = null);
        ReadOnlyCollection<IUserVariable<UInt32>> GetAllDWordVariables(IUserVariable Parent = null);
        ReadOnlyCollection<IUserVariable<Int32>> GetAllDIntVariables(IUserVariable Parent = null);
        ReadOnlyCollection<IUserVariable<Single>> GetAllFloatVariables(IUserVariable Parent = null);
        ReadOnlyCollection<IUserVariable<UInt64>> GetAllLWordVariables(IUserVariable Parent = null);
        ReadOnlyCollection<IUserVariable<Int64>> GetAllLIntVariables(IUserVariable Parent = null);
        ReadOnlyCollection<IUserVariable<Double>> GetAllDoubleVariables(IUserVariable Parent = null);
        ReadOnlyCollection<IUserVariable> GetAllDirectoryVariables(IUserVariable Parent = null);

    }
}
