/*
 * Outer XML wrapper for a license file. It holds any number of top-level "Note" elements and a
 * single "ProductLicense" element.
 */
#region Using Directives

using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

#endregion

namespace Lorvidex.Solo.Serialization
{
	[Serializable]
	[System.Runtime.InteropServices.ComVisible(false)]
	public sealed class ProductLicenses
	{
		private Collection<string> m_notes;
		private ProductLicense m_license;
		[XmlElement("Note")]
		[System.Runtime.InteropServices.ComVisible(false)]
		public Collection<string> Notes
		{
			[System.Runtime.InteropServices.ComVisible(false)]
			get
			{
				return m_notes;
			}
			[System.Runtime.InteropServices.ComVisible(false)]
			set
			{
				m_notes = value;
			}
		}
		[XmlElement("ProductLicense")]
		[System.Runtime.InteropServices.ComVisible(false)]
		public ProductLicense License
		{
			[System.Runtime.InteropServices.ComVisible(false)]
			get
			{
				return m_license;
			}
			[System.Runtime.InteropServices.ComVisible(false)]
			set
			{
				m_license = value;
			}
		}
		public ProductLicenses()
		{
			// The notes list starts empty. The license stays null until it is assigned or filled
			// in from XML.
			m_notes = new Collection<string>();
		}
	}
}
