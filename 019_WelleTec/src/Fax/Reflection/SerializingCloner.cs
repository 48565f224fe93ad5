/*
 * Deep-copies an object by XML-serializing it into memory and deserializing it with the same
 * serializer, so only what XmlSerializer writes survives; the extra-types overload takes its
 * serializer from XmlSerializerCache.
 */
using System.IO;
using System.Xml.Serialization;
using Fax.Storage;

namespace Fax.Reflection
{
    public static class SerializingCloner
    {
        public static T Clone<T>(T source)
        {
            return Clone(source, new XmlSerializer(source.GetType()));
        }

        public static T Clone<T>(T source, System.Type[] extraTypes)
        {
            return Clone(source, XmlSerializerCache.Default.GetSerializer(source.GetType(), extraTypes));
        }

        public static T Clone<T>(T source, XmlSerializer serializer)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                serializer.Serialize(ms, source);
                // Rewinds the stream so deserialization reads from the start.
                ms.Seek(0, SeekOrigin.Begin);

                return (T)serializer.Deserialize(ms);
            }
        }
    }
}
