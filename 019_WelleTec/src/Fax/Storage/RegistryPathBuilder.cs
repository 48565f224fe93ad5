/*
 * Splits a registry path of the form [\\machine\]root\subkey[\] into a machine name, a root key
 * name and a subkey path, keeps a separate value name, and prints them back in several formats.
 * Root names are normalised through the Registry tables, so abbreviations become full names. The
 * path constructors swallow parse errors and leave the root empty, while the Path and RootKeyName
 * setters throw ArgumentException. After a bad constructor path, only IsValid or a later failure
 * shows the problem.
 */
using System;
using System.Text;

namespace Fax.Storage
{
	public class RegistryPathBuilder
	{
		private const char Separator = '\\';

		private string machineName;
		private string rootKeyName;
		private string subKeyPath;
		private string valueName;

		public RegistryPathBuilder()
		{
		}

		public RegistryPathBuilder(String path)
			: this(path, "")
		{
		}

		public RegistryPathBuilder(String path, String valueName)
		{
			// A failed parse assigns none of the fields, so the root is set to empty and IsValid
			// stays false.
			if (!TryParse(path))
			{
				this.rootKeyName = "";
			}

			this.valueName = valueName;
		}

		/// <summary>
		/// All string getters turn null into an empty string.
		/// </summary>
		public string MachineName
		{
			get { return string.IsNullOrEmpty(this.machineName) ? "" : this.machineName; }
			set { this.machineName = value ?? ""; }
		}

		public string RootKeyName
		{
			get
			{
				return string.IsNullOrEmpty(this.rootKeyName) ? "" : this.rootKeyName;
			}

			set
			{
				if (value == null)
				{
					value = "";
				}

				// Abbreviations are expanded in place; null and empty are rejected as well,
				// because neither table has that key.
				if (!CheckAndFixRootName(ref value))
				{
					throw new ArgumentException(string.Format("Unknown registry root key name '{0}'.", value));
				}

				this.rootKeyName = value;
			}
		}

		public string SubKeyPath
		{
			get
			{
				return string.IsNullOrEmpty(this.subKeyPath) ? "" : this.subKeyPath;
			}

			// Trims every leading and trailing backslash, so \Software\X\ becomes Software\X.
			set { this.subKeyPath = (value ?? "").Trim('\\'); }
		}

		public string ValueName
		{
			get { return string.IsNullOrEmpty(this.valueName) ? "" : this.valueName; }
			set { this.valueName = value ?? ""; }
		}

		public string Path
		{
			get
			{
				// A root and a subkey are required; the value name is not.
				if (!this.IsValid)
				{
					throw new InvalidOperationException(string.Format("Cannot generate a valid registry path: {0}", this));
				}

				return this.ToString("P");
			}

			// Unlike the constructors, this setter lets parse errors propagate.
			set { this.Parse(value); }
		}

		public bool IsValid
		{
			get { return !string.IsNullOrEmpty(this.rootKeyName) && !string.IsNullOrEmpty(this.subKeyPath); }
		}

		public bool IsLocal
		{
			get { return string.IsNullOrEmpty(this.MachineName); }
		}

