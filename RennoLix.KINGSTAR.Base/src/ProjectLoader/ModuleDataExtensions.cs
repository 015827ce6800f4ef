using System.IO;
using System.Xml.Serialization;

namespace RennoLix.KINGSTAR.ProjectLoader
{
    public static class ModuleDataExtensions
    {
        /// <summary>
        /// A deep copy made through the same XML form the project file saves, so the copy shares
        /// no lists or commands with the original.
        /// </summary>
        public static T Copy<T>(this T data) where T : ModuleData
        {
            var serializer = new XmlSerializer(typeof(T));
            using (var stream = new MemoryStream())
            {
                serializer.Serialize(stream, data);
                stream.Position = 0;
                return (T)serializer.Deserialize(stream);
            }
        }
    }
}
