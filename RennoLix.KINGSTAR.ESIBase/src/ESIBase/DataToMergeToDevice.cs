/*
 * Holds everything collected from slot modules before it is written to a device. Every collection
 * starts empty, so a part that is never filled merges as nothing.
 */
using ESIParser;
using System.Collections.Generic;

namespace ESIBase
{
    public class DataToMergeToDevice
    {
        public PdosFromModules PDOs { get; set; } = new PdosFromModules();

        public List<KSCoEInitCommand> Cmds { get; set; } = new List<KSCoEInitCommand>();

        public DictionaryItemsFromModules DictionaryItems { get; set; } = new DictionaryItemsFromModules();

        public List<KSSetting> SafetySettingsForIoDevice { get; set; } = new List<KSSetting>();
    }
}
