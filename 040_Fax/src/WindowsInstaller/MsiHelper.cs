using System;
using System.Collections.Generic;
using System.Linq;

namespace Fax.WindowsInstaller
{
	/// <summary>
	/// Installs, repairs, changes, removes and queries Windows Installer products through
	/// <see cref="MsiWrapper"/>. The product name passed to each call is used only in error messages
	/// and may be null. A failing call throws <see cref="MsiException"/>. Disposing restores the
	/// user interface settings this helper changed.
	/// </summary>
	public sealed class MsiHelper : IDisposable
	{
		/// <summary>The logging used for normal runs.</summary>
		public const MsiWrapper.LogMode StandardLogMode = MsiWrapper.LogMode.FatalExit | MsiWrapper.LogMode.Error | MsiWrapper.LogMode.Warning
			| MsiWrapper.LogMode.User | MsiWrapper.LogMode.Info | MsiWrapper.LogMode.ResolveSource | MsiWrapper.LogMode.OutOfDiskSpace
			| MsiWrapper.LogMode.ActionStart | MsiWrapper.LogMode.ActionData | MsiWrapper.LogMode.CommonData | MsiWrapper.LogMode.PropertyDump;

		/// <summary>The logging used for debug runs.</summary>
		public const MsiWrapper.LogMode VerboseLogMode = StandardLogMode | MsiWrapper.LogMode.Verbose;

		private readonly MsiProgressStatus progressStatus = new MsiProgressStatus();
		private MsiWrapper.UIHandler handler;
		private MsiWrapper.UILevel? previousLevel;
		private IntPtr? previousOwner;
		private MsiWrapper.UILevel level;
		private IntPtr owner;

		private MsiHelper()
		{
		}

		/// <summary>Gets a new helper; dispose it when done.</summary>
		public static MsiHelper Instance
		{
			get { return new MsiHelper(); }
		}

		/// <summary>Raised when a progress message changed <see cref="ProgressStatus"/>; needs <see cref="EventsEnabled"/>.</summary>
		public event EventHandler ProgressStatusChanged;

		/// <summary>The progress of the running installation.</summary>
		public MsiProgressStatus ProgressStatus
		{
			get { return progressStatus; }
		}

		/// <summary>The window that owns the installer's own user interface.</summary>
		public IntPtr UIOwner
		{
			get { return owner; }
			set
			{
				var previous = MsiWrapper.MsiSetInternalUIOwner(value);
				if (previousOwner == null) previousOwner = previous;
				owner = value;
			}
		}

		/// <summary>How much of its own user interface the installer shows.</summary>
		public MsiWrapper.UILevel UILevel
		{
			get { return level; }
			set
			{
				var previous = MsiWrapper.MsiSetInternalUILevel(value);
				if (previousLevel == null) previousLevel = previous;
				level = value;
			}
		}

		/// <summary>When true, the installer's progress messages update <see cref="ProgressStatus"/>.</summary>
		public bool EventsEnabled
		{
			get { return handler != null; }
			set
			{
				if (value == EventsEnabled) return;
				if (value)
				{
					handler = OnMessage;
					MsiWrapper.MsiSetExternalUI(handler, MsiWrapper.LogMode.Progress | MsiWrapper.LogMode.ActionStart | MsiWrapper.LogMode.ActionData, IntPtr.Zero);
				}
				else
				{
					MsiWrapper.MsiRestoreExternalUI();
					handler = null;
				}
			}
		}

		/// <summary>Gives <c> NAME="value" </c> for a command line of properties.</summary>
		public static string EasyProperty(string name, object value)
		{
			return string.Format(" {0}=\"{1}\" ", name, value);
		}

		/// <summary>Gives the ADDLOCAL property that installs <paramref name="features"/> locally.</summary>
		public static string EasyAddLocalProperty(IEnumerable<string> features)
		{
			return EasyProperty("ADDLOCAL", string.Join(",", features));
		}

