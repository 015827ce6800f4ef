/*
 * Two read-only records of an interrupt-attach event are defined here, one line-based and one
 * message-based, each a MonitorEvent subclass whose properties have internal setters. The public
 * constructors zero the payload; the internal constructor hands an existing MonitorEvent to the
 * base constructor and leaves this type's own properties at their defaults until assembly code
 * sets them. ToString starts from the base text, then adds one indented line of details. Both
 * types decode SlotNumber through ConvertSlot and SlotToString into a "bus;function;device"
 * location. The IST thread ID is printed only when the event Version is 1001 or higher.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace RennoLix.RTX64.Monitor
{
    /// <summary>
    /// Monitor Event Data Attach Interrupt (Line Based)
    /// </summary>
    public class MonitorEventAttachInterruptLineBased : MonitorEvent
    {
        /// <summary>
        /// Handle
        /// </summary>
        public UInt64 Handle
        {
            get;
            // The setter is internal, so only code inside this assembly can fill the record;
            // outside callers can only read it. The other properties follow the same pattern.
            internal set;
        }

        /// <summary>
        /// Stack Size
        /// </summary>
        public UInt32 StackSize
        {
            get;
            internal set;
        }

        /// <summary>
        /// IST Function Address
        /// </summary>
        public UInt64 ISTFunctionAddress
        {
            get;
            internal set;
        }

        /// <summary>
        /// Context
        /// </summary>
        public UInt64 Context
        {
            get;
            internal set;
        }

        /// <summary>
        /// IST Thread Priority
        /// </summary>
        public UInt32 ISTThreadPriority
        {
            get;
            internal set;
        }

        /// <summary>
        /// Interface Type
        /// </summary>
        public INTERFACE_TYPE InterfaceType
        {
            get;
            internal set;
        }

        /// <summary>
        /// Bus Number
        /// </summary>
        public UInt32 BusNumber
        {
            get;
            internal set;
        }

        /// <summary>
        /// Slot Number
        /// </summary>
        public UInt32 SlotNumber
        {
            get;
            internal set;
        }

        /// <summary>
        /// Interrupt Level
        /// </summary>
        public UInt32 BusInterruptLevel
        {
            get;
            internal set;
        }

        /// <summary>
        /// Interrupt Vector
        /// </summary>
        public UInt32 BusInterruptVector
        {
            get;
            internal set;
        }

        /// <summary>
        /// Shared
        /// </summary>
        public Boolean Shared
        {
            get;
            internal set;
        }

        /// <summary>
        /// Interrupt Mode
        /// </summary>
        public Int32 InterruptMode
        {
            get;
            internal set;
        }

        /// <summary>
        /// ISR Function Address
        /// </summary>
        public UInt64 ISRFunctionAddress
        {
            get;
            internal set;
        }

        /// <summary>
        /// Processor Affinity Mask
        /// </summary>
        public UInt64 ProcessorAffinityMask
        {
            get;
            internal set;
        }

        /// <summary>
        /// IST Thread ID
        /// </summary>
        public Int32 ISTThreadID
        {
            get;
            internal set;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public MonitorEventAttachInterruptLineBased()
            : base()
        {
            // StackSize is not assigned here and keeps the default 0; InterfaceType starts at
            // Internal rather than at InterfaceTypeUndefined.
            Handle = 0;
            ISTFunctionAddress = 0;
            Context = 0;
            ISTThreadPriority = 0;
            InterfaceType = INTERFACE_TYPE.Internal;
            BusNumber = 0;
            SlotNumber = 0;
            BusInterruptLevel = 0;
            BusInterruptVector = 0;
            Shared = false;
            InterruptMode = 0;
            ISRFunctionAddress = 0;
            ProcessorAffinityMask = 0;
            ISTThreadID = 0;
        }

        /// <summary>
        /// Construct from origin
        /// </summary>
        /// <param name="origin">Origin</param>
        internal MonitorEventAttachInterruptLineBased(MonitorEvent origin)
            : base(origin)
        {
        }

        
        /// <summary>
        /// Builds the location text from ConvertSlot's array in the order bus, function, device.
        /// For example, BusNumber 3 and SlotNumber 0x4A000000 give "3;10;2".
        /// </summary>
        private string SlotToString()
        {
            uint[] slotParts = ConvertSlot();
            StringBuilder stringBuilder = new StringBuilder();

            stringBuilder.AppendFormat("{0};{1};{2}",
                slotParts[(int)SlotPart.Bus],
                slotParts[(int)SlotPart.Function],
                slotParts[(int)SlotPart.Device]
                );
            return stringBuilder.ToString();
        }

        private UInt32[] ConvertSlot()
        {
            // The array is indexed by casting SlotPart members to int, so those members must have
            // the values 0 to 2 or the writes below throw IndexOutOfRangeException.
            UInt32[] resultArray = new UInt32[3]
            {
               0,
               0,
               0
            };

            // Device is taken from the top 3 bits (mask 0xe0000000, shift 29), which gives 0 to 7.
            // Function is taken from the next 5 bits (mask 0x1f000000, shift 24), which gives 0 to
            // 31. The low 24 bits are ignored. For 0x4A000000: (0x40000000 >> 29) = 2 and
            // (0x0A000000 >> 24) = 10.
            resultArray[(int)SlotPart.Device] = (0xe0000000 & SlotNumber) >> 0x1D;
            resultArray[(int)SlotPart.Function] = (0x1f000000 & SlotNumber) >> 0x18;
            // The bus part does not come from SlotNumber; it is copied from the separate BusNumber
            // property.
            resultArray[(int)SlotPart.Bus] = BusNumber;

            return resultArray;
        }

        /// <summary>
        /// Convert to string
        /// </summary>
        /// <returns>String</returns>
        public override String ToString()
        {
            // The base text comes first, and AppendLine then puts this event's details on their
            // own line, indented by two spaces.
            StringBuilder stringBuilder = new StringBuilder(base.ToString());

            stringBuilder.AppendLine();
            // In this type Handle is printed in decimal, while the two addresses go through
            // FormatHexAddress.
            stringBuilder.AppendFormat("  Handle: {0}, IST Function Address: {1}, Context: {2}, ",
                Handle,
                MonitorEvent.FormatHexAddress(ISTFunctionAddress),
                MonitorEvent.FormatHexAddress(Context)
                );

            // Events with a Version below 1001 skip this field entirely, so the output goes
            // straight from Context to IST Thread Priority. For example, Version 1000 omits the
            // thread ID, and 1001 includes it.
            if (this.Version >= 1001)
            {
                stringBuilder.AppendFormat("IST Thread ID: {0}, ",
                    ISTThreadID
                    );
            }
            stringBuilder.AppendFormat("IST Thread Priority: {0}, Type: ",
                ISTThreadPriority
                );

            // Each listed INTERFACE_TYPE member is mapped to a fixed label, and Isa and Eisa print
            // as upper-case "ISA" and "EISA". Any value outside these cases, such as an integer
            // cast to the enum, falls to the default and prints "Unknown".
            switch (InterfaceType)
            {
                case INTERFACE_TYPE.InterfaceTypeUndefined: stringBuilder.Append("InterfaceTypeUndefined"); break;
                case INTERFACE_TYPE.Internal: stringBuilder.Append("Internal"); break;
                case INTERFACE_TYPE.Isa: stringBuilder.Append("ISA"); break;
                case INTERFACE_TYPE.Eisa: stringBuilder.Append("EISA"); break;
                case INTERFACE_TYPE.MicroChannel: stringBuilder.Append("MicroChannel"); break;
                case INTERFACE_TYPE.TurboChannel: stringBuilder.Append("TurboChannel"); break;
                case INTERFACE_TYPE.PCIBus: stringBuilder.Append("PCIBus"); break;
                case INTERFACE_TYPE.VMEBus: stringBuilder.Append("VMEBus"); break;
                case INTERFACE_TYPE.NuBus: stringBuilder.Append("NuBus"); break;
                case INTERFACE_TYPE.PCMCIABus: stringBuilder.Append("PCMCIABus"); break;
                case INTERFACE_TYPE.CBus: stringBuilder.Append("CBus"); break;
                case INTERFACE_TYPE.MPIBus: stringBuilder.Append("MPIBus"); break;
                case INTERFACE_TYPE.MPSABus: stringBuilder.Append("MPSABus"); break;
                case INTERFACE_TYPE.ProcessorInternal: stringBuilder.Append("ProcessorInternal"); break;
                case INTERFACE_TYPE.InternalPowerBus: stringBuilder.Append("InternalPowerBus"); break;
                case INTERFACE_TYPE.PNPISABus: stringBuilder.Append("PNPISABus"); break;
                case INTERFACE_TYPE.MaximumInterfaceType: stringBuilder.Append("MaximumInterfaceType"); break;

                default: stringBuilder.Append("Unknown"); break;
            }

            // SlotToString supplies the location in "bus;function;device" form.
            stringBuilder.AppendFormat(", Location: {0}, ",
                SlotToString()
                );

            // Level, vector, mode and affinity mask are printed in decimal here; only the ISR
            // address is hex-formatted. StackSize does not appear in this type's output.
            stringBuilder.AppendFormat("Interrupt Level: {0}, Interrupt Vector: {1}, Shared: {2}, Interrupt Mode: {3}, ISR Function Address: {4} Processor Affinity Mask: {5}",
                BusInterruptLevel,
                BusInterruptVector,
                Shared,
                InterruptMode,
                MonitorEvent.FormatHexAddress(ISRFunctionAddress),
                ProcessorAffinityMask
                );

            return stringBuilder.ToString();
        }
    }


    /// <summary>
    /// Monitor Event Data Attach Interrupt (Message Based)
    /// </summary>
    public class MonitorEventAttachInterruptMessageBased : MonitorEvent
    {
        /// <summary>
        /// Handle
        /// </summary>
        public UInt64 Handle
        {
            get;
            internal set;
        }

        /// <summary>
        /// Prefer MSI
        /// </summary>
        public Boolean PreferMSI
        {
            get;
            internal set;
        }

        /// <summary>
        /// IST Function Address
        /// </summary>
        public UInt64 ISTFunctionAddress
        {
            get;
            internal set;
        }

        /// <summary>
        /// ISR Function Address
        /// </summary>
        public UInt64 ISRFunctionAddress
        {
            get;
            internal set;
        }

        /// <summary>
        /// Context
        /// </summary>
        public UInt64 Context
        {
            get;
            internal set;
        }

        /// <summary>
        /// Stack Size
        /// </summary>
        public UInt32 StackSize
        {
            get;
            internal set;
        }

        /// <summary>
        /// IST Thread Priority
        /// </summary>
        public UInt32 ISTThreadPriority
        {
            get;
            internal set;
        }

        /// <summary>
        /// Bus Number
        /// </summary>
        public UInt32 BusNumber
        {
            get;
            internal set;
        }

        /// <summary>
        /// Slot Number
        /// </summary>
        public UInt32 SlotNumber
        {
            get;
            internal set;
        }

        /// <summary>
        /// Processor Affinity Mask
        /// </summary>
        public UInt64 ProcAffinityMask
        {
            get;
            internal set;
        }

        /// <summary>
        /// IST Thread ID
        /// </summary>
        public Int32 ISTThreadID
        {
            get;
            internal set;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public MonitorEventAttachInterruptMessageBased()
            : base()
        {
            // PreferMSI, StackSize, ISTThreadPriority and SlotNumber are not assigned here and
            // keep their defaults of false and 0.
            Handle = 0;
            ISTFunctionAddress = 0;
            Context = 0;
            BusNumber = 0;
            ISRFunctionAddress = 0;
            ProcAffinityMask = 0;
            ISTThreadID = 0;
        }

        /// <summary>
        /// Construct from origin
        /// </summary>
        /// <param name="origin">Origin</param>
        internal MonitorEventAttachInterruptMessageBased(MonitorEvent origin)
            : base(origin)
        {
        }

        /// <summary>
        /// This works the same way as the line-based SlotToString: it produces
        /// "bus;function;device" from ConvertSlot.
        /// </summary>
        private string SlotToString()
        {
            uint[] slotParts = ConvertSlot();
            StringBuilder stringBuilder = new StringBuilder();

            stringBuilder.AppendFormat("{0};{1};{2}",
                slotParts[(int)SlotPart.Bus],
                slotParts[(int)SlotPart.Function],
                slotParts[(int)SlotPart.Device]
                );
            return stringBuilder.ToString();
        }

        /// <summary>
        /// The decoding is identical to the line-based type, and the same requirement applies that
        /// the SlotPart values fall within 0 to 2.
        /// </summary>
        private UInt32[] ConvertSlot()
        {
            UInt32[] resultArray = new UInt32[3]
            {
               0,
               0,
               0
            };

            // The same bit layout is used: the top 3 bits give the device and bits 24 to 28 give
            // the function. For example, SlotNumber 0xE1000000 gives device 7 and function 1.
            resultArray[(int)SlotPart.Device] = (0xe0000000 & SlotNumber) >> 0x1D;
            resultArray[(int)SlotPart.Function] = (0x1f000000 & SlotNumber) >> 0x18;
            resultArray[(int)SlotPart.Bus] = BusNumber;

            return resultArray;
        }

        /// <summary>
        /// Convert to string
        /// </summary>
        /// <returns>String</returns>
        public override String ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());

            stringBuilder.AppendLine();
            // Unlike the line-based type, Handle is formatted with FormatHexAddress here, and
            // StackSize is shown with a "bytes" suffix.
            stringBuilder.AppendFormat("  Handle: {0}, Prefer MSI: {1}, IST Function Address: {2}, Context: {3}, Stack Size: {4} bytes, ",
                MonitorEvent.FormatHexAddress(Handle),
                PreferMSI,
                MonitorEvent.FormatHexAddress(ISTFunctionAddress),
                MonitorEvent.FormatHexAddress(Context),
                StackSize
                );

            // The version gate matches the line-based type: the thread ID appears only for Version
            // 1001 and later.
            if (this.Version >= 1001)
            {
                stringBuilder.AppendFormat("IST Thread ID: {0}, ",
                    ISTThreadID
                    );
            }
            // The affinity mask uses the X format with a literal 0x prefix and no padding. A mask
            // of 5 prints as "0x5", and a mask of 0xFF prints as "0xFF".
            stringBuilder.AppendFormat("IST Thread Priority: {0}, Location: {1}, ISR Function Address: {2}, Processor Affinity Mask: 0x{3:X}",
                ISTThreadPriority,
                SlotToString(),
                MonitorEvent.FormatHexAddress(ISRFunctionAddress),
                ProcAffinityMask
                );

            // The result always holds at least two lines, the base text and this detail line,
            // because AppendLine ran before any field was added.
            return stringBuilder.ToString();
        }
    }
}
