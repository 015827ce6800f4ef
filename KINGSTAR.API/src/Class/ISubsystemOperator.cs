using System;
using System.Threading.Tasks;
using System.ComponentModel;

namespace RennoLix.KINGSTAR.Class
{
    /// <summary>
    /// Operates the subsystem through lifecycle calls (start, stop, restart, dispose), a heartbeat
    /// pulse, and typed reads and writes of memory addressed by byte offset. Each typed read has a
    /// write counterpart of the same type taking the same byte offset plus the value, so adding a
    /// type means adding both halves.
    /// </summary>
    public interface ISubsystemOperator : INotifyPropertyChanged
    {
        /// <summary>
        /// The only synchronous member here; every other member returns a Task that callers should
        /// await.
        /// </summary>
        void UpdateConfiguration();

        Task DisposeAsync();
        
        Task PulseHeartbeatAsync();
        
        /// <summary>
        /// Bool access takes a bit offset alongside the byte offset, unlike every other typed read.
        /// </summary>
        Task<bool> ReadMemoryBoolAsync(int byteOffset, int bitOffset);
        
        Task<byte> ReadMemoryByteAsync(int byteOffset);
        
        Task<double> ReadMemoryDoubleAsync(int byteOffset);
        
        Task<Int16> ReadMemoryInt16Async(int byteOffset);
        
        Task<Int32> ReadMemoryInt32Async(int byteOffset);

        Task<Int64> ReadMemoryInt64Async(int byteOffset);

        Task<sbyte> ReadMemorySByteAsync(int byteOffset);

        Task<float> ReadMemorySingleAsync(int byteOffset);

        Task<UInt16> ReadMemoryUInt16Async(int byteOffset);

        Task<UInt32> ReadMemoryUInt32Async(int byteOffset);

        Task<UInt64> ReadMemoryUInt64Async(int byteOffset);
        
        Task RestartAsync();

        Task StartAsync();

        Task StopAsync();
        
        /// <summary>
        /// As with the read, a bool write needs a bit offset as well as a byte offset.
        /// </summary>
        Task WriteMemoryBoolAsync(int byteOffset, int bitOffset, bool value);
        
        Task WriteMemoryByteAsync(int byteOffset, byte value);
        
        Task WriteMemoryDoubleAsync(int byteOffset, double value);
        
        Task WriteMemoryInt16Async(int byteOffset, Int16 value);
        
        Task WriteMemoryInt32Async(int byteOffset, Int32 value);

        Task WriteMemoryInt64Async(int byteOffset, Int64 value);

        Task WriteMemorySByteAsync(int byteOffset, sbyte value);

        Task WriteMemorySingleAsync(int byteOffset, float value);

        Task WriteMemoryUInt16Async(int byteOffset, UInt16 value);

        Task WriteMemoryUInt32Async(int byteOffset, UInt32 value);

        Task WriteMemoryUInt64Async(int byteOffset, UInt64 value);
    }
}
