/*
 * Writes any object to an XML file and reads one back from either XML text or a file path, using
 * XmlSerializer.
 */
using System.IO;
using System.Xml.Serialization;

namespace CommonUtility
{
    public static class XmlUtility
    {
        public static void SaveObjectToXmlFile(object data, string path)
        {
            using (var writer = new StreamWriter(path))
            {
                // Uses the runtime type, so a derived object is written with all its members. An
                // existing file is overwritten.
                new XmlSerializer(data.GetType()).Serialize(writer, data);
            }
        }

        /// <summary>xml is either XML text or the path of an XML file.</summary>
        public static T DeserializeToObject<T>(string xml)
        {
            // Text that starts with "<" after leading whitespace is parsed directly; anything else
            // is opened as a file path.
            using (TextReader reader = xml.TrimStart().StartsWith("<") ? new StringReader(xml) : new StreamReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
