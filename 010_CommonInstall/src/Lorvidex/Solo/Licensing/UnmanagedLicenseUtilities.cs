/*
 * Wraps one LicenseUtilities instance and hands each licensing query on to it. Setting ProductName
 * selects that instance through LicenseUtilities.GetInstance, so ProductName must be set before
 * the feature, date and license-file queries are called. Until then those queries throw a
 * LicensingException. RegisterProduct is the exception, since it goes straight to a static call.
 * GetProductFeatureNames copies its result into an array.
 */
namespace Lorvidex.Solo.Licensing
{
	#region Using Directives

	using System;
	using System.Linq;
	using System.Runtime.InteropServices;

	using Lorvidex.Solo.Licensing.Properties;

	#endregion

	/// <summary>
	/// This class will be used by PRODUCT to communicate with core binaries
	/// </summary>
	[ComVisible(true)]
	public class UnmanagedLicenseUtilities : IUnmanagedLicenseUtilities
	{
		[ComVisible(false)]
		public string ProductName
		{
			
			[ComVisible(false)]
			get 
			{ 
				// Before ProductName has been set, the getter returns null instead of throwing.
				// Otherwise it reports the name of the wrapped instance.
				return m_utilities == null ? null : m_utilities.ProductName; 
			}
			[ComVisible(false)]
			set
			{
				// This setter is the only place m_utilities is assigned. Setting a different name
				// replaces the wrapped instance with whatever GetInstance returns for that name.
				m_utilities = LicenseUtilities.GetInstance(value); 
			}
		}

		[ComVisible(false)]
		public string GetProductFeatureValue(string featureName, string productVersion)
		{
			// The same null guard opens each query method that uses m_utilities. It turns "no
			// product selected yet" into a LicensingException with a resource message.
			if (m_utilities == null)
			{
				throw new LicensingException(Resources.EXCEPTION_LICENSE_UTILITIES_OBJECT_NULL);
			}
			return m_utilities.GetProductFeatureValue(featureName, productVersion);
		}

		[ComVisible(false)]
		public int GetProductFeatureValueAsInt(string featureName, string productVersion)
		{
			if (m_utilities == null)
			{
				throw new LicensingException(Resources.EXCEPTION_LICENSE_UTILITIES_OBJECT_NULL);
			}
			return m_utilities.GetProductFeatureValueAsInt(featureName, productVersion);
		}

		[ComVisible(false)]
		public bool GetProductFeatureValueAsBool(string featureName, string productVersion)
		{
			if (m_utilities == null)
			{
				throw new LicensingException(Resources.EXCEPTION_LICENSE_UTILITIES_OBJECT_NULL);
			}
			return m_utilities.GetProductFeatureValueAsBool(featureName, productVersion);
		}

		[ComVisible(false)]
		public bool LicenseFileExists()
		{
			if (m_utilities == null)
			{
				throw new LicensingException(Resources.EXCEPTION_LICENSE_UTILITIES_OBJECT_NULL);
			}
			return m_utilities.LicenseFileExists();
		}

		[ComVisible(false)]
		public System.DateTime GetLicensedDate()
		{
			if (m_utilities == null)
			{
				throw new LicensingException(Resources.EXCEPTION_LICENSE_UTILITIES_OBJECT_NULL);
			}
			return m_utilities.GetLicensedDate();
		}

		[ComVisible(false)]
		public System.DateTime GetExpirationDate()
		{
			if (m_utilities == null)
			{
				throw new LicensingException(Resources.EXCEPTION_LICENSE_UTILITIES_OBJECT_NULL);
			}
			return m_utilities.GetExpirationDate();
		}

		[ComVisible(false)]
		public bool LicenseFileExpired()
		{
			if (m_utilities == null)
			{
				throw new LicensingException(Resources.EXCEPTION_LICENSE_UTILITIES_OBJECT_NULL);
			}
			return m_utilities.LicenseFileExpired();
		}

		[ComVisible(false)]
		public void RegisterProduct(string productName, string productVersion)
		{
			// This calls the static method, so it works whether or not ProductName is set, and it
			// leaves m_utilities untouched.
			LicenseUtilities.RegisterProduct(productName, productVersion);
		}

		[ComVisible(false)]
		public string[] GetProductFeatureNames(string productVersion)
		{
			// LINQ ToArray copies the returned feature names into a new string array.
			return m_utilities.GetProductFeatureNames(productVersion).ToArray();
		}
		/// <summary>
		/// This stays null until the ProductName setter runs.
		/// </summary>
		private LicenseUtilities m_utilities;
	}
}
