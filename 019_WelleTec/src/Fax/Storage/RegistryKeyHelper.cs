/*
 * Opens one registry key described by a RegistryPathBuilder. The root comes from the local table,
 * from a specific registry view, or from a remote machine, and the subkey is then opened or
 * created according to the mode. The key is opened in the constructor and released by Close or by
 * disposing; Key is null when Read or ReadWrite mode finds no such subkey.
 */
using System;
using Microsoft.Win32;

namespace Fax.Storage
{
	public class RegistryKeyHelper : IDisposable
	{
		private readonly RegistryPathBuilder builder;
		private readonly RegistryHelperMode mode;

		private RegistryKey rootKey;
		private RegistryKey key;

		public RegistryKeyHelper(string fullPath, RegistryHelperMode mode, RegistryView view = RegistryView.Default)
			: this(new RegistryPathBuilder(fullPath), mode, view)
		{
		}

		public RegistryKeyHelper(RegistryPathBuilder builder, RegistryHelperMode mode, RegistryView view = RegistryView.Default)
		{
			this.builder = builder;
			this.mode = mode;
			this.Open(view);
		}

		public void Open(RegistryView view = RegistryView.Default)
		{
			// Once a root is held, Open does nothing, so calling it again with another view has no
			// effect until Close.
			if (this.rootKey != null)
			{
				return;
			}

			if (this.builder.IsLocal)
			{
				if (view == RegistryView.Default)
				{
					// The default local view reuses the static root keys held in
					// Registry.LocalRootKeys.
					this.rootKey = Registry.LocalRootKeys[this.builder.RootKeyName];
				}
				else
				{
					RegistryHive hive = Registry.RemoteRootKeys[this.builder.RootKeyName];
					this.rootKey = RegistryKey.OpenBaseKey(hive, view);
				}
			}
			else
			{
				RegistryHive hive = Registry.RemoteRootKeys[this.builder.RootKeyName];
				this.rootKey = RegistryKey.OpenRemoteBaseKey(hive, this.builder.MachineName, view);
			}

			switch (this.mode)
			{
				case RegistryHelperMode.Read:
					this.key = this.rootKey.OpenSubKey(this.builder.SubKeyPath);
					break;

				case RegistryHelperMode.ReadWrite:
					this.key = this.rootKey.OpenSubKey(this.builder.SubKeyPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
					break;

				case RegistryHelperMode.Create:
					// CreateSubKey opens a writable key, creating it first if it does not exist.
					this.key = this.rootKey.CreateSubKey(this.builder.SubKeyPath);

					if (this.key == null)
					{
						throw new InvalidOperationException("Couldn't create or open key for writing.");
					}

					break;

				default:
					throw new InvalidOperationException(string.Format("Unknown RegistryHelperMode value '{0}'.", this.mode));
			}
		}

		public void DeleteKey()
		{
			if (this.rootKey == null)
			{
				throw new InvalidOperationException("Cannot delete when key is not open.");
			}

			// The subkey handle is closed before its tree is deleted from the root.
			this.key.Close();
			this.key = null;

			this.rootKey.DeleteSubKeyTree(this.builder.SubKeyPath);
		}

		public void Close()
		{
			if (this.key != null)
			{
				this.key.Close();
				this.key = null;
			}

			if (this.rootKey != null)
			{
				this.rootKey.Close();
				this.rootKey = null;
			}
		}

		public RegistryKey Key
		{
			get { return this.key; }
		}

		#region IDisposable

		/// <summary>
		/// Explicit implementation, so callers reach it through using or a cast to IDisposable;
		/// otherwise they call Close.
		/// </summary>
		void IDisposable.Dispose()
		{
			this.Close();
		}

		#endregion
	}
}
