using System;

namespace RennoLix.KINGSTAR.API
{
    /// <summary>
    /// Local struct serves for servo setup 
    /// </summary>
    public struct IDENT_IN_GROUP
    {
        /// <summary>Individual index reference</summary>
        public Int32 Index;
    }

    /// <summary>
    /// IO module interface
    /// </summary>
    public interface IIOModule
    {
        /// <summary>
        ///  Writes a bit in memory (output) and update device on next sync
        /// </summary>
        /// <returns>Result code</returns>
        /// <param name="Offset">Memory bit index: byte offset</param>
        /// <param name="BitOffset">Memory bit index: bit offset in byte</param>
        /// <param name="Value">Value to write</param>
        ReturnCode WriteMemoryBit(int Offset, int BitOffset, bool Value);

        /// <summary>
        /// Writes a byte in memory (output) and update device on next sync
        /// </summary>
        /// <returns>Result code</returns>
        /// <param name="Offset">Memory byte index</param>
        /// <param name="Value">Value</param>
        ReturnCode WriteMemoryByte(int Offset, byte Value);

        /// <summary>
        /// Writes a word in memory (output) and update device on next sync
        /// </summary>
        /// <returns>Result code</returns>
        /// <param name="Offset">Memory word index</param>
        /// <param name="Value">Value</param>
        ReturnCode WriteMemoryWord(int Offset, ushort Value);

        /// <summary>
        /// Writes a dword in memory (output) and update device on next sync
        /// </summary>
        /// <returns>Result code</returns>
        /// <param name="Offset">Memory Dword index</param>
        /// <param name="Value">Value</param>
        ReturnCode WriteMemoryDWord(int Offset, UInt32 Value);

        /// <summary>
        /// Writes a lword in memory (output) and update device on next sync
        /// </summary>
        /// <returns>Result code</returns>
        /// <param name="Offset">Memory Dword index</param>
        /// <param name="Value">Value</param>
        ReturnCode WriteMemoryLWord(int Offset, UInt64 Value);

        /// <summary>
        /// Read a bit in memory (output)
        /// </summary>
        /// <returns>Result code</returns>
        /// <param name="Offset">Memory bit index: byte offset</param>
        /// <param name="BitOffset">Memory bit index: bit offset in byte</param>
        /// <param name="Value">Value to write</param>
        ReturnCode ReadMemoryBit(int Offset, int BitOffset, ref bool Value);

        /// <summary>
        /// Read a byte in memory (output)
        /// </summary>
        /// <returns>Result code</returns>
        /// <param name="Offset">Memory byte index</param>
        /// <param name="Value">Value</param>
        ReturnCode ReadMemoryByte(int Offset, ref byte Value);

        /// <summary>
        ///  Read a word in memory (output)
        /// </summary>
        /// <returns>Result code</returns>
        /// <param name="Offset">Memory word index</param>
        /// <param name="Value">Value</param>
        ReturnCode ReadMemoryWord(int Offset, ref ushort Value);

        /// <summary>
        /// Read a dword in memory (output)
        /// </summary>
        /// <returns>Result code</returns>
        /// <param name="Offset">Memory Dword index</param>
        /// <param name="Value">Value</param>
        ReturnCode ReadMemoryDWord(int Offset, ref UInt32 Value);
        
        /// <summary>
        /// Read a lword in memory (output)
        /// </summary>
        /// <returns>Result code</returns>
        /// <param name="Offset">Memory Dword index</param>
        /// <param name="Value">Value</param>
        ReturnCode ReadMemoryLWord(int Offset, ref UInt64 Value);
        
        /// <summary>
        /// Reads a bit in output memory
        /// </summary>
        /// <param name="Index">Device index</param>
        /// <param name="BitOffset">Bit index in byte</param>
        /// <param name="Value">Output value</param>
        /// <returns>Result code</returns>
        ReturnCode ReadOutputBit(int Index, int BitOffset, ref bool Value);