		private bool TryParse(String path)
		{
			try
			{
				this.Parse(path);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		private void Parse(String path)
		{
			string machineName;
			string rootKeyName;
			string subKeyPath;

			Parse(path, out machineName, out rootKeyName, out subKeyPath);

			this.machineName = machineName;
			this.rootKeyName = rootKeyName;
			this.subKeyPath = subKeyPath;
		}

		public override string ToString()
		{
			return this.ToString(null);
		}

		public string ToString(string format)
		{
			if (format == null)
			{
				format = "G";
			}

			// G gives \\srv\HKEY_LOCAL_MACHINE\Software\X:Ver, P gives the same text without :Ver,
			// and D lists labelled fields; missing parts print as placeholders.
			switch (format)
			{
				case "P":
				case "G":
					StringBuilder path = new StringBuilder();
					if (!this.IsLocal)
					{
						path.Append(Separator);
						path.Append(Separator);
						path.Append(this.machineName);
						path.Append(Separator);
					}

					path.Append(string.IsNullOrEmpty(this.rootKeyName) ? "(no root)" : this.rootKeyName);
					path.Append(Separator);
					path.Append(string.IsNullOrEmpty(this.subKeyPath) ? "(no key path)" : this.subKeyPath);
					if (format == "G")
					{
						path.Append(':');
						path.Append(string.IsNullOrEmpty(this.valueName) ? "(no value name)" : this.valueName);
					}

					return path.ToString();
				case "D":
					return string.Format("MachineName='{0}' RootKeyName='{1}' SubKeyPath='{2}' ValueName='{3}'",
										 this.IsLocal ? "" : this.machineName,
										 string.IsNullOrEmpty(this.rootKeyName) ? "" : this.rootKeyName,
										 string.IsNullOrEmpty(this.subKeyPath) ? "" : this.subKeyPath,
										 string.IsNullOrEmpty(this.valueName) ? "" : this.valueName);
			}

			throw new ArgumentException(string.Format("Unrecognized format string '{0}'.", format));
		}

		private static bool CheckAndFixRootName(ref string input)
		{
			string fixedName;

			// An abbreviation is replaced by its full name; a full name is accepted only if it
			// appears in LocalRootKeys.
			if (Registry.RootKeyAbbreviations.TryGetValue(input, out fixedName))
			{
				input = fixedName;
				return true;
			}

			return Registry.LocalRootKeys.ContainsKey(input);
		}

		private static void Parse(String path, out string machineName, out string rootKeyName, out string subKeyPath)
		{
			if (string.IsNullOrEmpty(path))
			{
				throw new ArgumentException("Registry path cannot be null or empty.");
			}

			int pos = 0;

			if (path.StartsWith("" + Separator + Separator))
			{
				int machineStart = 2;
				pos = path.IndexOf(Separator, machineStart);

				// Rejects a path with no separator after the machine name and one with an empty
				// machine name, such as three leading backslashes.
				if (pos < 0 || pos - machineStart == 0)
				{
					throw new ArgumentException(string.Format(
						"Registry path '{0}' must contain a machine name followed by a valid registry key path.", path), "path");
				}

				machineName = path.Substring(machineStart, pos - machineStart);
			}
			else
			{
				machineName = "";
			}

			// Skips the separator after the machine name, or a single leading separator in a local
			// path such as \HKCU\X.
			if (path[pos] == Separator)
			{
				pos++;
			}

			if (pos >= path.Length)
			{
				throw new ArgumentException(string.Format("Registry path '{0}' must contain a valid registry key path.", path), "path");
			}

			int rootStart = pos;
			pos = path.IndexOf(Separator, rootStart);

			// The root must be followed by a separator, so a bare HKLM fails here.
			if (pos < 0 || pos - rootStart == 0)
			{
				throw new ArgumentException(string.Format("Registry path '{0}' must contain a valid root key name.", path), "path");
			}

			rootKeyName = path.Substring(rootStart, pos - rootStart);

			if (!CheckAndFixRootName(ref rootKeyName))
			{
				throw new ArgumentException(
					string.Format("Registry path '{0}' contains unknown root key name '{1}'.", path, rootKeyName));
			}

			// A root with nothing after its separator, as in HKLM\, is rejected.
			if (pos + 1 >= path.Length)
			{
				throw
					new
						ArgumentException(string.Format("Registry path '{0}' must specify one or more valid subkeys after the root key '{1}'.", path, rootKeyName));
			}

			int pathStart = pos + 1;
			// Drops one trailing separator: for \\server\HKLM\Software\X\ the machine is server,
			// the root is HKEY_LOCAL_MACHINE and the subkey is Software\X.
			pos = path[path.Length - 1] == Separator ? path.Length - 1 : path.Length;
			subKeyPath = path.Substring(pathStart, pos - pathStart);
		}
	}
}
