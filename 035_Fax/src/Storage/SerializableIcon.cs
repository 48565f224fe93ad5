using System;
using System.Drawing;
using System.IO;
using System.Xml.Serialization;

namespace Fax.Storage
{
	/// <summary>
	/// An icon that serializes as its .ico bytes (<see cref="ResourceData"/>).
	/// </summary>
	[Serializable]
	public class SerializableIcon
	{
		[NonSerialized]
		private Icon data;

		/// <summary>The icon; null when there is none.</summary>
		[XmlIgnore]
		public Icon Data
		{
			get
			{
				if (data == null && ResourceData != null)
					data = new Icon(new MemoryStream(ResourceData));
				return data;
			}
			set
			{
				data = value;
				if (value == null)
				{
					ResourceData = null;
					return;
				}
				using (var stream = new MemoryStream())
				{
					value.Save(stream);
					ResourceData = stream.ToArray();
				}
			}
		}

		/// <summary>The icon as .ico file bytes; null when there is none.</summary>
		public byte[] ResourceData { get; set; }
	}
}
