/*
 * Wraps one fieldbus module and passes nearly every call straight through to it, adding change
 * notifications and a cached EtherCAT state that views can bind to. A derived type calls Inject
 * with the module. After that, Module backs the identity properties, the SDO read and write
 * overloads and the process image accessors. Each of these dereferences Module, so it throws
 * NullReferenceException if used before Inject. Inject also reads the slave's state into
 * SlaveState and hooks two handlers: one follows slave replacement on the module, the other
 * follows State on the current slave. Both end in Update_SlaveState, whose setter raises the
 * notifications for the online, offline and state flags computed from SlaveState.
 */
using System;
using System.ComponentModel;
using System.Text;
using RennoLix.KINGSTAR.AppCore;
using ks = RennoLix.KINGSTAR.Base;
using tb = RennoLix.KINGSTAR.Base.Class;


namespace RennoLix.KINGSTAR.TuningCore
{
/// <summary>
/// Base model over one fieldbus module: forwards identity, SDO access and process image calls to
/// the injected module, and tracks the slave's EtherCAT state.
/// </summary>
public abstract class ModuleModel : PropertyChangedBase, IModuleModel
    {
        /// <summary>
        /// Set only through the Module property, so every change passes its equality check and
        /// raises its notifications.
        /// </summary>
        private tb.IModule _module;
        /// <summary>
        /// Cached slave state; it holds the enum's default value until Inject runs and afterwards
        /// changes only through the SlaveState setter.
        /// </summary>
        private ks.EthercatState _slaveState;
        /// <summary>
        /// The slave that Slave_PropertyChanged is currently attached to, kept apart from
        /// Module.Slave so the old slave can still be detached when the module reports a new one.
        /// </summary>
        private tb.ISlave _slave;

        /// <summary>
        /// Each derived model reports which kind of module it wraps.
        /// </summary>
        public abstract ks.ModuleType Type { get; }

        /// <summary>
        /// Leaves Module null; the derived type must call Inject before any forwarding member is
        /// used.
        /// </summary>
        protected ModuleModel() { }
        
        /// <summary>
        /// The setter is private, so Inject is the only way to change the wrapped module.
        /// </summary>
        public tb.IModule Module
        {
            get { return _module; }
            // Swapping the module changes every identity value, so each derived property is
            // announced; an equal module raises nothing.
            private set
            {
                // object.Equals accepts null on either side and otherwise uses the module's own
                // Equals, so a distinct instance that compares equal also counts as unchanged.
                if (Equals(_module, value))
                    return;

                _module = value;
                // The names raised are those of properties that read through Module; the state
                // flags are not among them, because they come from SlaveState, which Inject
                // updates separately.
                RaisePropertyChanged("Simulation");
                RaisePropertyChanged("Alias");
                RaisePropertyChanged("PhysAddress");
                RaisePropertyChanged("AliasAddress");
                RaisePropertyChanged("Index");
                RaisePropertyChanged("IndexAlias");
                RaisePropertyChanged("Name");
                RaisePropertyChanged("ProductCode");
                RaisePropertyChanged("RevisionNumber");
                RaisePropertyChanged("SerialNumber");
                RaisePropertyChanged("SlotId");
                RaisePropertyChanged("VendorId");
                RaisePropertyChanged("SlaveId");
                RaisePropertyChanged("ExplicitId");
                RaisePropertyChanged("Slave");
                RaisePropertyChanged("Module");
            }

        }

        /// <summary>
        /// Module is never null after this call; the lines after the assignment dereference it, so
        /// passing null throws.
        /// </summary>
        protected void Inject(tb.IModule module)
        {
            // This assignment raises the identity notifications when a different module arrives.
            Module = module;

            // The unsubscribe runs after Module was already set to the new module, so it detaches
            // from the new one, not the previous.
            if (Module != null)
            {
                Module.PropertyChanged -= ModuleSettings_PropertyChanged;
                // Module.Slave can be null for a module without a slave, so the slave unsubscribe
                // is guarded.
                if (Module.Slave != null)
                    Module.Slave.PropertyChanged -= Slave_PropertyChanged;
            }

            // Same instance as the earlier assignment, so the setter stops at its equality check
            // and raises nothing a second time.
            Module = module;

            // A module without a slave is treated as Op, so it counts as online.
            SlaveState = Module.Slave == null ? ks.EthercatState.ecatOP : Module.Slave.State;

            // Subscribe after the state is read so the first Slave or State change is the only one
            // that updates SlaveState.
            Module.PropertyChanged += ModuleSettings_PropertyChanged;
            // Remembered so ModuleSettings_PropertyChanged can detach from this exact instance if
            // the module later reports a different slave.
            _slave = Module.Slave;
            if (_slave != null)
                _slave.PropertyChanged += Slave_PropertyChanged;
        }

