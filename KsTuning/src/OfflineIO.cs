/*
 * Implements IIoModule for an IO module that exists in the project without a live bus connection.
 * It carries its identity and process-image lengths but gives no access to process data. The
 * constructor writes the identity once through inherited properties. InputLength and OutputLength
 * keep plain state that notifies bindings only on a real change. Each force, read and write method
 * throws NotSupportedException and UpdateConfiguration does nothing, so a caller that may hold
 * this module must test for it or catch the exception before relying on any process-data result.
 */
using System;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.Class;
using RennoLix.KINGSTAR.Base.Class;

namespace KsTuning
{
    /// <summary>
    /// Name, Index, VendorId, ProductCode, RevisionNumber and SerialNumber are not declared here,
    /// so they come from OfflineModule; IIoModule supplies the two lengths and the process-data
    /// methods.
    /// </summary>
    public class OfflineIO : OfflineModule, IIoModule
    {

        #region private menber
        /// <summary>
        /// Backing fields for the two lengths; both start at 0 and change only through their
        /// setters.
        /// </summary>
        private uint _inputLength;
        private uint _outputLength;

        #endregion private menber

        #region interface methord
        /// <summary>
        /// Identity values are assigned through the inherited setters, which skip unchanged values
        /// and notify on changes.
        /// </summary>
        public OfflineIO(uint vendorId, uint productCode, uint revision, uint serialNumber, int etherCatIndex,string name)
        {
            Name = name;
            Index = etherCatIndex;
            VendorId = vendorId;
            ProductCode = productCode;
            RevisionNumber = revision;
            SerialNumber = serialNumber;
        }

        /// <summary>
        /// Defaults to 0 until set; nothing in this class checks an offset against this length,
        /// since every access throws anyway.
        /// </summary>
        public uint InputLength
        {
            get { return _inputLength; }
            set
            {
                // The early return keeps bindings quiet on repeats: setting 8 while the field is 0
                // stores 8 and raises one event, and setting 8 again returns here with no event.
                if (_inputLength == value) return;
                _inputLength = value;
                RaisePropertyChanged(nameof(InputLength));
            }
        }

        /// <summary>
        /// Same guard-then-notify setter as InputLength, with its own backing field and change
        /// name.
        /// </summary>
        public uint OutputLength
        {
            get { return _outputLength; }
            set
            {
                if (_outputLength == value) return;
                _outputLength = value;
                RaisePropertyChanged(nameof(OutputLength));
            }
        }

        /// <summary>
        /// The overloads differ only by value type, so the static type of the argument selects the
        /// overload; the bool variant takes a bit offset, the others a byte offset.
        /// </summary>
        public Task ForceInputAsync(int byteOffset, int value)
        {
            // Thrown before any Task exists, as in the read methods below, so no faulted Task is
            // ever returned.
            throw new NotSupportedException();
        }

