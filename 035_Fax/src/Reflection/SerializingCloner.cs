using System.IO;
using System.Xml.Serialization;
using Fax.Storage;

namespace Fax.Reflection
{
    /// <summary>
    /// Provides cloning by means of serializing objects using <b>XmlSerializer</b>. 
    /// </summary>
    /// <remarks>
    /// This implementation is <b>NOT</b> intended for high performance use, but it is very near
    /// auto-inherit and auto-support of conditional serialization aspects.
    /// </remarks>
    public static class SerializingCloner
    {
        /// <summary>
        /// Clones the specified source.
        /// </summary>
        /// <typeparam name="T">The type of the source.</typeparam>
        /// <param name="source">The source.</param>
        /// <returns>The new clone.</returns>
        public static T Clone<T>(T source)
        {
            // The serializer uses the runtime type, so a derived instance is cloned as its own
            // type. A null source throws on GetType.
            return Clone(source, new XmlSerializer(source.GetType()));
        }

        /// <summary>
        /// Clones the specified source using non-default types.
        /// </summary>
        /// <typeparam name="T">The type of the source.</typeparam>
        /// <param name="source">The source.</param>
        /// <param name="extraTypes">The types to add.</param>
        /// <returns>The new clone.</returns>
        public static T Clone<T>(T source, System.Type[] extraTypes)
        {
            // Serializers with extra types come from the shared cache rather than being built for
            // each call.
            return Clone(source, XmlSerializerCache.Default.GetSerializer(source.GetType(), extraTypes));
        }

        /// <summary>
        /// Clones the specified source using the specified serializer.
        /// </summary>
        /// <typeparam name="T">The type of the source.</typeparam>
        /// <param name="source">The source to clone.</param>
        /// <param name="serializer">The xml serializer.</param>
        /// <returns>The new clone.</returns>
        public static T Clone<T>(T source, XmlSerializer serializer)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // Only members XmlSerializer writes survive the round trip. Others get the values
                // the parameterless constructor leaves.
                serializer.Serialize(ms, source);
                // Rewinds so Deserialize reads the XML just written.
                ms.Seek(0, SeekOrigin.Begin);
                return (T)serializer.Deserialize(ms);
            }
        }
    }
}