        /// <summary>
        /// Reacts only to the module's Slave property; every other module property name is ignored
        /// here.
        /// </summary>
        private void ModuleSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A new slave reference also means a new state, so the state is re-read.
            if (e.PropertyName == "Slave")
            {
                // Detaching uses the stored reference, because Module.Slave is read below to
                // obtain the replacement.
                if (_slave != null)
                    _slave.PropertyChanged -= Slave_PropertyChanged;
                _slave = Module.Slave;
                if (_slave != null)
                    _slave.PropertyChanged += Slave_PropertyChanged;
                // With a null replacement, Update_SlaveState sets ecatOP, so the module counts as
                // online and as Op.
                Update_SlaveState();
            }
        }

        /// <summary>
        /// Only State changes matter here; other slave properties do not affect SlaveState.
        /// </summary>
        private void Slave_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "State")
                Update_SlaveState();
        }

        #region etherCat state reports

        /// <summary>
        /// The On/Off and state flags below are computed from this value, so their change
        /// notifications are raised here rather than in their getters.
        /// </summary>
        public ks.EthercatState SlaveState
        {
            get { return _slaveState; }
            // Private, so only Inject and Update_SlaveState change the state.
            private set
            {
                // An equal state returns early, so a repeated State event with the same value
                // raises none of the flag notifications.
                if (_slaveState == value)
                    return;
                _slaveState = value;
                RaisePropertyChanged("IsOnline");
                RaisePropertyChanged("IsOffline");
                RaisePropertyChanged("IsPreOpSafeOpOp");
                RaisePropertyChanged("IsOp");
                RaisePropertyChanged("IsBootOp");


                

                RaisePropertyChanged("SlaveState");
            }
        }

        /// <summary>
        /// A module without a slave is treated as Op; it is only reached from change handlers that
        /// report a slave or its state.
        /// </summary>
        private void Update_SlaveState()
        {
            // Example: a slave in ecatSafeOP gives IsOnline and IsPreOpSafeOpOp true and IsOp and
            // IsBootOp false; a removed slave gives ecatOP, which makes all four true.
            SlaveState = Module.Slave == null ? ks.EthercatState.ecatOP : Module.Slave.State;
        }


        public bool Simulation
        {
            // From here on, each identity getter reads Module on every access instead of caching,
            // so values track the module, while notifications come only from the Module setter or
            // from Alias.
            get { return Module.Simulation; }
        }


        /// <summary>
        /// Init and Boot count as offline; PreOp, SafeOp and Op count as online.
        /// </summary>
        public bool IsOnline
        {
            get
            {
                // Example: ecatBoot gives false here, so IsOffline is true even though IsBootOp is
                // true for the same state.
                return (SlaveState == ks.EthercatState.ecatOP ||
                        SlaveState == ks.EthercatState.ecatSafeOP ||
                        SlaveState == ks.EthercatState.ecatPreOP);
            }
        }

        public bool IsOffline
        {
            // Always the exact complement of IsOnline, which is why SlaveState raises both
            // together.
            get { return !IsOnline; }
        }

        public bool IsPreOpSafeOpOp
        {
            get
            {
                // Tests the same three states as IsOnline, so the two always agree.
                return (SlaveState == ks.EthercatState.ecatOP ||
                        SlaveState == ks.EthercatState.ecatSafeOP ||
                        SlaveState == ks.EthercatState.ecatPreOP);
            }
        }

        public bool IsOp
        {
            // True only in ecatOP; a module without a slave also lands here through the null case
            // in Update_SlaveState.
            get { return (SlaveState == ks.EthercatState.ecatOP); }
        }

        /// <summary>
        /// Despite the name this is true in both Op and Boot.
        /// </summary>
        public bool IsBootOp
        {
            get
            {
                return (SlaveState == ks.EthercatState.ecatOP ||
                        SlaveState == ks.EthercatState.ecatBoot);
            }
        }

        protected override void RaisePropertyChanged(string propertyName)
        {
            // Every notification in this class, including those from the Module and SlaveState
            // setters, passes through this override, so a derived type can intercept them all
            // here.
            base.RaisePropertyChanged(propertyName);
        }

        #endregion

        /// <summary>
        /// Writing pushes the alias to the module; an unchanged value raises nothing.
        /// </summary>
        public int Alias
        {
            get { return Module.Alias; }
            set
            {
                // Compares through the getter, that is, against the module's current alias rather
                // than a cached value.
                if (Alias == value)
                    return;

                // The module is written before the notification, so a listener reading Alias in
                // its handler goes back to the module.
                Module.Alias = value;
                RaisePropertyChanged("Alias");
            }
        }

        public ushort PhysAddress
        {
            get { return Module.PhysAddress; }
        }

        public ushort AliasAddress
        {
            get { return Module.AliasAddress; }
        }

        public int Index { get { return Module.Index; } }

        public int IndexAlias
        {
            get { return Module.IndexAlias; }
        }

        public string Name { get { return Module.Name; } }

        public uint ProductCode
        {
            get { return Module.ProductCode; }
        }

        public uint RevisionNumber
        {
            get { return Module.RevisionNumber; }
        }

        public uint SerialNumber
        {
            get { return Module.SerialNumber; }
        }

        public int SlotId { get { return Module.SlotId; } }

        public uint VendorId { get { return Module.VendorId; } }

        /// <summary>
        /// -1 when the module has no slave.
        /// </summary>
        public int SlaveId
        {
            get { return Module.Slave == null ? -1 : Module.Slave.Index; }
        }

        public ushort ExplicitId { get { return Module.ExplicitId; } }

        public tb.ISlave Slave
        {
            get { return Module.Slave; }
        }



        public void UpdateConfiguration()
        {
            // Raises no notification, so properties that read through Module are not announced
            // again by this call.
            Module.UpdateConfiguration();
        }

        #region EtherCat

        public tb.IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, byte value)
        {
            // Each write overload returns the module's command object as it is; any waiting on it
            // or checking of its result is left to the caller.
            return Module.WriteSdoObject(index, subIndex, completeAccess, value);
        }

        public tb.IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, sbyte value)
        {
            return Module.WriteSdoObject(index, subIndex, completeAccess, value);

        }

        public tb.IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, ushort value)
        {
            return Module.WriteSdoObject(index, subIndex, completeAccess, value);
        }

        public tb.IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, short value)
        {
            return Module.WriteSdoObject(index, subIndex, completeAccess, value);
        }

        public tb.IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, uint value)
        {
            return Module.WriteSdoObject(index, subIndex, completeAccess, value);
        }

        public tb.IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, int value)
        {
            return Module.WriteSdoObject(index, subIndex, completeAccess, value);
        }

        public tb.IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, float value)
        {
            return Module.WriteSdoObject(index, subIndex, completeAccess, value);
        }

        public tb.IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, long value)
        {
            return Module.WriteSdoObject(index, subIndex, completeAccess, value);
        }

        public tb.IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, ulong value)
        {
            return Module.WriteSdoObject(index, subIndex, completeAccess, value);
        }

        public tb.IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, double value)
        {
            return Module.WriteSdoObject(index, subIndex, completeAccess, value);
        }

        public tb.IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, byte[] value)
        {
            return Module.WriteSdoObject(index, subIndex, completeAccess, value);
        }

        /// <summary>
        /// The encoding goes to the module together with the string, which turns the text into the
        /// bytes written.
        /// </summary>
        public tb.IKsCommand WriteSdoObject(ushort index, byte subIndex, bool completeAccess, string value, Encoding encoding)
        {
            return Module.WriteSdoObject(index, subIndex, completeAccess, value, encoding);
        }

        public tb.IKsCommand<byte> ReadSdoByte(ushort index, byte subIndex, bool completeAccess)
        {
            // Read overloads likewise return the module's command, typed by the value the entry is
            // read as.
            return Module.ReadSdoByte(index, subIndex, completeAccess);
        }

        public tb.IKsCommand<sbyte> ReadSdoSByte(ushort index, byte subIndex, bool completeAccess)
        {
            return Module.ReadSdoSByte(index, subIndex, completeAccess);
        }

        public tb.IKsCommand<ushort> ReadSdoUInt16(ushort index, byte subIndex, bool completeAccess)
        {
            return Module.ReadSdoUInt16(index, subIndex, completeAccess);
        }

        public tb.IKsCommand<short> ReadSdoInt16(ushort index, byte subIndex, bool completeAccess)
        {
            return Module.ReadSdoInt16(index, subIndex, completeAccess);
        }

        public tb.IKsCommand<uint> ReadSdoUInt32(ushort index, byte subIndex, bool completeAccess)
        {
            return Module.ReadSdoUInt32(index, subIndex, completeAccess);
        }

        public tb.IKsCommand<int> ReadSdoInt32(ushort index, byte subIndex, bool completeAccess)
        {
            return Module.ReadSdoInt32(index, subIndex, completeAccess);
        }

        public tb.IKsCommand<float> ReadSdoSingle(ushort index, byte subIndex, bool completeAccess)
        {
            return Module.ReadSdoSingle(index, subIndex, completeAccess);
        }

        public tb.IKsCommand<ulong> ReadSdoUInt64(ushort index, byte subIndex, bool completeAccess)
        {
            return Module.ReadSdoUInt64(index, subIndex, completeAccess);
        }

        public tb.IKsCommand<long> ReadSdoInt64(ushort index, byte subIndex, bool completeAccess)
        {
            return Module.ReadSdoInt64(index, subIndex, completeAccess);
        }

        public tb.IKsCommand<double> ReadSdoDouble(ushort index, byte subIndex, bool completeAccess)
        {
            return Module.ReadSdoDouble(index, subIndex, completeAccess);
        }

        /// <summary>
        /// The length argument is ignored; 64 bytes are always requested.
        /// </summary>
        public tb.IKsCommand<byte[]> ReadSdoBuffer(ushort index, byte subIndex, bool completeAccess, int length)
        {
            // Example: a call with length 4 and a call with length 200 both forward 64.
            return Module.ReadSdoBuffer(index, subIndex, completeAccess, 64);
        }

        /// <summary>
        /// The length argument is ignored; 64 is always passed as the string length.
        /// </summary>
        public tb.IKsCommand<string> ReadSdoString(ushort index, byte subIndex, bool completeAccess, Encoding encoding, int length)
        {
            // Example: a request for 16 characters still forwards 64, together with the caller's
            // encoding.
            return Module.ReadSdoString(index, subIndex, completeAccess, encoding, 64);
        }

        /// <summary>
        /// The bool overload takes a bit offset while the numeric overloads take byte offsets.
        /// </summary>
        public void WriteOutput(int bitOffset, bool value)
        {
            // No range check happens here; the offset reaches the module exactly as given.
            Module.WriteOutput(bitOffset, value);
        }

        public void WriteOutput(int byteOffset, byte value)
        {
            Module.WriteOutput(byteOffset, value);
        }

        public void WriteOutput(int byteOffset, sbyte value)
        {
            Module.WriteOutput(byteOffset, value);
        }

        public void WriteOutput(int byteOffset, ushort value)
        {
            Module.WriteOutput(byteOffset, value);
        }

        public void WriteOutput(int byteOffset, short value)
        {
            Module.WriteOutput(byteOffset, value);
        }

        public void WriteOutput(int byteOffset, uint value)
        {
            Module.WriteOutput(byteOffset, value);
        }

        public void WriteOutput(int byteOffset, int value)
        {
            Module.WriteOutput(byteOffset, value);
        }

        public void WriteOutput(int byteOffset, float value)
        {
            Module.WriteOutput(byteOffset, value);
        }

        public void WriteOutput(int byteOffset, ulong value)
        {
            Module.WriteOutput(byteOffset, value);
        }

        public void WriteOutput(int byteOffset, long value)
        {
            Module.WriteOutput(byteOffset, value);
        }

        public void WriteOutput(int byteOffset, double value)
        {
            Module.WriteOutput(byteOffset, value);
        }

        /// <summary>
        /// Output reads mirror the WriteOutput overloads, with a bit offset for bool and byte
        /// offsets for every other type.
        /// </summary>
        public bool ReadOutputBool(int bitOffset)
        {
            return Module.ReadOutputBool(bitOffset);
        }

        public byte ReadOutputByte(int byteOffset)
        {
            return Module.ReadOutputByte(byteOffset);
        }

        public sbyte ReadOutputSByte(int byteOffset)
        {
            return Module.ReadOutputSByte(byteOffset);
        }

        public ushort ReadOutputUInt16(int byteOffset)
        {
            return Module.ReadOutputUInt16(byteOffset);
        }

        public short ReadOutputInt16(int byteOffset)
        {
            return Module.ReadOutputInt16(byteOffset);
        }

        public uint ReadOutputUInt32(int byteOffset)
        {
            return Module.ReadOutputUInt32(byteOffset);
        }

        public int ReadOutputInt32(int byteOffset)
        {
            return Module.ReadOutputInt32(byteOffset);
        }

        public float ReadOutputSingle(int byteOffset)
        {
            return Module.ReadOutputSingle(byteOffset);
        }

        public ulong ReadOutputUInt64(int byteOffset)
        {
            return Module.ReadOutputUInt64(byteOffset);
        }

        public long ReadOutputInt64(int byteOffset)
        {
            return Module.ReadOutputInt64(byteOffset);
        }

        public double ReadOutputDouble(int byteOffset)
        {
            return Module.ReadOutputDouble(byteOffset);
        }

        /// <summary>
        /// ForceInput writes into the input image, which the device normally supplies.
        /// </summary>
        public void ForceInput(int bitOffset, bool value)
        {
            // As with WriteOutput, the bool overload takes a bit offset and the other overloads
            // take byte offsets.
            Module.ForceInput(bitOffset, value);
        }

        public void ForceInput(int byteOffset, ushort value)
        {
            Module.ForceInput(byteOffset, value);
        }

        public void ForceInput(int byteOffset, byte value)
        {
            Module.ForceInput(byteOffset, value);
        }

        public void ForceInput(int byteOffset, sbyte value)
        {
            Module.ForceInput(byteOffset, value);
        }

        public void ForceInput(int byteOffset, short value)
        {
            Module.ForceInput(byteOffset, value);
        }

        public void ForceInput(int byteOffset, uint value)
        {
            Module.ForceInput(byteOffset, value);
        }

        public void ForceInput(int byteOffset, int value)
        {
            Module.ForceInput(byteOffset, value);
        }

        public void ForceInput(int byteOffset, float value)
        {
            Module.ForceInput(byteOffset, value);
        }

        public void ForceInput(int byteOffset, ulong value)
        {
            Module.ForceInput(byteOffset, value);
        }

        public void ForceInput(int byteOffset, long value)
        {
            Module.ForceInput(byteOffset, value);
        }

        public void ForceInput(int byteOffset, double value)
        {
            Module.ForceInput(byteOffset, value);
        }

        /// <summary>
        /// Input reads follow the same offset convention, with a bit offset for bool and byte
        /// offsets for the rest.
        /// </summary>
        public bool ReadInputBool(int bitOffset)
        {
            return Module.ReadInputBool(bitOffset);
        }

        public byte ReadInputByte(int byteOffset)
        {
            return Module.ReadInputByte(byteOffset);
        }

        public sbyte ReadInputSByte(int byteOffset)
        {
            return Module.ReadInputSByte(byteOffset);
        }

        public ushort ReadInputUInt16(int byteOffset)
        {
            return Module.ReadInputUInt16(byteOffset);
        }

        public short ReadInputInt16(int byteOffset)
        {
            return Module.ReadInputInt16(byteOffset);
        }

        public uint ReadInputUInt32(int byteOffset)
        {
            return Module.ReadInputUInt32(byteOffset);
        }

        public int ReadInputInt32(int byteOffset)
        {
            return Module.ReadInputInt32(byteOffset);
        }

        public float ReadInputSingle(int byteOffset)
        {
            return Module.ReadInputSingle(byteOffset);
        }

        public ulong ReadInputUInt64(int byteOffset)
        {
            return Module.ReadInputUInt64(byteOffset);
        }

        public long ReadInputInt64(int byteOffset)
        {
            return Module.ReadInputInt64(byteOffset);
        }

        public double ReadInputDouble(int byteOffset)
        {
            return Module.ReadInputDouble(byteOffset);
        }

        #endregion
    }
}
