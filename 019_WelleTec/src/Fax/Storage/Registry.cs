/*
 * Static helpers that read, write, test and delete registry keys and values given a text path such
 * as HKLM\Software\X, optionally prefixed with \\machine for a remote registry. Each public call
 * parses the path into a RegistryPathBuilder, opens the key through a RegistryKeyHelper in the
 * mode the operation needs, and closes it when done. Failures inside an operation come back as a
 * RegistryException that wraps the original exception and names the path. RegistryPathBuilder and
 * RegistryKeyHelper also use the lookup tables here to normalise and open root keys.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace Fax.Storage
{
	public static class Registry
	{
		/// <summary>
		/// Case-insensitive, so hklm and HKLM both expand to HKEY_LOCAL_MACHINE.
		/// </summary>
		internal static readonly Dictionary<string, string> RootKeyAbbreviations
			= new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase)
				{
					// ReSharper disable StringLiteralTypo
					{"HKCR", "HKEY_CLASSES_ROOT"},
					{"HKCC", "HKEY_CURRENT_CONFIG"},
					{"HKCU", "HKEY_CURRENT_USER"},
					{"HKDD", "HKEY_DYN_DATA"},
					{"HKLM", "HKEY_LOCAL_MACHINE"},
					{"HKPD", "HKEY_PERFORMANCE_DATA"},
					{"HKU", "HKEY_USERS"}
					// ReSharper restore StringLiteralTypo
				};

		/// <summary>
		/// Hive for each full root name, used for remote machines and for non-default registry
		/// views.
		/// </summary>
		internal static readonly Dictionary<string, RegistryHive> RemoteRootKeys
			= new Dictionary<string, RegistryHive>(StringComparer.InvariantCultureIgnoreCase)
				{
					{"HKEY_CLASSES_ROOT", RegistryHive.ClassesRoot},
					{"HKEY_CURRENT_CONFIG", RegistryHive.CurrentConfig},
					{"HKEY_CURRENT_USER", RegistryHive.CurrentUser},
					{"HKEY_DYN_DATA", RegistryHive.DynData},
					{"HKEY_LOCAL_MACHINE", RegistryHive.LocalMachine},
					{"HKEY_PERFORMANCE_DATA", RegistryHive.PerformanceData},
					{"HKEY_USERS", RegistryHive.Users}
				};

		/// <summary>
		/// Already-open local root keys for the default view; also the set of full names that
		/// root-name validation accepts.
		/// </summary>
		internal static readonly Dictionary<string, RegistryKey> LocalRootKeys
			= new Dictionary<string, RegistryKey>(StringComparer.InvariantCultureIgnoreCase)
				{
					{"HKEY_CLASSES_ROOT", Microsoft.Win32.Registry.ClassesRoot},
					{"HKEY_CURRENT_CONFIG", Microsoft.Win32.Registry.CurrentConfig},
					{"HKEY_CURRENT_USER", Microsoft.Win32.Registry.CurrentUser},
					{"HKEY_LOCAL_MACHINE", Microsoft.Win32.Registry.LocalMachine},
					{"HKEY_PERFORMANCE_DATA", Microsoft.Win32.Registry.PerformanceData},
					{"HKEY_USERS", Microsoft.Win32.Registry.Users}
				};

		public static T Read<T>(string fullPath, string valueName, T defaultValue)
		{
			// Read returns defaultValue itself when the key or value is missing, so the default
			// goes through the same conversion.
			object value = Read(fullPath, valueName, defaultValue);
			 
			return ChangeType<T>(value);
		} 

		private static T ChangeType<T>(object value)
		{
			// A Version is built from the value's text, so the string 2.5 becomes Version 2.5,
			// because Convert.ChangeType cannot produce one; other types go through IConvertible.
			if (typeof (T) == typeof (Version))
			{
				return (T)(object)new Version(value.ToString());
			}

			return (T) Convert.ChangeType(value, typeof (T));
		}

		public static object Read(string fullPath, string valueName, object defaultValue)
		{
			RegistryPathBuilder builder = new RegistryPathBuilder(fullPath, valueName);
			return Read(builder, defaultValue);
		}

		public static void Write(string fullPath, string valueName, object value)
		{
			RegistryPathBuilder builder = new RegistryPathBuilder(fullPath, valueName);
			Write(builder, value);
		}

		public static bool Exists(string fullPath)
		{
			RegistryPathBuilder builder = new RegistryPathBuilder(fullPath);
			return Exists(builder, false);
		}

		public static bool Exists(string fullPath, string valueName)
		{
			RegistryPathBuilder builder = new RegistryPathBuilder(fullPath, valueName);
			return Exists(builder, true);
		}

		public static void Delete(string fullPath)
		{
			RegistryPathBuilder builder = new RegistryPathBuilder(fullPath);
			Delete(builder, false);
		}

		public static void Delete(string fullPath, string valueName)
		{
			RegistryPathBuilder builder = new RegistryPathBuilder(fullPath, valueName);
			Delete(builder, true);
		}

		private static object Read(RegistryPathBuilder builder, object defaultValue)
		{
			try
			{
				using (RegistryKeyHelper key = new RegistryKeyHelper(builder, RegistryHelperMode.Read))
				{
					// A missing key leaves Key null and yields the default; a missing value is
					// covered by GetValue's own default argument.
					return key.Key == null ? defaultValue : key.Key.GetValue(builder.ValueName, defaultValue);
				}
			}
			catch (Exception e)
			{
				// Also catches failures while opening, including an unparsable path, whose empty
				// root name fails the root-key lookup.
				throw new RegistryException(string.Format("Unable to read registry value from {0}.", builder), e);
			}
		}

		private static void Write(RegistryPathBuilder builder, object value)
		{
			try
			{
				// Create mode creates any missing keys along the path, so a write succeeds even
				// when the key did not exist.
				using (RegistryKeyHelper key = new RegistryKeyHelper(builder, RegistryHelperMode.Create))
				{
					key.Key.SetValue(builder.ValueName, value);
				}
			}
			catch (Exception e)
			{
				throw new RegistryException(string.Format("Unable to write registry value to {0}.", builder), e);
			}
		}

		private static bool Exists(RegistryPathBuilder builder, bool checkValue)
		{
			try
			{
				using (RegistryKeyHelper key = new RegistryKeyHelper(builder, RegistryHelperMode.Read))
				{
					if (key.Key == null)
					{
						return false;
					}

					// A key-only check succeeds as soon as the key opens; a value check needs
					// GetValue to return non-null.
					if (!checkValue)
					{
						return true;
					}

					// ReSharper disable ConditionIsAlwaysTrueOrFalse

					return key.Key.GetValue(builder.ValueName) != null;

					// ReSharper restore ConditionIsAlwaysTrueOrFalse
				}
			}
			catch (Exception e)
			{
				if (checkValue)
				{
					throw new RegistryException(string.Format("Unable to determine existence of registry value {0}.", builder), e);
				}

				throw new RegistryException(string.Format("Unable to determine existence of registry key {0}.", builder), e);
			}
		}

		private static void Delete(RegistryPathBuilder builder, bool deleteValue)
		{
			try
			{
				using (RegistryKeyHelper key = new RegistryKeyHelper(builder, RegistryHelperMode.ReadWrite))
				{
					if (key.Key == null)
					{
						// Deleting from a missing key does nothing; DeleteValue with false
						// likewise ignores a missing value.
						return;
					}

					if (deleteValue)
					{
						key.Key.DeleteValue(builder.ValueName, false);
					}
					else
					{
						// Removes the key together with its whole subtree.
						key.DeleteKey();
					}
				}
			}
			catch (Exception e)
			{
				if (deleteValue)
				{
					throw new RegistryException(string.Format("Unable to delete registry value {0}.", builder), e);
				}

				throw new RegistryException(string.Format("Unable to delete registry key {0}.", builder), e);
			}
		}
	}
}
