/*
 * Holds one licensed feature as XML: its name, type name and status as attributes, and its value,
 * description and link as child elements. The feature's type is kept as a System.Type, which
 * XmlSerializer skips. It crosses to and from XML through the string property XmlFeatureType,
 * written as the "Type" attribute. When the XML is read back, a type name that cannot be resolved
 * becomes object instead of failing. The value stays raw text, and this class never converts it by
 * type.
 */
#region Using Directives

using System;
using System.Xml.Serialization;

#endregion

namespace Lorvidex.Solo.Serialization
{
	[Serializable]
	[System.Runtime.InteropServices.ComVisible(false)]
	public sealed class Feature
	{
		#region Name
		[XmlAttribute]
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
		#endregion

		#region FeatureType
		/// <summary>
		/// This property is excluded from XML. XmlFeatureType below carries the same information as
		/// a string.
		/// </summary>
		[XmlIgnore]
		[System.Runtime.InteropServices.ComVisible(false)]
		public System.Type FeatureType
		{
			[System.Runtime.InteropServices.ComVisible(false)]
			get
			{
				return m_featureType;
			}
			[System.Runtime.InteropServices.ComVisible(false)]
			set
			{
				m_featureType = value;
			}
		}
		private System.Type m_featureType;
		#endregion

		#region XmlFeatureType
		[XmlAttribute(AttributeName = "Type")]
		[System.Runtime.InteropServices.ComVisible(false)]
		public string XmlFeatureType
		{
			[System.Runtime.InteropServices.ComVisible(false)]
			get
			{
				// ToString on a Type gives its full name, for example "System.Int32". FeatureType
				// must therefore be set before serializing, or this getter fails.
				return FeatureType.ToString();
			}
			[System.Runtime.InteropServices.ComVisible(false)]
			set
			{
				System.Type tmpType = null;
				// Type.GetType is called with throwOnError false and ignoreCase true. A name like
				// "system.int32" resolves to Int32, while an unknown name such as "Foo.Bar"
				// returns null and falls back to object.
				if ((tmpType = System.Type.GetType(value, false, true)) == null)
				{
					m_featureType = typeof(object);
				}
				else
				{
					m_featureType = tmpType;
				}
			}
		}
		#endregion

		#region Status
		[XmlAttribute]
		[System.Runtime.InteropServices.ComVisible(false)]
		public StatusType Status
		{
			[System.Runtime.InteropServices.ComVisible(false)]
			get
			{
				return m_status;
			}
			[System.Runtime.InteropServices.ComVisible(false)]
			set
			{
				m_status = value;
			}
		}
		private StatusType m_status;
		#endregion

		#region Value
		/// <summary>
		/// The value is stored as plain text whatever FeatureType says; nothing here parses or
		/// checks it against the type.
		/// </summary>
		[XmlElement]
		[System.Runtime.InteropServices.ComVisible(false)]
		public string Value
		{
			[System.Runtime.InteropServices.ComVisible(false)]
			get
			{
				return m_value;
			}
			[System.Runtime.InteropServices.ComVisible(false)]
			set
			{
				m_value = value;
			}
		}
		private string m_value;
		#endregion

		#region Description
		[XmlElement]
		[System.Runtime.InteropServices.ComVisible(false)]
		public string Description
		{
			[System.Runtime.InteropServices.ComVisible(false)]
			get
			{
				return m_description;
			}
			[System.Runtime.InteropServices.ComVisible(false)]
			set
			{
				m_description = value;
			}
		}
		private string m_description;
		#endregion

		#region Url
		[XmlElement]
		[System.Runtime.InteropServices.ComVisible(false)]
		public string Url
		{
			[System.Runtime.InteropServices.ComVisible(false)]
			get
			{
				return m_url;
			}
			[System.Runtime.InteropServices.ComVisible(false)]
			set
			{
				m_url = value;
			}
		}
		private string m_url;

		#endregion

		/// <summary>
		/// XmlSerializer needs a public parameterless constructor to create instances while
		/// reading.
		/// </summary>
		public Feature()
		{
		}
	}
}
