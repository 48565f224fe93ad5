/*
 * Base class for a named configuration item. Its fields marked with Registry.Serialize are loaded
 * from, saved to or compared with a registry key built from a root key plus the item's name. A
 * change counter, raised by property setters through OnPropertySet, is stored with the data.
 * IsOutOfDate and IsDirty compare it with the stored counter to tell whether the registry or the
 * in-memory copy is newer, and Refresh reloads only when the registry is ahead. Renames are
 * tracked so that Save can delete the key under the previous name, and OnRename subscribers are
 * told of name changes. Whole items can also be copied or moved through binary serialization.
 */
using System;
using System.ComponentModel;
using System.IO;
using WelleTec.Tools.Diagnostics;

namespace WelleTec.Tools
{
  [TypeConverter(typeof(ExpandableObjectConverter))]
  [Serializable()]
  public class ConfigItem
  {
    /// <summary>
    /// Root under which each item gets a subkey named after it; for example, an item named "Main"
    /// maps to \HKLM\Software\WelleTec\Main.
    /// </summary>
    const string c_strRegKey = @"\HKLM\Software\WelleTec";
    [Registry.Serialize("Name")]
    protected string m_strName = "";
    /// <summary>
    /// The name as of the last load or save while a rename is pending; null or empty means no
    /// rename is outstanding.
    /// </summary>
    string m_strOldName = null;
    /// <summary>
    /// When set, the Name setter refuses every change.
    /// </summary>
    bool m_bFixedName = false;

    /// <summary>
    /// Each new instance gets a fresh GUID unless Load replaces it with the stored one.
    /// </summary>
    [Registry.Serialize("GUID")]
    protected string m_strGuid = Guid.NewGuid().ToString();

    [Registry.Serialize("ChangeIndex", Group = "Change")]
    protected int m_iChangeIndex = 0;
    /// <summary>
    /// When set, getters that call OnPropertyGet first reload from the registry if the stored copy
    /// is newer.
    /// </summary>
    bool m_bAutoReload = false;

    public ConfigItem()
    {
    }

    public ConfigItem(string strName)
      : this(strName, false)
    {
    }

    public ConfigItem(string strName, bool bFixedName)
      : this(strName, bFixedName, false, true)
    {
    }

    /// <summary>
    /// The constructors that take only a name pass true for bAutoLoad, so they read the registry at
    /// once; the parameterless constructor does not.
    /// </summary>
    public ConfigItem(string strName, bool bFixedName, bool bAutoRefresh, bool bAutoLoad)
    {
      m_strName = strName;
      m_bFixedName = bFixedName;
      m_bAutoReload = bAutoRefresh;
      if (bAutoLoad)
        Load();
    }

    public delegate void EventHandler(ConfigItem item);

    /// <summary>
    /// Excluded from binary serialization, so clones and deserialized items start with no rename
    /// subscribers.
    /// </summary>
    [NonSerialized()]
    EventHandler m_ehOnRename;
    public event EventHandler OnRename
    {
      add { m_ehOnRename += value; }
      remove { m_ehOnRename -= value; }
    }

    bool Serialize(Registry.SerializeAttribute.Mode mode, string strGroup)
    {
      bool result = false;
      try
      {
        result = Registry.SerializeAttribute.Serialize(mode, this, RegistryKey, strGroup);
      }
      catch (Exception e)
      {
        throw e;
      }
      return result;
    }

    public void Load()
    {
      // Loading can overwrite the name from stored data. Comparing against the pre-load name,
      // ignoring case, decides whether subscribers hear of a rename, and clearing the old name
      // afterwards makes the loaded name the new baseline.
      m_strOldName = m_strName;
      Serialize(Registry.SerializeAttribute.Mode.Load, null);
      if (string.Compare(m_strOldName, m_strName, true) != 0)
        FireOnRename();
      m_strOldName = null;
    }

    public void Save()
    {
      // Writes under the current name first, then deletes the key under the previous name. For
      // example, an item loaded as "A" and renamed to "B" then "C" is written to ...\C, and ...\A
      // is deleted. A rename that only changes case deletes nothing, because the names compare
      // equal ignoring case.
      Serialize(Registry.SerializeAttribute.Mode.Save, null);
      if ((m_strOldName != null) && (m_strOldName != "") && (string.Compare(m_strOldName, m_strName, true) !=0))
      {
        Registry.RegistryUtil.Delete(LastRegistryKey);
      }
      m_strOldName = null;
    }

    public bool Compare()
    {
      return Serialize(Registry.SerializeAttribute.Mode.Compare, null);
    }

    public bool IsOutOfDate()
    {
      // True when the counter stored in the registry (0 if missing) is higher than this
      // instance's, meaning a newer revision was saved elsewhere.
      return Registry.RegistryUtil.GetValue<int>(RegistryKey, "ChangeIndex", 0) > ChangeIndex;
    }