        /// <summary>
        /// Reads a byte in output memory
        /// </summary>
        /// <param name="Index">Device index</param>
        /// <param name="ByteOffset">Byte index</param>
        /// <param name="Value">Output value</param>
        /// <returns>Result code</returns>
        ReturnCode ReadOutputWordB(int Index, int ByteOffset, ref UInt16 Value);

        /// <summary>
        /// Reads a word in output memory
        /// </summary>
        /// <param name="Index">Device index</param>
        /// <param name="WordOffset">Word index</param>
        /// <param name="Value">Output value</param>
        /// <returns>Result code</returns>
        ReturnCode ReadOutputWord(int Index, int WordOffset, ref ushort Value);

        /// <summary>
        /// Reads a dword in output memory
        /// </summary>
        /// <param name="Index">Device index</param>
        /// <param name="ByteOffset">Byte index</param>
        /// <param name="Value">Output value</param>
        /// <returns>Result code</returns>
        ReturnCode ReadOutputDWordB(int Index, int ByteOffset, ref UInt32 Value);

        /// <summary>
        /// Reads a Dword in output memory
        /// </summary>
        /// <param name="Index">Device index</param>
        /// <param name="DWordOffset">DWord index</param>
        /// <param name="Value">Output value</param>
        /// <returns>Result code</returns>
        ReturnCode ReadOutputDWord(int Index, int DWordOffset, ref UInt32 Value);

        /// <summary>
        /// Forces an input value
        /// <para>Input forced settings will be reset on master restart.</para>
        /// </summary>
        /// <param name="Index">Device index</param>
        /// <param name="BitOffset">Bit index in byte</param>
        /// <param name="Value">Input value</param>
        /// <returns>Result code</returns>
        ReturnCode ForceInputBit(int Index, int BitOffset, bool Value);

        /// <summary>
        /// Forces an input value
        /// <para>Input forced settings will be reset on master restart.</para>
        /// </summary>
        /// <param name="Index">Device index</param>
        /// <param name="ByteOffset">Byte index</param>
        /// <param name="Value">Input value</param>
        ReturnCode ForceInputWord(int Index, int ByteOffset, ushort Value);

        /// <summary>
        /// Forces an input value
        /// <para>Input forced settings will be reset on master restart.</para>
        /// </summary>
        /// <param name="Index">Device index</param>
        /// <param name="ByteOffset">Byte index</param>
        /// <param name="Value">Input value</param>
        /// <returns>Result code</returns>
        ReturnCode ForceInputDWord(int Index, int ByteOffset, uint Value);

        /// <summary>
        /// Read a bit in an input memory
        /// </summary>
        /// <param name="Index">Device index</param>
        /// <param name="BitOffset">Bit index in byte</param>
        /// <param name="Value">Input value</param>
        /// <returns>Result code</returns>
        ReturnCode ReadInputBit(int Index, int BitOffset, ref bool Value);

        /// <summary>
        /// Read a word in an input memory
        /// </summary>
        /// <param name="Index">Device index</param>
        /// <param name="WordOffset">Word index</param>
        /// <param name="Value">Input value</param>
        /// <returns>Result code</returns>
        ReturnCode ReadInputWord(int Index, int WordOffset, ref ushort Value);

        /// <summary>
        /// Read a word in an input memory
        /// </summary>
        /// <param name="Index">Device index</param>
        /// <param name="ByteOffset">Byte index</param>
        /// <param name="Value">Input value</param>
        /// <returns>Result code</returns>
        ReturnCode ReadInputWordB(int Index, int ByteOffset, ref ushort Value);
        
        /// <summary>
        /// Read a dword in an input memory
        /// </summary>
        /// <param name="Index">Device index</param>
        /// <param name="DWordOffset">Dword index</param>
        /// <param name="Value">Input value</param>
        /// <returns>Result code</returns>
        ReturnCode ReadInputDWord(int Index, int DWordOffset, ref uint Value);