        public Task ForceInputAsync(int byteOffset, short value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Only this overload names its first parameter bitOffset, so a call written with
        /// byteOffset: and a bool value matches no overload and fails to compile.
        /// </summary>
        public Task ForceInputAsync(int bitOffset, bool value)
        {
            throw new NotSupportedException();
        }

        public Task ForceInputAsync(int byteOffset, ushort value)
        {
            throw new NotSupportedException();
        }

        public Task ForceInputAsync(int byteOffset, uint value)
        {
            throw new NotSupportedException();
        }

        public Task ForceInputAsync(int byteOffset, float value)
        {
            throw new NotSupportedException();
        }

        public Task ForceInputAsync(int byteOffset, ulong value)
        {
            throw new NotSupportedException();
        }

        public Task ForceInputAsync(int byteOffset, long value)
        {
            throw new NotSupportedException();
        }

        public Task ForceInputAsync(int byteOffset, double value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The read methods throw synchronously, before any Task exists, so a caller's await never
        /// runs; a try around the call catches the exception.
        /// </summary>
        public Task<bool> ReadInputBoolAsync(int bitOffset)
        {
            throw new NotSupportedException();
        }

        public Task<double> ReadInputDoubleAsync(int byteOffset)
        {
            throw new NotSupportedException();
        }

        public Task<short> ReadInputInt16Async(int byteOffset)
        {
            throw new NotSupportedException();
        }

        public Task<int> ReadInputInt32Async(int byteOffset)
        {
            throw new NotSupportedException();
        }

        public Task<long> ReadInputInt64Async(int byteOffset)
        {
            throw new NotSupportedException();
        }

        public Task<float> ReadInputSingleAsync(int byteOffset)
        {
            throw new NotSupportedException();
        }

        public Task<ushort> ReadInputUInt16Async(int byteOffset)
        {
            throw new NotSupportedException();
        }

        public Task<uint> ReadInputUInt32Async(int byteOffset)
        {
            throw new NotSupportedException();
        }

        public Task<ulong> ReadInputUInt64Async(int byteOffset)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Output reads throw just as input reads do; again the bool read takes a bit offset and
        /// the eight others a byte offset.
        /// </summary>
        public Task<bool> ReadOutputBoolAsync(int bitOffset)
        {
            throw new NotSupportedException();
        }

        public Task<double> ReadOutputDoubleAsync(int byteOffset)
        {
            throw new NotSupportedException();
        }

        public Task<short> ReadOutputInt16Async(int byteOffset)
        {
            throw new NotSupportedException();
        }

        public Task<int> ReadOutputInt32Async(int byteOffset)
        {
            throw new NotSupportedException();
        }

        public Task<long> ReadOutputInt64Async(int byteOffset)
        {
            throw new NotSupportedException();
        }

        public Task<float> ReadOutputSingleAsync(int byteOffset)
        {
            throw new NotSupportedException();
        }

        public Task<ushort> ReadOutputUInt16Async(int byteOffset)
        {
            throw new NotSupportedException();
        }

        public Task<uint> ReadOutputUInt32Async(int byteOffset)
        {
            throw new NotSupportedException();
        }

        public Task<ulong> ReadOutputUInt64Async(int byteOffset)
        {
            // There are nine read overloads for inputs and nine for outputs, matching the value
            // types of the force and write overloads.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Empty on purpose so configuration updates succeed offline, as on OfflineAxis.
        /// </summary>
        public void UpdateConfiguration()
        {
        }

        /// <summary>
        /// As with ForceInputAsync, an int literal binds to the int overload and a bool to the
        /// bit-offset overload.
        /// </summary>
        public Task WriteOutputAsync(int byteOffset, long value)
        {
            // The exception does not depend on the offset or the value, so an out-of-range offset
            // and any value give the same NotSupportedException.
            throw new NotSupportedException();
        }

        public Task WriteOutputAsync(int byteOffset, double value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Like the bool force overload, this one is reached only positionally or with bitOffset:,
        /// never with byteOffset:.
        /// </summary>
        public Task WriteOutputAsync(int bitOffset, bool value)
        {
            throw new NotSupportedException();
        }

        public Task WriteOutputAsync(int byteOffset, uint value)
        {
            throw new NotSupportedException();
        }

        public Task WriteOutputAsync(int byteOffset, float value)
        {
            throw new NotSupportedException();
        }

        public Task WriteOutputAsync(int byteOffset, ulong value)
        {
            throw new NotSupportedException();
        }

        public Task WriteOutputAsync(int byteOffset, int value)
        {
            throw new NotSupportedException();
        }

        public Task WriteOutputAsync(int byteOffset, short value)
        {
            throw new NotSupportedException();
        }

        public Task WriteOutputAsync(int byteOffset, ushort value)
        {
            // WriteOutputAsync takes the same nine value types as ForceInputAsync, so a value that
            // one accepts is accepted by the other too.
            throw new NotSupportedException();
        }
        #endregion interface methord
    }
}
