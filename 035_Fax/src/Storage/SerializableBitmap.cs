using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Xml.Serialization;

namespace Fax.Storage
{
	/// <summary>
	/// A bitmap that serializes as its PNG bytes (<see cref="ResourceData"/>).
	/// </summary>
	[Serializable]
	public class SerializableBitmap
	{
		[NonSerialized]
		private Bitmap data;

		/// <summary>The bitmap; null when there is none.</summary>
		[XmlIgnore]
		public Bitmap Data
		{
			get
			{
				if (data == null && ResourceData != null)
					data = new Bitmap(new MemoryStream(ResourceData));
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
					value.Save(stream, ImageFormat.Png);
					ResourceData = stream.ToArray();
				}
			}
		}

		/// <summary>The bitmap as PNG file bytes; null when there is none.</summary>
		public byte[] ResourceData { get; set; }
	}
}
