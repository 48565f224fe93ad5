using System.IO;
using System.Xml.Serialization;

namespace AlraVia.Orca.P2PDelivery.Utilities.Serialization
{
    /// <summary>
    /// XML text of an object, for trace output.
    /// </summary>
    public static class XmlSerialization<T>
    {
        public static string Serialize(T value)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(T)).Serialize(writer, value);
                return writer.ToString();
            }
        }
    }
}
