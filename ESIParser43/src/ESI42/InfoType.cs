using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml.Serialization;
using ESIParser;

namespace ESI42
{
    /// <summary>
    /// Info section of a device: features, electrical data, controller sizes, execution units,
    /// ports, mailbox, state machine and identification settings. The sections that hold only
    /// values are the model's own classes.
    /// </summary>
    [Serializable]
    public class InfoType
    {
        public DeviceFeature DeviceFeature { get; set; }

        public Electrical Electrical { get; set; }

        public EtherCATController EtherCATController { get; set; }

        [XmlElement(IsNullable = true)]
        public ObservableCollection<ExecutionUnit> ExecutionUnit { get; set; }

        [DefaultValue(0)]
        public uint IdentificationAdo { get; set; }

        public bool IdentificationReg134 { get; set; }

        public InfoTypeMailbox Mailbox { get; set; }

        [XmlElement(IsNullable = true)]
        public ObservableCollection<Port> Port { get; set; }

        public InfoTypeStateMachine StateMachine { get; set; }

        public string StationAliasSupported { get; set; }

        public VendorSpecificType VendorSpecific { get; set; }
    }

    /// <summary>
    /// The state machine section of a device's info: its start behaviour and its timeouts.
    /// </summary>
    [Serializable]
    public class InfoTypeStateMachine
    {
        public InfoTypeStateMachineBehavior Behavior { get; set; }

        public StateMachineTimeout Timeout { get; set; }
    }
}