		public void SetLogging(MsiWrapper.LogMode mode, string logFile, MsiWrapper.LogAttributes attributes = MsiWrapper.LogAttributes.None)
		{
			Check(MsiWrapper.MsiEnableLog(mode, logFile, attributes), null, "enable logging to '" + logFile + "' for");
		}

		public void InstallProduct(string productName, string packagePath, string properties)
		{
			Check(MsiWrapper.MsiInstallProduct(packagePath, properties), productName, "install");
		}

		public void ReinstallProduct(string productName, Guid productCode, MsiWrapper.ReinstallMode mode)
		{
			Check(MsiWrapper.MsiReinstallProduct(Format(productCode), mode), productName, "repair");
		}

		public void RemoveProduct(string productName, Guid productCode, string properties)
		{
			RemoveProduct(productName, Format(productCode), properties);
		}

		public void RemoveProduct(string productName, string productCode, string properties)
		{
			Check(MsiWrapper.MsiConfigureProductEx(productCode, (int)MsiWrapper.InstallLevel.Default, MsiWrapper.InstallState.Absent, properties), productName, "remove");
		}

		/// <summary>Installs <paramref name="featuresToInstall"/> locally and removes <paramref name="featuresToRemove"/>.</summary>
		public void ConfigureProductFeatures(string productName, Guid productCode, IEnumerable<string> featuresToInstall, IEnumerable<string> featuresToRemove, string properties)
		{
			if (featuresToInstall.Any()) properties += EasyAddLocalProperty(featuresToInstall);
			if (featuresToRemove.Any()) properties += EasyProperty("REMOVE", string.Join(",", featuresToRemove));
			Check(MsiWrapper.MsiConfigureProductEx(Format(productCode), (int)MsiWrapper.InstallLevel.Default, MsiWrapper.InstallState.Default, properties), productName, "change");
		}

		/// <summary>Lists the product codes installed under <paramref name="upgradeCode"/>.</summary>
		public Guid[] EnumRelatedProducts(string productName, Guid upgradeCode)
		{
			var result = new List<Guid>();
			for (int index = 0; ; index++)
			{
				string code;
				int error = MsiWrapper.MsiEnumRelatedProducts(Format(upgradeCode), index, out code);
				if (error == (int)MsiCommonExitCode.NoMoreItems)
					return result.ToArray();
				Check(error, productName, "list the related products of");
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
			Check(MsiWrapper.MsiGetProductInfo(Format(productCode), propertyName, out value), productName, "read " + propertyName + " of");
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
				Check(error, productName, "list the features of");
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
			EventsEnabled = false;
			if (previousLevel != null) MsiWrapper.MsiSetInternalUILevel(previousLevel.Value);
			if (previousOwner != null) MsiWrapper.MsiSetInternalUIOwner(previousOwner.Value);
		}

		/// <summary>
		/// Turns installer messages into progress events; returns 0 so the installer goes on with
		/// its own handling of each message.
		/// </summary>
		private int OnMessage(IntPtr context, uint messageType, string message)
		{
			EventArgs args = null;
			switch ((MsiWrapper.Message)(messageType & 0xFF000000))
			{
				case MsiWrapper.Message.Progress:
					args = MsiProgressEventArgs.ParseMessage(message);
					break;
				case MsiWrapper.Message.ActionStart:
					args = MsiActionStartEventArgs.ParseMessage(message);
					break;
				case MsiWrapper.Message.ActionData:
					args = new MsiActionDataEventArgs(message);
					break;
			}
			if (args != null && progressStatus.ProcessEvent(args))
			{
				var changed = ProgressStatusChanged;
				if (changed != null) changed(this, EventArgs.Empty);
			}
			return 0;
		}

		private static string Format(Guid code)
		{
			return code.ToString("B").ToUpperInvariant();
		}

		private static void Check(int error, string productName, string action)
		{
			if (error != (int)MsiCommonExitCode.Success)
				throw new MsiException(string.Format("Windows Installer was unable to {0} '{1}' (error {2}).", action, productName, error), error);
		}
	}
}
