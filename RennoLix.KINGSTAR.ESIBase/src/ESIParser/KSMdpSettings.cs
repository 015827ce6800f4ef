/*
 * Serializable settings holder made of a flag for fixing all slots, a list pinning slot ids to
 * module idents, and a list of target/settings module ident pairs.
 */
using System;
using System.Xml.Serialization;
using RennoLix.KINGSTAR.AppCore;

namespace ESIParser
{
    [Serializable]
    public class KSMdpSettings
    {
        [XmlAttribute]
        public bool AllSlotsAreFixed { get; set; }

        /// <summary>
        /// Both lists start empty, so callers and the XML reader can add items without a null
        /// check.
        /// </summary>
        public SmartCollection<FixedSlot> FixedSlots { get; set; } = new SmartCollection<FixedSlot>();
        
        public SmartCollection<ModuleSettingsOverride> ModuleSettingsOverrides { get; set; } = new SmartCollection<ModuleSettingsOverride>();
    }

    [Serializable]
    public class ModuleSettingsOverride
    {
        public uint TargetModuleIdent { get; set; }
        public uint SettingsModuleIdent { get; set; }
    }

    [Serializable]
    public class FixedSlot
    {
        public uint SlotId { get; set; }

        public uint ModuleIdent { get; set; }
    }
}
