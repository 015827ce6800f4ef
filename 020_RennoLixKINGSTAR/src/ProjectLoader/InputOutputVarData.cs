using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.ProjectLoader
{
    public class InputOutputVarData
    {
        /// <summary>
        /// Stored as XML elements because no XmlAttribute is applied, unlike the attributes on
        /// ModuleData.
        /// </summary>
        public string Name { get; set; }
        public IoDataType Type { get; set; }
        public int Offset { get; set; }
        public NumberFormat Format { get; set; }
    }
}
