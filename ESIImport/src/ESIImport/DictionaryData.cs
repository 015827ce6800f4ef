using System.Collections.Generic;
using System.Linq;
using ESIBase;
using ESIParser;

namespace ESIImport
{
    /// <summary>
    /// A device's object dictionary as the editors read it: its objects, and its data types by name.
    /// </summary>
    public class DictionaryData
    {
        public static readonly DictionaryData Empty = new DictionaryData(null);

        /// <summary>
        /// A null dictionary gives no objects and no types.
        /// </summary>
        public DictionaryData(DictionaryType dictionary)
        {
            Objects = (dictionary?.Objects?.Object).Get().ToList();
            TypeMappings = dictionary == null ? new Dictionary<string, DataTypeType>() : DictionaryUtils.GetTypeMappings(dictionary);
        }

        public IEnumerable<ObjectType> Objects { get; }

        public Dictionary<string, DataTypeType> TypeMappings { get; }
    }
}
