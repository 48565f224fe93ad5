/*
 * Holds one product license as XML. The license type is an attribute, and the other data are child
 * elements whose Order values 0 to 8 fix their sequence: notes, creation date, organization,
 * activation string, SUID, product, expiration date, features and EULA. The constructor gives a
 * fresh instance a far-future expiration date and two empty collections. A license that never sets
 * those members therefore reads as "no expiry" with no notes or features, not as null.
 * ExpirationDate is a public field, while the others are properties over private fields.
 */
#region Using Directives

using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml.Serialization;

#endregion

namespace Lorvidex.Solo.Serialization
{
	[Serializable]
	[System.Runtime.InteropServices.ComVisible(false)]
	public sealed class ProductLicense
	{
		private LicenseType m_type;
		private Collection<string> m_notes;
		private DateTime m_creationDate;
		private string m_orginization;
		private string m_activationString;
		private string m_suid;
		private ProductValues m_product;
		private Collection<Feature> m_features;
		private string m_eula;
		/// <summary>
		/// Type is written as an XML attribute on the license element, so it takes no part in the
		/// element ordering.
		/// </summary>
		[XmlAttribute]
		[System.Runtime.InteropServices.ComVisible(false)]
		public LicenseType Type
		{
			[System.Runtime.InteropServices.ComVisible(false)]
			get
			{
				return m_type;
			}
			[System.Runtime.InteropServices.ComVisible(false)]
			set
			{
				m_type = value;
			}
		}
		/// <summary>
		/// Each note becomes its own repeated "Note" element with no wrapper. XmlSerializer
		/// requires that once one element member gives an Order, every element member does, so a
		/// new element needs an Order value too.
		/// </summary>
		[XmlElement(ElementName = "Note", Order=0)]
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
		[XmlElement(ElementName="CreationDate", Order=1)]
		[System.Runtime.InteropServices.ComVisible(false)]
		public DateTime CreationDate
		{
			[System.Runtime.InteropServices.ComVisible(false)]
			get
			{
				return m_creationDate;
			}
			[System.Runtime.InteropServices.ComVisible(false)]
			set
			{
				m_creationDate = value;
			}
		}
		[XmlElement(ElementName = "Organization", Order=2)]
		[System.Runtime.InteropServices.ComVisible(false)]
		public string Organization
		{
			[System.Runtime.InteropServices.ComVisible(false)]
			get
			{
				return m_orginization;
			}
			[System.Runtime.InteropServices.ComVisible(false)]
			set
			{
				m_orginization = value;
			}
		}
		[XmlElement(ElementName="ActivationString", Order=3)]
		[System.Runtime.InteropServices.ComVisible(false)]
		public string ActivationString
		{
			[System.Runtime.InteropServices.ComVisible(false)]
			get
			{
				return m_activationString;
			}
			[System.Runtime.InteropServices.ComVisible(false)]
			set
			{
				m_activationString = value;
			}
		}
		[XmlElement(ElementName = "SUID", Order=4)]
		[System.Runtime.InteropServices.ComVisible(false)]
		public string Suid
		{
			[System.Runtime.InteropServices.ComVisible(false)]
			get
			{
				return m_suid;
			}
			[System.Runtime.InteropServices.ComVisible(false)]
			set
			{
				m_suid = value;
			}
		}
		[XmlElement(ElementName="Product", Order=5)]
		[System.Runtime.InteropServices.ComVisible(false)]
		public ProductValues Product
		{
			[System.Runtime.InteropServices.ComVisible(false)]
			get
			{
				return m_product;
			}
			[System.Runtime.InteropServices.ComVisible(false)]
			set
			{
				m_product = value;
			}
		}
		/// <summary>
		/// DefaultValue gives the "never expires" value. When writing, XmlSerializer leaves this
		/// element out if the field equals that default.
		/// </summary>
		[XmlElement(ElementName = "ExpirationDate", Order=6), DefaultValue(typeof(DateTime), "9999-12-31T23:59:59.9999999Z")]
		[System.Runtime.InteropServices.ComVisible(false)]
		public DateTime ExpirationDate;
		/// <summary>
		/// XmlArray writes the features inside one "Features" container element, with one child
		/// element per Feature.
		/// </summary>
		[XmlArray(ElementName="Features", Order=7)]
		[System.Runtime.InteropServices.ComVisible(false)]
		public Collection<Feature> Features
		{
			[System.Runtime.InteropServices.ComVisible(false)]
			get
			{
				return m_features;
			}
			[System.Runtime.InteropServices.ComVisible(false)]
			set
			{
				m_features = value;
			}
		}
		/// <summary>
		/// The EULA text is the last element, so a new member would need an Order after 8 to follow
		/// it.
		/// </summary>
		[XmlElement(ElementName="EULA", Order=8)]
		[System.Runtime.InteropServices.ComVisible(false)]
		public string Eula
		{
			[System.Runtime.InteropServices.ComVisible(false)]
			get
			{
				return m_eula;
			}
			[System.Runtime.InteropServices.ComVisible(false)]
			set
			{
				m_eula = value;
			}
		}
		public ProductLicense()
		{
			// This is from a recent ClearQuest:
			//   CQ00563893: Should we keep allowing segmenting
			//               date that greater than 12/31/2038 11:59:59PM ? Create a new feature type
			//               "DateTime" to handle date format. Fix the segmentation problem with license
			//				 incremental serialization. Fix the trace issues with license serialization.
			// Basically we had a license a bug in the serializer and were writing dates past 2038 in the
			// xml files that couldn't be read by the serializer to resolve the error. Setting this to max
			// date simulates backwards compatibility
			ExpirationDate = DateTime.MaxValue.ToUniversalTime();
			// Both collections are created at once so that code can add notes and features to a
			// new license without a null check.
			m_notes = new Collection<string>();
			m_features = new Collection<Feature>();
		}
	}
}
