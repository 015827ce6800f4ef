/*
 * Wraps single object-dictionary entries as typed objects for bytes, 16- and 32-bit integers,
 * floats, strings and raw buffers, each addressed by module, 16-bit index and 8-bit sub-index.
 * Every class repeats one pattern over the shared SdoObject state. Reads go through BaseReadAsync
 * or BaseReadSync and are cast to the class's type. Writes first put the value in newValue and
 * then call the base write. The typed Value property caches the last value read or synchronously
 * written, and raises a "Value" change notification only when the cached value actually changes.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Class
{
    /// <summary>
    /// The classes below repeat this layout, changing only the cast type and, for strings and
    /// buffers, the constructor.
    /// </summary>
    public class ByteSdoObject : SdoObject, IByteSdoObject
    {
        /// <summary>
        /// Cached copy of the entry. Callers can read it, but only reads and synchronous writes in
        /// this class change it, because the setter is private.
        /// </summary>
        public Byte Value
        {
            get { return (Byte)_value; }
            private set
            {
                // Comparing before assigning stops repeated reads of an unchanged value from
                // firing notifications. After construction, reading 5 twice raises one
                // notification; reading 5 then 7 raises two.
                if (value != (Byte)_value)
                {
                    _value = value;
                    OnPropertyChanged("Value");
                }
            }
        }

        /// <summary>
        /// Both the cached value and the value to be written start at zero of this type, so Value
        /// reads 0 until the first successful read or synchronous write.
        /// </summary>
        public ByteSdoObject(IModule commandedModule, UInt16 index, Byte subIndex) : base(commandedModule, index, subIndex)
        {
            _value = (Byte)0;
            newValue = (Byte)0;
        }

        /// <summary>
        /// The awaited base result is cast to Byte and stored through the setter, which may notify.
        /// The same value is returned, since an assignment expression yields the assigned value.
        /// </summary>
        public async Task<Byte> ReadAsync()
        {
            return Value = (Byte)(await BaseReadAsync());
        }

        /// <summary>
        /// Blocking variant: the result is taken from readValue only after BaseReadSync returns. If
        /// the base read throws, the exception propagates and Value keeps its old contents.
        /// </summary>
        public Byte ReadSync()
        {
			try {
				BaseReadSync();
				return Value = (Byte)readValue;
			} catch (Exception e) {
				throw (e);
			}
		}

        /// <summary>
        /// newValue must be set before the base WriteAsync runs, since that call takes no argument.
        /// The task is returned without being awaited, and this path never updates Value, even
        /// after the task completes.
        /// </summary>
        public Task WriteAsync(Byte value)
        {
            newValue = value;
			try {
				return WriteAsync();
			} catch (Exception e) {
				throw (e);
			}
		}

        public void WriteSync(Byte value)
        {
            newValue = value;
			try {
				WriteSync();
				// Value is updated only once the base WriteSync has returned. If it throws, the
				// cache keeps the previous value while newValue already holds the value that
				// failed to write.
				Value = (Byte)newValue;
			} catch (Exception e) {
				throw (e);
			}
		}
    }

    public class SByteSdoObject : SdoObject, ISByteSdoObject
    {
        public SByte Value
        {
            get { return (SByte)_value; }
            private set
            {
                if (value != (SByte)_value)
                {
                    _value = value;
                    OnPropertyChanged("Value");
                }
            }
        }

        public SByteSdoObject(IModule commandedModule, UInt16 index, Byte subIndex) : base(commandedModule, index, subIndex)
        {
            _value = (SByte)0;
            newValue = (SByte)0;
        }

        public async Task<SByte> ReadAsync()
        {
			return Value = (SByte)(await BaseReadAsync());
		}

        public SByte ReadSync()
        {
			try {
				BaseReadSync();
				return Value = (SByte)readValue;
			} catch (Exception e) {
				throw (e);
			}
		}

        public Task WriteAsync(SByte value)
        {
			newValue = value;
			try {
				return WriteAsync();
			} catch (Exception e) {
				throw (e);
			}
		}

        public void WriteSync(SByte value)
        {
			newValue = value;
			try {
				WriteSync();
				Value = (SByte)newValue;
			} catch (Exception e) {
				throw (e);
			}
		}
    }

    public class UInt16SdoObject : SdoObject, IUInt16SdoObject
    {
        public UInt16 Value
        {
            get { return (UInt16)_value; }
            private set
            {
                if (value != (UInt16)_value)
                {
                    _value = value;
                    OnPropertyChanged("Value");
                }
            }
        }

        public UInt16SdoObject(IModule commandedModule, UInt16 index, Byte subIndex) : base(commandedModule, index, subIndex)
        {
            _value = (UInt16)0;
            newValue = (UInt16)0;
        }

        public async Task<UInt16> ReadAsync()
        {
			return Value = (UInt16)(await BaseReadAsync());
		}

        public UInt16 ReadSync()
        {
			try {
				BaseReadSync();
				return Value = (UInt16)readValue;
			} catch (Exception e) {
				throw (e);
			}
		}

        public Task WriteAsync(UInt16 value)
        {
			newValue = value;
			try {
				return WriteAsync();
			} catch (Exception e) {
				throw (e);
			}
		}

        public void WriteSync(UInt16 value)
        {
			newValue = value;
			try {
				WriteSync();
				Value = (UInt16)newValue;
			} catch (Exception e) {
				throw (e);
			}
		}
    }

    public class Int16SdoObject : SdoObject, IInt16SdoObject
    {
        public Int16 Value
        {
            get { return (Int16)_value; }
            private set
            {
                if (value != (Int16)_value)
                {
                    _value = value;
                    OnPropertyChanged("Value");
                }
            }
        }

        public Int16SdoObject(IModule commandedModule, UInt16 index, Byte subIndex) : base(commandedModule, index, subIndex)
        {
            _value = (Int16)0;
            newValue = (Int16)0;
        }

        public async Task<Int16> ReadAsync()
        {
			return Value = (Int16)(await BaseReadAsync());
		}

        public Int16 ReadSync()
        {
			try {
				BaseReadSync();
				return Value = (Int16)readValue;
			} catch (Exception e) {
				throw (e);
			}
		}

		public Task WriteAsync(Int16 value)
        {
			newValue = value;
			try {
				return WriteAsync();
			} catch (Exception e) {
				throw (e);
			}
		}

        public void WriteSync(Int16 value)
        {
			newValue = value;
			try {
				WriteSync();
				Value = (Int16)newValue;
			} catch (Exception e) {
				throw (e);
			}
		}
    }

    public class UInt32SdoObject : SdoObject, IUInt32SdoObject
    {
        public UInt32 Value
        {
            get { return (UInt32)_value; }
            private set
            {
                if (value != (UInt32)_value)
                {
                    _value = value;
                    OnPropertyChanged("Value");
                }
            }
        }

        public UInt32SdoObject(IModule commandedModule, UInt16 index, Byte subIndex) : base(commandedModule, index, subIndex)
        {
            _value = (UInt32)0;
            newValue = (UInt32)0;
        }

        public async Task<UInt32> ReadAsync()
        {
			return Value = (UInt32)(await BaseReadAsync());
		}

        public UInt32 ReadSync()
        {
			try {
				BaseReadSync();
				return Value = (UInt32)readValue;
			} catch (Exception e) {
				throw (e);
			}
		}

        public Task WriteAsync(UInt32 value)
        {
			newValue = value;
			try {
				return WriteAsync();
			} catch (Exception e) {
				throw (e);
			}
		}

        public void WriteSync(UInt32 value)
        {
			newValue = value;
			try {
				WriteSync();
				Value = (UInt32)newValue;
			} catch (Exception e) {
				throw (e);
			}
		}
    }

    public class Int32SdoObject : SdoObject, IInt32SdoObject
    {
        public Int32 Value
        {
            get { return (Int32)_value; }
            private set
            {
                if (value != (Int32)_value)
                {
                    _value = value;
                    OnPropertyChanged("Value");
                }
            }
        }

        public Int32SdoObject(IModule commandedModule, UInt16 index, Byte subIndex) : base(commandedModule, index, subIndex)
        {
            _value = (Int32)0;
            newValue = (Int32)0;
        }

        public async Task<Int32> ReadAsync()
        {
			return Value = (Int32)(await BaseReadAsync());
		}

        public Int32 ReadSync()
        {
			try {
				BaseReadSync();
				return Value = (Int32)readValue;
			} catch (Exception e) {
				throw (e);
			}
		}

        public Task WriteAsync(Int32 value)
        {
			newValue = value;
			try {
				return WriteAsync();
			} catch (Exception e) {
				throw (e);
			}
		}

        public void WriteSync(Int32 value)
        {
			newValue = value;
			try {
				WriteSync();
				Value = (Int32)newValue;
			} catch (Exception e) {
				throw (e);
			}
		}
    }

    public class SingleSdoObject : SdoObject, ISingleSdoObject
    {
        public Single Value
        {
            get { return (Single)_value; }
            private set
            {
                // NaN compares unequal to everything, including itself, so every read of NaN
                // raises a notification even when NaN is already cached.
                if (value != (Single)_value)
                {
                    _value = value;
                    OnPropertyChanged("Value");
                }
            }
        }

        public SingleSdoObject(IModule commandedModule, UInt16 index, Byte subIndex) : base(commandedModule, index, subIndex)
        {
            _value = (Single)0.0f;
            newValue = (Single)0.0f;
        }

        public async Task<Single> ReadAsync()
        {
			return Value = (Single)(await BaseReadAsync());
		}

        public Single ReadSync()
        {
			try {
				BaseReadSync();
				return Value = (Single)readValue;
			} catch (Exception e) {
				throw (e);
			}
		}

        public Task WriteAsync(Single value)
        {
			newValue = value;
			try {
				return WriteAsync();
			} catch (Exception e) {
				throw (e);
			}
		}

        public void WriteSync(Single value)
        {
			newValue = value;
			try {
				WriteSync();
				Value = (Single)newValue;
			} catch (Exception e) {
				throw (e);
			}
		}
    }

    public class StringSdoObject : SdoObject, IStringSdoObject
    {
        public String Value
        {
            get { return (String)_value; }
            private set
            {
                // String != compares contents, so reading identical text into a new string
                // instance raises no notification.
                if (value != (String)_value)
                {
                    _value = value;
                    OnPropertyChanged("Value");
                }
            }
        }

        /// <summary>
        /// Besides index and sub-index, a string entry takes a fixed length and an encoding, stored
        /// in objectLength and encode; Value starts as an empty string.
        /// </summary>
        public StringSdoObject(IModule commandedModule, UInt16 index, Byte subIndex, Int32 length, Encoding encoding) : base(commandedModule, index, subIndex)
        {
            _value = "";
            newValue = "";
            encode = encoding;
            objectLength = length;
        }

        public async Task<String> ReadAsync()
        {
			return Value = (String)(await BaseReadAsync());
		}

        public String ReadSync()
        {
			try {
				BaseReadSync();
				return Value = (String)readValue;
			} catch (Exception e) {
				throw (e);
			}
		}

        public Task WriteAsync(String value)
        {
			newValue = value;
			try {
				return WriteAsync();
			} catch (Exception e) {
				throw (e);
			}
		}

        public void WriteSync(String value)
        {
			newValue = value;
			try {
				WriteSync();
				Value = (String)newValue;
			} catch (Exception e) {
				throw (e);
			}
		}
    }

    public class BufferSdoObject : SdoObject, IBufferSdoObject
    {
        public Byte[] Value
        {
            get { return (Byte[])_value; }
            private set
            {
                // For arrays, != compares references, not contents. Every read that yields a new
                // array raises a notification even when its bytes match, while changing bytes
                // inside the cached array raises none.
                if (value != (Byte[])_value)
                {
                    _value = value;
                    OnPropertyChanged("Value");
                }
            }
        }

        public BufferSdoObject(IModule commandedModule, UInt16 index, Byte subIndex, Int32 length) : base(commandedModule, index, subIndex)
        {
            // The cache starts as a zeroed array of the given length; for example, length 4 gives
            // {0,0,0,0}. A negative length makes the array creation throw during construction.
            _value = new Byte[length];
            newValue = "";
            objectLength = length;
        }

        public async Task<Byte[]> ReadAsync()
        {
			return Value = (Byte[])(await BaseReadAsync());
		}

        public Byte[] ReadSync()
        {
			try {
				BaseReadSync();
				return Value = (Byte[])readValue;
			} catch (Exception e) {
				throw (e);
			}
		}

        public Task WriteAsync(Byte[] value)
        {
			newValue = value;
			try {
				return WriteAsync();
			} catch (Exception e) {
				throw (e);
			}
		}

        public void WriteSync(Byte[] value)
        {
			newValue = value;
			try {
				WriteSync();
				Value = (Byte[])newValue;
			} catch (Exception e) {
				throw (e);
			}
		}
    }
}
