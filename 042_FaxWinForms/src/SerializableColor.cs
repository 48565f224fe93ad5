using System;
using System.Drawing;
using System.Xml.Serialization;

namespace Fax.Storage
{
	/// <summary>
	/// A colour that serializes as its ARGB value (<see cref="Argb"/>).
	/// </summary>
	[Serializable]
	public class SerializableColor
	{
		/// <summary>The colour.</summary>
		[XmlIgnore]
		public Color Data { get; set; }

		/// <summary>The colour as a 32-bit ARGB value.</summary>
		public int Argb
		{
			get { return Data.ToArgb(); }
			set { Data = Color.FromArgb(value); }
		}

		public static explicit operator Color(SerializableColor color)
		{
			return color.Data;
		}
	}
}
