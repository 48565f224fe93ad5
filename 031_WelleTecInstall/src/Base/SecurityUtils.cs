/*
 * Grants or denies an account access to a file, folder or registry key. Each method reads the
 * object's current access control list, appends one rule and writes the list back. Every method
 * catches any exception, logs it through the trace log and returns normally, so callers get no
 * signal that the change failed. The same source also declares two enums in the WelleTec.Install
 * namespace.
 */
using System;
using System.Security.Principal;
using System.Security.AccessControl;
using System.IO;
using System.Security.Cryptography;
using WelleTec.Tools.Registry;
using WelleTec.Tools.Diagnostics;

namespace WelleTec.Install.Base
{
	public class SecurityUtils
	{
		/// <summary>
		/// Sets file permissions for an account
		/// </summary>
		public static void SetFilePermissions(string file, string account, FileSystemRights rights, AccessControlType controlType, EzTrace traceLog)
		{
			// A failure, such as a missing file or too few rights to change its ACL, is logged as
			// an error rather than rethrown.
			try
			{
				traceLog.Verbose(string.Format("Setting permissions on: {0} for account {1}", file, account));

				FileSecurity security = File.GetAccessControl(file);
				FileSystemAccessRule rule = new FileSystemAccessRule(account, rights, controlType);

				// AddAccessRule merges the rule into the existing entries, so earlier permissions
				// on the file are kept.
				security.AddAccessRule(rule);
				File.SetAccessControl(file, security);
			}
			catch (Exception ex)
			{
				traceLog.Error(string.Format("Failed to set permissions on: {0} for account {1}", file, account), ex);
			}
		}

		/// <summary>
		/// Sets folder permissions for an account
		/// </summary>
		public static void SetDirectoryPermissions(string directory, string account, FileSystemRights rights, AccessControlType controlType, EzTrace traceLog)
		{
			try
			{
				traceLog.Verbose(string.Format("Setting permissions on: {0} for account {1}", directory, account));

				DirectorySecurity security = Directory.GetAccessControl(directory);
				FileSystemAccessRule rule = new FileSystemAccessRule(account, rights, controlType);

				security.AddAccessRule(rule);

				// Nothing changes on disk until SetAccessControl writes the modified security
				// object back.
				Directory.SetAccessControl(directory, security);
			}
			catch (Exception ex)
			{
				traceLog.Error(string.Format("Failed to set permissions on: {0} for account {1}", directory, account), ex);
			}
		}

		/// <summary>
		/// Sets registry key permissions for an account
		/// </summary>
		public static void SetRegistryPermissions(string registryKey, string account, RegistryRights rights, AccessControlType controlType, EzTrace traceLog)
		{
			try
			{
				traceLog.Verbose(string.Format("Setting permissions on: {0} for account {1}", registryKey, account));

				string key;
				// The key is opened writable. If it does not exist, OpenSubKey returns null and
				// the next call throws into the catch.
				using (var regKey = RegistryUtil.GetBaseKey(registryKey, out key).OpenSubKey(key, true))
				{
					var security = regKey.GetAccessControl();
					var rule = new RegistryAccessRule(account, rights, controlType);

					security.AddAccessRule(rule);
					regKey.SetAccessControl(security);
				}
			}
			catch (Exception ex)
			{
				traceLog.Error(string.Format("Failed to set permissions on: {0} for account {1}", registryKey, account), ex);
			}
		}
	}
}

namespace WelleTec.Install
{
	public enum PortRangeComparison
	{
		NoOverlap,
		PartialOverlap,
		FullyContained,
		Exact
	}

	public enum ReservedPortsStatus
	{
		Error,
		NotReserved,
		Reserved
	}
}
