using System;
using System.IO;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using System.Xml.Schema;

namespace WelleTec.Tools
{
    public class Serialization
    {
        /// <summary>
        /// Serialize an object to an XML stream
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="stream"></param>
        public static void XmlSerialize(object obj, Stream stream)
        {
            //Create our own instance of the Serializer, and pass it the type
            XmlSerializer xs = new XmlSerializer(obj.GetType());
            xs.Serialize(stream, obj);
        }

        /// <summary>
        /// Serialize an object into an XML file
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="strFileName"></param>
        public static void XmlSerialize(object obj, string strFileName)
        {
            // FileMode.Create overwrites any existing file of that name.
            using (FileStream fs = new FileStream(strFileName, FileMode.Create))
            {
                Serialization.XmlSerialize(obj, fs);
            }
        }

        /// <summary>
        /// De-serializes an XML stream into an object
        /// </summary>
        /// <param name="type">Type of object to deserialize</param>
        /// <param name="stream">XML stream</param>
        /// <returns>Object instance data</returns>
        public static object XmlDeserialize(Type type, Stream stream)
        {
            //Create our own instance of the Serializer, and give it the type to deserialize
            XmlSerializer xs = new XmlSerializer(type);
            return xs.Deserialize(stream);
        }

        /// <summary>
        /// De-serializes an XML file into an object
        /// </summary>
        /// <param name="type">Type of object to deserialize</param>
        /// <param name="strFileName"></param>
        /// <returns>Object instance data</returns>
        public static object XmlDeserialize(Type type, string strFileName)
        {
            // FileMode.Open throws if the file does not exist.
            using (FileStream fs = new FileStream(strFileName, FileMode.Open, FileAccess.Read))
            {
                return Serialization.XmlDeserialize(type, fs);
            }
        }

        /// <summary>
        /// De-serializes an XML stream into an object
        /// </summary>
        /// <typeparam name="T">Object type</typeparam>
        /// <param name="obj"></param>
        /// <param name="stream">XML stream</param>
        public static void XmlDeserialize<T>(out T obj, Stream stream)
        {
            // The cast throws InvalidCastException if the deserialized object is not a T.
            obj = (T)XmlDeserialize(typeof(T), stream);
        }

        /// <summary>
        /// De-serializes an XML file into an object
        /// </summary>
        /// <typeparam name="T">Object type</typeparam>
        /// <param name="obj"></param>
        /// <param name="filename"></param>
        public static void XmlDeserialize<T>(out T obj, string filename)
        {
            obj = (T)XmlDeserialize(typeof(T), filename);
        }

        /// <summary>
        /// De-serializes an XML stream into an object
        /// </summary>
        /// <typeparam name="T">Object type</typeparam>
        /// <param name="stream">XML stream</param>
        /// <returns>Object instance data</returns>
        public static T XmlDeserialize<T>(Stream stream)
        {
            return (T)XmlDeserialize(typeof(T), stream);
        }

        /// <summary>
        /// De-serializes an XML file into an object
        /// </summary>
        /// <typeparam name="T">Object type</typeparam>
        /// <param name="filename"></param>
        /// <returns>Object instance data</returns>
        public static T XmlDeserialize<T>(string filename)
        {
            return (T)XmlDeserialize(typeof(T), filename);
        }

        /// <summary>
        /// Does a deep copy on the object
        /// </summary>
        /// <param name="original">The original object</param>
        /// <returns>A new object, that contain a copy of the original's data</returns>
        public static object Clone(object original)
        {
            IFormatter formatter = new BinaryFormatter();
            using (Stream stream = new MemoryStream())
            {
                formatter.Serialize(stream, original);
                // Rewinds so Deserialize reads from the first byte written rather than the end of
                // the stream.
                stream.Seek(0, SeekOrigin.Begin);
                return formatter.Deserialize(stream);
            }
        }
    } // class Serialization
} // namespace WelleTec.Tools
