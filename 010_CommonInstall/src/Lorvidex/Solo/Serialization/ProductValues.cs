/*
 * XML record of the licensed product's name and version. Each is written as its own child element.
 */
#region Using Directives

using System;
using System.Xml.Serialization;

#endregion

namespace Lorvidex.Solo.Serialization
{
	[Serializable]
	[System.Runtime.InteropServices.ComVisible(false)]
	public sealed class ProductValues
	{
		[XmlElement]
		[System.Runtime.InteropServices.ComVisible(false)]
		public string Name
		{
			[System.Runtime.InteropServices.ComVisible(false)]
			get
			{
				return m_name;
			}
			[System.Runtime.InteropServices.ComVisible(false)]
			set
			{
				m_name = value;
			}
		}
		private string m_name;

		[XmlElement]
		[System.Runtime.InteropServices.ComVisible(false)]
		public string Version
		{
			[System.Runtime.InteropServices.ComVisible(false)]
			get
			{
				return m_version;
			}
			[System.Runtime.InteropServices.ComVisible(false)]
			set
			{
				m_version = value;
			}
		}
		private string m_version;

		/// <summary>
		/// XmlSerializer needs this parameterless constructor to create the object while reading.
		/// </summary>
		public ProductValues()
		{
		}
	}
}
