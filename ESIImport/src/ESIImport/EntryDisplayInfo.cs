/*
 * Pairs a supported entry with its translated display name, an optional description and an
 * optional documentation path. The info button is shown only when there is a description.
 */
using ESIParser ;

namespace ESIImport
{
    public class EntryDisplayInfo
    {
        public EntryDisplayInfo(KSSupportedEntry entry, string description = null, string docPath = null)
        {
            this.Entry       = entry;
            // Name can be set later, so this translation is only the starting text.
            this.Name        = entry.ToTranslation();
            this.Description = description;
            this.DocPath     = docPath;
        }

        public KSSupportedEntry Entry { get; }
        public string           Name { get; set; }
        public string           Description { get; }
        public string           DocPath { get; }

        public bool IsInfoButtonVisible => !string.IsNullOrEmpty(this.Description);
    }
}
