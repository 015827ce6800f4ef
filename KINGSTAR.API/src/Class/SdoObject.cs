/*
 * Reads and writes one CoE object through the module's typed SDO commands, picking the command by
 * the runtime type of a boxed value. A read switches on _value and returns the device's value
 * boxed; a write switches on newValue and waits until the command completes. Both paths run inside
 * Access, which records the outcome in LastError. The base class never assigns _value, newValue,
 * encode or objectLength, so a derived type must set them before the matching read or write. The
 * Sync methods block the caller on the async ones.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Class
{
    /// <summary>
    /// One CoE object of a module, read and written through the module's SDO commands. The typed objects of
    /// SDO.cs keep their value boxed in _value, whose type picks the read; a write sends newValue as its own
    /// type. LastError is the result of the last access.
    /// </summary>
    public abstract class SdoObject : ISdoObject, INotifyPropertyChanged
    {
        private readonly IModule _module;
        protected object _value;
        protected object newValue;
        protected object readValue;
        protected Encoding encode;
        protected int objectLength;

        protected SdoObject(IModule commandedModule, UInt16 index, Byte subIndex)
        {
            _module = commandedModule;
            Index = index;
            SubIndex = subIndex;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public KsError LastError { get; private set; }

        public ushort Index { get; private set; }

        public byte SubIndex { get; private set; }

        /// <summary>
        /// Awaits the typed command's value and returns it as object, so every switch arm below
        /// yields the same Task&lt;object&gt;.
        /// </summary>
        private static async Task<object> Box<T>(IKsCommand<T> command) => await command.GetValueAsync().ConfigureAwait(false);

        /// <summary>
        /// LastError becomes errNoError only on success; a KsException stores its Error and is
        /// rethrown, while any other exception leaves LastError as it was.
        /// </summary>
        private async Task<T> Access<T>(Func<Task<T>> access)
        {
            try
            {
                T result = await access().ConfigureAwait(false);
                LastError = KsError.errNoError;
                return result;
            }
            catch (KsException e)
            {
                LastError = e.Error;
                throw;
            }
        }

        protected Task<object> BaseReadAsync()
        {
            return Access(() =>
            {
                // Only the type of _value matters, not its contents; a null _value or an unlisted
                // type falls to the default arm and reads objectLength raw bytes.
                switch (_value)
                {
                    case byte _: return Box(_module.ReadSdoByte(Index, SubIndex, false));
                    case sbyte _: return Box(_module.ReadSdoSByte(Index, SubIndex, false));
                    case ushort _: return Box(_module.ReadSdoUInt16(Index, SubIndex, false));
                    case short _: return Box(_module.ReadSdoInt16(Index, SubIndex, false));
                    case uint _: return Box(_module.ReadSdoUInt32(Index, SubIndex, false));
                    case int _: return Box(_module.ReadSdoInt32(Index, SubIndex, false));
                    case float _: return Box(_module.ReadSdoSingle(Index, SubIndex, false));
                    case string _: return Box(_module.ReadSdoString(Index, SubIndex, false, encode, objectLength));
                    default: return Box(_module.ReadSdoBuffer(Index, SubIndex, false, objectLength));
                }
            });
        }

        protected void BaseReadSync()
        {
            // The result goes to readValue, not _value, so the type that picks the next read stays
            // unchanged.
            readValue = BaseReadAsync().GetAwaiter().GetResult();
        }

        protected Task WriteAsync()
        {
            return Access(async () =>
            {
                IKsCommand command;
                switch (newValue)
                {
                    case byte v: command = _module.WriteSdoObject(Index, SubIndex, false, v); break;
                    case sbyte v: command = _module.WriteSdoObject(Index, SubIndex, false, v); break;
                    case ushort v: command = _module.WriteSdoObject(Index, SubIndex, false, v); break;
                    case short v: command = _module.WriteSdoObject(Index, SubIndex, false, v); break;
                    case uint v: command = _module.WriteSdoObject(Index, SubIndex, false, v); break;
                    case int v: command = _module.WriteSdoObject(Index, SubIndex, false, v); break;
                    case float v: command = _module.WriteSdoObject(Index, SubIndex, false, v); break;
                    case string v: command = _module.WriteSdoObject(Index, SubIndex, false, v, encode); break;
                    // Any newValue type not listed above is cast to byte[]; a different type
                    // throws InvalidCastException here, which Access does not catch.
                    default: command = _module.WriteSdoObject(Index, SubIndex, false, (byte[])newValue); break;
                }
                // The write counts as done only when the command finishes, so a device refusal
                // surfaces here as a KsException.
                await command.WaitAsync().ConfigureAwait(false);
                // The true only gives Access a type argument; the returned Task hides it.
                return true;
            });
        }

        protected void WriteSync()
        {
            WriteAsync().GetAwaiter().GetResult();
        }
    }
}
