using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Fax.WindowsInstaller
{
	/// <summary>
	/// Queries installed Windows Installer products and features through <see cref="MsiWrapper"/>.
	/// The product name passed to each query is used only in error messages and may be null.
	/// </summary>
	public sealed class MsiHelper : IDisposable
	{
		private MsiHelper()
		{
		}

		/// <summary>Gets a new helper; dispose it when done.</summary>
		public static MsiHelper Instance
		{
			get { return new MsiHelper(); }
		}

		/// <summary>Lists the product codes installed under <paramref name="upgradeCode"/>.</summary>
		public IEnumerable<Guid> EnumRelatedProducts(string productName, Guid upgradeCode)
		{
			var result = new List<Guid>();
			for (int index = 0; ; index++)
			{
				string code;
				int error = MsiWrapper.MsiEnumRelatedProducts(Format(upgradeCode), index, out code);
				if (error == (int)MsiCommonExitCode.NoMoreItems)
					return result;
				Check(error, productName, "MsiEnumRelatedProducts");
				result.Add(new Guid(code));
			}
		}

		public MsiProductState QueryProductState(Guid productCode)
		{
			// INSTALLSTATE_UNKNOWN/ADVERTISED/ABSENT/DEFAULT have the values of NotInstalled,
			// Advertised, InstalledForAnotherUser and InstalledForCurrentUser.
			return (MsiProductState)(int)MsiWrapper.MsiQueryProductState(Format(productCode));
		}

		public string GetProductInfo(string productName, Guid productCode, string propertyName)
		{
			string value;
			Check(MsiWrapper.MsiGetProductInfo(Format(productCode), propertyName, out value), productName, "MsiGetProductInfo(" + propertyName + ")");
			return value;
		}

		/// <summary>Lists the features of a product; with <paramref name="childrenOnly"/> only those under <paramref name="parentFeature"/>.</summary>
		public string[] EnumFeatures(string productName, Guid productCode, bool childrenOnly, string parentFeature)
		{
			var result = new List<string>();
			for (int index = 0; ; index++)
			{
				string feature, parent;
				int error = MsiWrapper.MsiEnumFeatures(Format(productCode), index, out feature, out parent);
				if (error == (int)MsiCommonExitCode.NoMoreItems)
					return result.ToArray();
				Check(error, productName, "MsiEnumFeatures");
				if (!childrenOnly || parent == (parentFeature ?? string.Empty))
					result.Add(feature);
			}
		}

		public MsiFeatureState QueryFeatureState(Guid productCode, string feature)
		{
			switch (MsiWrapper.MsiQueryFeatureState(Format(productCode), feature))
			{
				case MsiWrapper.InstallState.Advertised: return MsiFeatureState.Advertised;
				case MsiWrapper.InstallState.Local: return MsiFeatureState.Local;
				case MsiWrapper.InstallState.Source: return MsiFeatureState.Source;
				case MsiWrapper.InstallState.Default: return MsiFeatureState.Default;
				default: return MsiFeatureState.Absent;
			}
		}

		public void Dispose()
		{
			// Holds no handles: every query opens and closes what it uses.
		}

		private static string Format(Guid code)
		{
			return code.ToString("B").ToUpperInvariant();
		}

		private static void Check(int error, string productName, string call)
		{
			if (error != (int)MsiCommonExitCode.Success)
				throw new Win32Exception(error, string.Format("{0} failed for product '{1}'.", call, productName));
		}
	}
}
