#region Using Directives
using System;
using System.IO;

using System.Xml.Serialization;
using System.Runtime.Serialization;
using WelleTec.Tools.Registry;
using System.Runtime.Serialization.Formatters.Binary;

using System.ComponentModel;

using WelleTec.Tools;
#endregion

namespace WelleTec.Tools
{
	/// <summary>
	/// Represents WelleTec Base classes for configurations
	/// </summary>
	
	[Serializable]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class ConfigItem
	{
		#region Constants
		/// <summary>
		/// Default root for registry keys. Subclasses change it by overriding RootRegistryKey, and
		/// each item lives in a subkey named after it.
		/// </summary>
		private const string c_strRegKey	= @"\HKLM\Software\WelleTec";
		private const string c_strName	= "";
		#endregion
		
		#region Delegates and events
		/// <summary>
		/// Subscribers are not serialized, so a Clone or deserialized copy starts with no OnRename
		/// handlers.
		/// </summary>
		[field: NonSerialized]
		private event EventHandler m_ehOnRename;

		/// <summary>
		/// Simple event handler delegate
		/// </summary>
		public delegate void EventHandler(ConfigItem item);

		/// <summary>
		/// Event to notify if a rename has occurred
		/// </summary>
		public event EventHandler OnRename
		{
			add { m_ehOnRename += value; }
			remove { m_ehOnRename -= value; }
		}
		
		#endregion
		
		#region Private members
		private bool  m_bFixedName;
		private string m_strOldName;
		
		[Registry.Serialize("Name")]
		protected string m_strName		= c_strName;
		
		[Registry.Serialize("GUID")]
		protected string m_strGuid		= Guid.NewGuid().ToString();
		
		/// <summary>
		/// The change index rises with each in-memory edit. IsDirty and IsOutOfDate compare it with
		/// the value stored in the registry.
		/// </summary>
		[Registry.Serialize("ChangeIndex", Group = "Change")]
		protected int    m_iChangeIndex	= 0;

		private bool m_bAutoReload;
		#endregion

		#region Constructors
		/// <summary>
		/// Create by deserialization.
		/// </summary>
		public ConfigItem()
		{
		}
	
		/// <summary>
		/// Create a config item based on a name.
		/// </summary>
		public ConfigItem(string strName): this(strName, false)
		{
		}

		/// <summary>
		/// Create a config item based on a name.
		/// </summary>
		public ConfigItem(string strName, bool bFixedName) : this(strName, bFixedName, false, true)
		{
		}

		/// <summary>
		/// Create a config item based on a name.
		/// </summary>
		public ConfigItem(string strName, bool bFixedName, bool bAutoRefresh, bool bAutoLoad)
		{
			m_strName			= strName;
			m_bFixedName		= bFixedName;
			m_bAutoReload = bAutoRefresh;
			
			// Load runs from inside the constructor. An overridden RootRegistryKey is therefore
			// called before the derived constructor body has run, and must not depend on fields
			// that body sets. The one- and two-argument constructors load by default.
			if (bAutoLoad)
			{
				Load();
			}
		}
		#endregion

		#region Private methods
		private bool Serialize(Registry.SerializeAttribute.Mode mode, string strGroup)
		{
			bool bResult = false;

			try
			{
				bResult = Registry.SerializeAttribute.Serialize(mode, this, RegistryKey, strGroup);
			}
			catch (Exception e)
			{
				throw e;
			}

			return bResult;
		}
		#endregion
		
		#region Interface to inheritance methods
		/// <summary>
		/// Implement this interface member for custom solutions to key generation. 
		/// </summary>
		[Category("General")]
		[Description("Root location for subkey this item will be serialized to/from.")]
		public virtual string RootRegistryKey
		{
			get { return c_strRegKey; }
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Deserializes this item based on its internal Name
		/// </summary>
		/// <returns>No return value.</returns>
		public void Load()
		{
			// Loading may replace the name with the stored one, so the current name is kept to
			// detect a change. The comparison below ignores case.
			m_strOldName = m_strName;
			Serialize(Registry.SerializeAttribute.Mode.Load, null);

			if (0 != string.Compare(m_strOldName, m_strName, true))
			{
				FireOnRename();
			}

			// Cleared so that a following Save does not treat the loaded key as an old key to
			// delete.
			m_strOldName = null;
		}

		/// <summary>
		/// Serializes this item based on its internal Name
		/// </summary>
		/// <returns>void</returns>
		public void Save()
		{
			Serialize(Registry.SerializeAttribute.Mode.Save, null);

			//if we saved with a different key that our old name, delete the old key
			if(!String.IsNullOrEmpty(m_strOldName) && (0 != string.Compare(m_strOldName, m_strName, true)))
			{
				// After a rename, the item is first written under the new key and only then is the
				// key for the old name removed. Like the one in Load, this comparison ignores case.
				RegistryUtil.Delete(LastRegistryKey);
			}
			m_strOldName = null;
		}

		/// <summary>
		/// Compares this to any registry keys it may have been deserialization from
		/// </summary>
		/// <returns>true is all current value equal the registry, false otherwise</returns>
		public bool Compare()
		{
			return Serialize(Registry.SerializeAttribute.Mode.Compare, null);
		}

		/// <summary>
		/// Indicates if there is a more current configuration than this instance.
		/// </summary>
		public bool IsOutOfDate()
		{
			// A missing ChangeIndex value reads as 0. Example: stored 5 and 3 in memory means
			// another writer saved later, so this returns true.
			int iValue = RegistryUtil.GetValue<int>(RegistryKey, "ChangeIndex", 0);
			return (iValue > ChangeIndex);
		}

		/// <summary>
		/// Indicates unsaved changes were made to this item
		/// </summary>
		public bool IsDirty()
		{
			// Example: stored 5 and 6 in memory means edits made here have not been saved yet.
			int iValue = RegistryUtil.GetValue<int>(RegistryKey, "ChangeIndex", 0);
			return (iValue < ChangeIndex);
		}
		
		/// <summary>
		/// Reloads this configuration based on saved values, if any state changes have occurred.
		/// </summary>
		public bool Refresh()
		{
			// Returns true only when a reload actually happened.
			bool bLoaded = IsOutOfDate();
			
			if (bLoaded)
			{
				Load();
			}
			
			return bLoaded;
		}
		
		#region Property helpers
		/// <summary>
		/// Call at the top of all property get accessors
		/// </summary>
		/// <returns>A value to indicate if the record was reloaded/refreshed</returns>
		protected bool OnPropertyGet()
		{
			bool bResult = false;
			
			//Auto-Reload isnt true by default, because it becomes expensive when using registry key data objects
			if (m_bAutoReload)
			{
				// With auto-reload on, every property get reads the registry.
				bResult = Refresh();
			}
			
			return bResult;
		}

		/// <summary>
		/// Call at the bottom of all non-property set accessors.
		/// </summary>
		/// <remarks>
		/// Raises Revision UP
		/// </remarks>
		protected void OnPropertySet()
		{
			m_iChangeIndex++;
		}

		/// <summary>
		/// Call at the bottom of all property set accessors
		/// </summary>
		/// <remarks>
		/// Increments revision if items are different.
		/// </remarks>
		protected void OnPropertySet(object oOld, object oNew)
		{
			// oOld must not be null. Equal values leave the index unchanged, so assigning a
			// property its current value does not mark the item dirty.
			if (!oOld.Equals(oNew))
			{
				m_iChangeIndex++;
			}
		}
		#endregion
		#endregion


		#region Public properties
		/// <summary>
		/// Name of this config item
		/// </summary>
		[Category("General")]
		[Description("Name to use for user reference and to serialize this configuration.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string Name
		{
			get
			{
				OnPropertyGet();
				return m_strName;
			}
			set
			{
				if (m_bFixedName)
				{
					throw new ArgumentException(string.Format("Item \"{0}\" cannot be renamed.", m_strName), "Name");
				}

				if (value == string.Empty)
				{
					throw new ArgumentException(string.Format("Items cannot be named \"{0}\".", value), "Name");
				}
				
				// The name last loaded or saved is kept until the next Load or Save, so
				// LastRegistryKey still points at the old subkey after several renames.
				string strPrevName = m_strName;
				if (String.IsNullOrEmpty(m_strOldName))
					m_strOldName = m_strName;
				m_strName = value;

				// Handlers run after the name has changed but before the change index rises.
				FireOnRename();

				OnPropertySet(strPrevName, m_strName);
			}
		}
		
		/// <summary>
		/// Returns the name this item was created with, or the last referenced name.
		/// Name is the current name, this is the name when this item was last loaded or saved.
		/// </summary>
		/// <remarks>
		/// Can be used to determine if a name was changed by this class or by a program owner.
		/// </remarks>
		[Category("General")]
		[Description("Track last name for ability to detect name changes.")]
		[DefaultValue(null)]
		[Browsable(false)]
		public string OldName
		{
			get
			{
				// Never returns null; an empty string means no rename is pending.
				return null == m_strOldName ? "" : m_strOldName;
			}
		}

		/// <summary>
		/// Unique guid identifying this item.
		/// </summary>
		[Category("General")]
		[Description("The Globally Unique ID for this item.")]
		[Browsable(true)]
		[ReadOnly(true)]
		public Guid GUID
		{
			get
			{
				OnPropertyGet();
				return new Guid(m_strGuid);
			}
		}
		
		/// <summary>
		/// Indicates current configuration's revision state, as compared to the registry
		/// </summary>
		[DefaultValue(0)]
		[Browsable(true)]
		[Category("General")]
		[Description("Indicates current settings revision index")]
		public int ChangeIndex
		{
			get { return m_iChangeIndex; }
		}
		
		/// <summary>
		/// Where the actual data is loaded or saved from.
		/// Generally, this data cannot be "set" without forcing a Save.
		/// </summary>
		[Category("General")]
		[Description("Location this item will be serialized to/from.")]
		public string RegistryKey
		{
			get
			{
				// Example: root \HKLM\Software\WelleTec and name Fax1 give
				// \HKLM\Software\WelleTec\Fax1.
				return Path.Combine(RootRegistryKey, m_strName);
			}
		}
		
		/// <summary>
		/// If the name of this configuration changes, this points to the old registry key
		/// </summary>
		[Description("Location this item was previously serialized to/from.  Generally, the registry key only changes when the name of the configuration changes")]
		[Browsable(false)]
		[Category("General")]
		public string LastRegistryKey
		{
			get
			{
				return Path.Combine(RootRegistryKey, (null != m_strOldName && "" != m_strOldName) ? m_strOldName : m_strName);
			}
		}
		#endregion
		
		private void FireOnRename()
		{
			if (m_ehOnRename != null)
			{
				m_ehOnRename(this);
			}
		}
		
		/// <summary>
		/// Defaults to display the Name of the configuration item.
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0}", Name);
		}
		
		#region Serialize/Deserialize methods
		public void Serialize(Stream strm)
		{
			Serialize(strm, new BinaryFormatter());
		}

		public void Serialize(Stream strm, IFormatter formatter)
		{
			formatter.Serialize(strm, this);
		}

		public Stream Serialize()
		{
			// The returned stream is left positioned at its end; rewind it before reading.
			Stream strm = new MemoryStream();
			Serialize(strm);
			return strm;
		}

		public static ConfigItem Deserialize(Stream strm)
		{
			return Deserialize(strm, new BinaryFormatter());
		}
		
		public static ConfigItem Deserialize(Stream strm, IFormatter formatter)
		{
			return (ConfigItem)formatter.Deserialize(strm);
		}

		/// <summary>
		/// Deep copy through binary serialization. The clone keeps the same GUID, name and change
		/// index, but has no rename subscribers.
		/// </summary>
		public ConfigItem Clone()
		{
			Stream strm = Serialize();
			strm.Seek(0, SeekOrigin.Begin);
			return Deserialize(strm);
		}
		#endregion
	}
}
