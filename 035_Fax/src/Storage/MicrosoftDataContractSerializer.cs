using System;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;

namespace Fax.Storage
{
	/// <summary>
	/// <see cref="ISerialize"/> over the framework's <see cref="DataContractSerializer"/>, as XML text.
	/// Without a type argument the type given to the constructor is used, or else the runtime type.
	/// </summary>
	public class MicrosoftDataContractSerializer : ISerialize
	{
		private readonly Type defaultType;

		public MicrosoftDataContractSerializer(Type defaultType = null)
		{
			this.defaultType = defaultType;
		}

		public string Serialize(object instance, Type type = null)
		{
			var serializer = new DataContractSerializer(type ?? defaultType ?? instance.GetType());
			using (var writer = new StringWriter())
			{
				using (var xmlWriter = XmlWriter.Create(writer, new XmlWriterSettings { Indent = true }))
				{
					serializer.WriteObject(xmlWriter, instance);
				}
				return writer.ToString();
			}
		}

		public T Deserialize<T>(string data, Type type = null, params Type[] knownTypes)
		{
			var serializer = new DataContractSerializer(type ?? defaultType ?? typeof(T), knownTypes);
			using (var reader = XmlReader.Create(new StringReader(data)))
			{
				return (T)serializer.ReadObject(reader);
			}
		}

		public T Clone<T>(T original, Type type = null)
		{
			return Deserialize<T>(Serialize(original, type ?? (defaultType == null ? typeof(T) : null)), type);
		}
	}
}
