/*
 * Holds a registry key path and passes it, with an optional value name, to RegistryUtil for
 * existence checks, deletion and value reads and writes, so the entry itself stores nothing but
 * the path.
 */
#region Using Directives

using System;

#endregion


namespace WelleTec.Tools.Registry
{
	/// <summary>
	/// A registry key path with access to its values.
	/// </summary>
	public class RegistryEntry
	{
		private string path;

		#region Constructors

		public RegistryEntry()
		{
		}

		public RegistryEntry(string path)
		{
			this.path = path;
		}

		#endregion

		public string Path
		{
			get
			{
				return path;
			}
			set
			{
				path = value;
			}
		}

		public bool Exists()
		{
			// Passes null as the value name, leaving RegistryUtil to check the key path on its own
			// rather than a named value.
			return RegistryUtil.Exists(path, null);
		}

		public bool Exists(string name)
		{
			return RegistryUtil.Exists(path, name);
		}

		public void Delete()
		{
			RegistryUtil.Delete(path);
		}

		public void Delete(string name)
		{
			RegistryUtil.Delete(path, name);
		}

		public object GetValue(string name, object objDefault)
		{
			return RegistryUtil.GetValue(path, name, objDefault);
		}

		public object GetValue(string name, object def, Type type)
		{
			return RegistryUtil.GetValue(path, name, def, type);
		}

		public void SetValue(string name, object val)
		{
			RegistryUtil.SetValue(path, name, val);
		}
	} // end class
}