        /// <summary>
        /// Read a dword in an input memory
        /// </summary>
        /// <param name="Index">Device index</param>
        /// <param name="ByteOffset">Byte index</param>
        /// <param name="Value">Input value</param>
        /// <returns>Result code</returns>
        ReturnCode ReadInputDWordB(int Index, int ByteOffset, ref uint Value);

        /// <summary>
        /// Configures the number of IO the configuration may contain.
        /// Use this function to configure and force the number of I/O components.<para>The dimensions of the memory bit zones will depend on mapping definitions</para>
        /// </summary>
        /// <param name="Count">Number of IO modules in the configuration.</param>
        /// <returns>Result code</returns>
        ReturnCode ConfigureCount(int Count);

        /// <summary>
        /// Configures an IO module.
        /// Sets the configuration of the different IO slaves.
        /// Every IO slaves connected to the IX2-Type0 motion controller shall be refered.
        /// Standard and extended features formats are allowed.
        /// </summary>
        /// <param name="Index">Target device index</param>
        /// <param name="Details">Settings of the device.</param>
        /// <returns>Result code</returns>
        ReturnCode Configure(int Index, Subsystem.SlaveStatus Details);

        /// <summary>
        ///  Configures an input alias, lets the enduser recall the correct index from memory by this code.
        /// </summary>
        /// <param name="Alias">Customer defined I/O alias (same as the one given in Design)</param>
        /// <param name="Index">The absolute index in the IO configuration list. </param>
        /// <returns>Result code</returns>
        ReturnCode SetAlias(int Index, int Alias);

        /// <summary>
        /// Write a bit to an extended input bit offset of the specified device.
        /// </summary>
        /// <param name="Index">Device index in the configuration list</param>
        /// <param name="BitOffset">Bit offset</param>
        /// <param name="Value">State of the bit offset in memory</param>
        /// <returns>Result code</returns>
        ReturnCode WriteOutputBit(int Index, int BitOffset, bool Value);

        /// <summary>
        /// Write a byte to an extended input byte offset of the specified device.
        /// </summary>
        /// <param name="Index">Device index in the configuration list</param>
        /// <param name="ByteOffset">Byte index</param>
        /// <param name="Value">Output value</param>
        /// <returns>Result code</returns>
        ReturnCode WriteOutputWordB(int Index, int ByteOffset, UInt16 Value);

        /// <summary>
        /// Write a byte to the device.
        /// </summary>
        /// <param name="Index">Device index in the configuration list</param>
        /// <param name="WordOffset">Word index</param>
        /// <param name="Value">Output value</param>
        /// <returns>Result code</returns>
        ReturnCode WriteOutputWord(int Index, int WordOffset, UInt16 Value);

        /// <summary>
        /// Write a byte to an extended input byte offset of the specified device.
        /// </summary>
        /// <param name="Index">Device index in the configuration list</param>
        /// <param name="ByteOffset">Byte index</param>
        /// <param name="Value">Output value</param>
        /// <returns>Result code</returns>
        ReturnCode WriteOutputDWordB(int Index, int ByteOffset, UInt32 Value);

        /// <summary>
        /// Write a dword to the device.
        /// </summary>
        /// <param name="Index">Device index in the configuration list</param>
        /// <param name="DWordOffset">DWord index</param>
        /// <param name="Value">Output value</param>
        /// <returns>Result code</returns>
        ReturnCode WriteOutputDWord(int Index, int DWordOffset, UInt32 Value);


        /// <summary>
        /// Configures an input alias, lets the enduser recall the correct index from memory by this code.
        /// </summary>
        /// <param name="Index">The absolute index in the IO configuration list. </param>
        /// <param name="Details">Device configuration, error, status and synchronisation details.</param>
        /// <returns>Result code</returns>
        ReturnCode GetDetails(int Index, ref Subsystem.SlaveStatus Details);
    }
}
