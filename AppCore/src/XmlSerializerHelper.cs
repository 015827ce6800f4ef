/*
 * Saves an object of type T to a file as XML, deleting any existing file first, and loads one
 * back. Loading must use the same T, since each XmlSerializer is built for typeof(T) and the
 * result is cast to T.
 */
using System.IO;
using System.Xml.Serialization;

namespace RennoLix.KINGSTAR.AppCore
{
    public class XmlSerializerHelper
    {
        public void Serialize<T>(T obj, string filePath)
        {
            if (File.Exists(filePath))
                File.Delete(filePath);

            var xmlSerializer = new XmlSerializer(typeof(T));
            using (var writer = new StreamWriter(filePath))
            {
                xmlSerializer.Serialize(writer, obj);
            }
        }

        public T Deserialize<T>(string filePath)
        {
            var xmlSerializer = new XmlSerializer(typeof(T));

            using (var reader = new StreamReader(filePath))
            {
                return (T) xmlSerializer.Deserialize(reader);
            }
        }
    }
}