    public bool IsDirty()
    {
      // True when this instance holds changes beyond the stored counter.
      return Registry.RegistryUtil.GetValue<int>(RegistryKey, "ChangeIndex", 0) < ChangeIndex;
    }

    public bool Refresh()
    {
      bool bOutDated = IsOutOfDate();

      if (bOutDated)
        Load();

      // Reports whether a reload happened.
      return bOutDated;
    }

    protected bool OnPropertyGet()
    {
      bool bRefreshed = false;
      if (m_bAutoReload)
        bRefreshed = Refresh();

      return bRefreshed;
    }

    protected void OnPropertySet()
    {
      m_iChangeIndex++;
    }

    protected void OnPropertySet(object oOld, object oNew)
    {
      // Counts a change only when the values differ by Equals.
      if (!oOld.Equals(oNew))
        m_iChangeIndex++;
    }

    [Description("Name to use for user reference and to serialize this configuration.")]
    [Category("General")]
    [Browsable(true)]
    [DefaultValue("")]
    public string Name
    {
      get 
      {
        // May reload from the registry first when auto-reload is on, so the returned name can
        // differ from the one set earlier.
        OnPropertyGet();
        return m_strName;
      }
      set
      {
        if (m_bFixedName)
          throw new ArgumentException(string.Format("Item \"{0}\" cannot be renamed.", m_strName), "Name");

        if (value == string.Empty)
          throw new ArgumentException(string.Format("Items cannot be named \"{0}\".", value), "Name");

        // The old name stays the one last loaded or saved until the next Save.
        string strPrevName = m_strName;
        if ((m_strOldName == null) || (m_strOldName == ""))
          m_strOldName = m_strName;
        m_strName = value;

        // Subscribers are notified on every accepted set, even when the new value equals the old
        // one.
        FireOnRename();
        OnPropertySet(strPrevName, m_strName);
      }
    }
    
    [Category("General")]
    [Description("Track last name for ability to detect name changes.")]
    [DefaultValue("")]
    [Browsable(false)]
    public string OldName
    {
      get { return m_strOldName == null ? "" : m_strOldName; }
    }

    [Category("General")]
    [Description("The Globally Unique ID for this item.")]
    [Browsable(true)]
    [ReadOnly(true)]
    public Guid GUID
    {
      get
      {
        OnPropertyGet();
        // Parsed from the stored string on each read.
        return new Guid(m_strGuid);
      }
    }

    [DefaultValue(0)]
    [Browsable(true)]
    [Category("General"),Description("Indicates current settings revision index")]
    public int ChangeIndex { get { return m_iChangeIndex; } }

    [Description("Root location for subkey this item will be serialized to/from.")]
    [Category("General")]
    public virtual string RootRegistryKey { get { return c_strRegKey; } }

    [Category("General")]
    [Description("Location this item will be serialized to/from.")]
    public string RegistryKey { get { return Path.Combine(RootRegistryKey, m_strName); } }

    [Browsable(false)]
    [Category("General")]
    [Description("Location this item was previously serialized to/from.  Generally, the registry key only changes when the name of the configuration changes")]
    public string LastRegistryKey
    {
      get
      {
        // Points at the key under the pending old name if there is one, otherwise at the same key
        // as RegistryKey.
        return Path.Combine(RootRegistryKey,
          ((m_strOldName != null) && (m_strOldName != "")) ? m_strOldName : m_strName);
      }
    }

    void FireOnRename()
    {
      if (m_ehOnRename != null)
        m_ehOnRename(this);
    }

    public override string ToString()
    {
      return string.Format("{0}", Name);
    }

		// Summary:
		// This Serializes a ConfigItem into a Stream.
		public void Serialize(System.IO.Stream strm)
		{
			// Uses a BinaryFormatter by default; the Deserialize overloads below mirror this.
			Serialize(strm, new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter());
		}

		// Summary:
		// This Serializes a ConfigItem into a Stream using a specified Formatter.
		public void Serialize(System.IO.Stream strm, System.Runtime.Serialization.IFormatter formatter)
		{
			formatter.Serialize(strm, this);
		}

		/// <summary>
		/// The returned MemoryStream is left positioned at its end.
		/// </summary>
		public System.IO.Stream Serialize()
		{
			System.IO.Stream strm = new MemoryStream();
			Serialize(strm);
			return strm;
		}

		public static ConfigItem Deserialize(System.IO.Stream strm)
		{
			return Deserialize(strm, new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter());

		}
		public static ConfigItem Deserialize(System.IO.Stream strm, System.Runtime.Serialization.IFormatter formatter)
		{
			return (ConfigItem)formatter.Deserialize(strm);
		}

		public ConfigItem Clone()
		{
			// Copies the item by round-tripping it through binary serialization, so derived types
			// must be serializable too. The copy keeps the same GUID and change index. The stream
			// is rewound because Serialize leaves it at the end.
			System.IO.Stream strm = Serialize();
			strm.Seek(0, System.IO.SeekOrigin.Begin);
			return Deserialize(strm);
		}
  }
}
