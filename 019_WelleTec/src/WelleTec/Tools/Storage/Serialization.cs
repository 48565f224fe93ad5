/*
 * Wraps XmlSerializer for writing objects to and reading them from streams or files, with generic
 * overloads that cast the result to the requested type, and makes deep copies by a round trip
 * through BinaryFormatter in memory.
 */
#region Using Directives

using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;

#endregion


namespace WelleTec.Tools.Storage
{
	/// <summary>
	/// Helpers for XML serialization and deep copies of objects.
	/// </summary>
	public class Serialization
	{
		public static void XmlSerialize(object obj, Stream stream)
		{
			// Uses the runtime type of obj, not the declared type, so a null obj throws before
			// anything is written.
			XmlSerializer serializer = new XmlSerializer(obj.GetType());
			serializer.Serialize(stream, obj);
		}

		public static void XmlSerialize(object obj, string strFileName)
		{
			// FileMode.Create replaces any existing file of that name.
			using (FileStream stream = new FileStream(strFileName, FileMode.Create))
			{
				XmlSerialize(obj, stream);
			}
		}

		public static object XmlDeserialize(Type type, Stream stream)
		{
			XmlSerializer serializer = new XmlSerializer(type);
			return serializer.Deserialize(stream);
		}

		public static object XmlDeserialize(Type type, string strFileName)
		{
			using (FileStream stream = new FileStream(strFileName, FileMode.Open, FileAccess.Read))
			{
				return XmlDeserialize(type, stream);
			}
		}

		public static void XmlDeserialize<T>(out T obj, Stream stream)
		{
			obj = (T)XmlDeserialize(typeof(T), stream);
		}

		public static void XmlDeserialize<T>(out T obj, string filename)
		{
			obj = (T)XmlDeserialize(typeof(T), filename);
		}

		public static T XmlDeserialize<T>(Stream stream)
		{
			return (T)XmlDeserialize(typeof(T), stream);
		}

		public static T XmlDeserialize<T>(string filename)
		{
			return (T)XmlDeserialize(typeof(T), filename);
		}

		public static object Clone(object original)
		{
			// Every object in the graph must be marked serializable, or Serialize throws.
			IFormatter formatter = new BinaryFormatter();
			using (Stream stream = new MemoryStream())
			{
				formatter.Serialize(stream, original);
				// The stream must be rewound to its start after writing, or Deserialize would read
				// from the end and fail.
				stream.Seek(0, SeekOrigin.Begin);
				return formatter.Deserialize(stream);
			}
		}

		public Serialization()
		{
		}
	} // end class
}
