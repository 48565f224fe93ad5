using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace TaskWizard
{
	/// <summary>
	/// Settings of the wizard or of one task: read from an XML file by a <see cref="TaskSettingsFactory"/>
	/// and overlaid with the command line by <see cref="Parse"/>.
	/// </summary>
	[ComVisible(false)]
	public abstract class TaskSettings
	{
		/// <summary>
		/// The key under which the settings are kept in a <see cref="TaskSettingsDictionary"/>.
		/// </summary>
		[XmlIgnore, Browsable(false)]
		public virtual string Key
		{
			get { return GetType().FullName; }
		}

		public virtual void Parse(string[] args)
		{
		}

		/// <summary>
		/// Called after the settings have been read by a factory.
		/// </summary>
		protected virtual void OnLoaded(TaskSettingsFactory factory)
		{
		}

		internal void NotifyLoaded(TaskSettingsFactory factory)
		{
			OnLoaded(factory);
		}
	}

	/// <summary>
	/// Task settings by key. Written to XML as one Task element per entry naming its type.
	/// </summary>
	[ComVisible(false)]
	public class TaskSettingsDictionary : Dictionary<string, TaskSettings>, IXmlSerializable
	{
		public void Parse(string[] args)
		{
			foreach (TaskSettings settings in Values)
				settings.Parse(args);
		}

		XmlSchema IXmlSerializable.GetSchema()
		{
			return null;
		}

		void IXmlSerializable.ReadXml(XmlReader reader)
		{
			bool empty = reader.IsEmptyElement;
			reader.ReadStartElement();
			if (empty)
				return;
			while (reader.MoveToContent() == XmlNodeType.Element)
			{
				Type type = Type.GetType(reader.GetAttribute("type"), true);
				reader.ReadStartElement("Task");
				TaskSettings settings = (TaskSettings)new XmlSerializer(type).Deserialize(reader);
				reader.ReadEndElement();
				this[settings.Key] = settings;
			}
			reader.ReadEndElement();
		}

		void IXmlSerializable.WriteXml(XmlWriter writer)
		{
			foreach (TaskSettings settings in Values)
			{
				writer.WriteStartElement("Task");
				writer.WriteAttributeString("type", settings.GetType().AssemblyQualifiedName);
				new XmlSerializer(settings.GetType()).Serialize(writer, settings);
				writer.WriteEndElement();
			}
		}
	}

	/// <summary>
	/// Creates, loads and saves <see cref="TaskSettings"/>.
	/// </summary>
	[ComVisible(false)]
	public abstract class TaskSettingsFactory
	{
		public TaskSettings Create(Type type)
		{
			return (TaskSettings)Activator.CreateInstance(type, true);
		}

		public T Create<T>() where T : TaskSettings
		{
			return (T)Create(typeof(T));
		}

		public TaskSettings Load(Type type)
		{
			TaskSettings settings = OnLoad(type);
			settings.NotifyLoaded(this);
			return settings;
		}

		public T Load<T>() where T : TaskSettings
		{
			return (T)Load(typeof(T));
		}

		public void Save(TaskSettings settings)
		{
			OnSave(settings);
		}

		protected abstract TaskSettings OnLoad(Type type);

		protected abstract void OnSave(TaskSettings settings);
	}

	/// <summary>
	/// Reads and writes settings as an XML file named by <see cref="URI"/>.
	/// </summary>
	[ComVisible(false)]
	public class TaskSettingsXmlFactory : TaskSettingsFactory
	{
		public string URI { get; set; }

		protected override TaskSettings OnLoad(Type type)
		{
			using (XmlReader reader = XmlReader.Create(URI))
				return (TaskSettings)new XmlSerializer(type).Deserialize(reader);
		}

		protected override void OnSave(TaskSettings settings)
		{
			using (XmlWriter writer = XmlWriter.Create(URI, new XmlWriterSettings { Indent = true }))
				new XmlSerializer(settings.GetType()).Serialize(writer, settings);
		}
	}
}
