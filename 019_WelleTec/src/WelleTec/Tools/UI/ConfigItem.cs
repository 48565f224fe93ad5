/*
 * Named configuration object whose fields tagged with Serialize attributes are loaded, saved or
 * compared against a registry key derived from its name. Property setters raise m_iChangeIndex.
 * IsOutOfDate and IsDirty compare that index with the stored ChangeIndex value, and Refresh
 * reloads when the stored copy is newer. A rename keeps the previous name in m_strOldName until
 * the next Save, which then deletes the key under the old name. Instances can also be copied
 * through binary serialization, without their rename subscribers.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

using WelleTec.Tools.Registry;

namespace WelleTec.Tools.UI
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Serializable]
    public class ConfigItem
    {
        private const string c_strRegKey = @"\HKLM\Software\WelleTec";
        private const string c_strName   = ""; 

        #region Event Handling
        public delegate void EventHandler(ConfigItem item);

        /// <summary>
        /// Marked NonSerialized so binary serialization skips the subscribers and their targets; a
        /// deserialized copy or a Clone starts with no rename handlers.
        /// </summary>
        [field: NonSerialized]
        private event EventHandler m_ehOnRename;
        public event EventHandler OnRename
        {
            add    { m_ehOnRename += value; }
            remove { m_ehOnRename -= value; }
        }
        #endregion
        #region Buried Attributes
        // Ability to vary the name
        private bool            m_bFixedName;

        // Track old name for ability to detect name changes
        private string          m_strOldName;

        // Name
        [Serialize("Name")]
        protected string        m_strName    = c_strName;

        // Guid
        [Serialize("GUID")]
        protected string        m_strGuid    = Guid.NewGuid().ToString();

        // Indicates changes to settings
        [Serialize("ChangeIndex", Group="Change")]
        protected int           m_iChangeIndex = 0;
        #endregion
        #region General Attributes
        private bool            m_bAutoReload;
        #endregion
        #region Registry Helpers

        /// <summary>
        /// The result of SerializeAttribute.Serialize is passed through unchanged; Compare exposes
        /// it to callers. A null group is passed by every caller in this class.
        /// </summary>
        private bool Serialize(SerializeAttribute.Mode mode, string strGroup)
        {
            bool bModified = false;

            try
            {
                bModified = SerializeAttribute.Serialize(mode, this, RegistryKey, strGroup);
            }
            catch (Exception e)
            {
                throw e;
            }

            return bModified;
        }

        public void Load()
        {
            // The current name is recorded before loading, so a name read from the registry that
            // differs (ignoring case) raises OnRename. The record is then cleared because the
            // loaded state now matches the key.
            m_strOldName = m_strName;
            Serialize(SerializeAttribute.Mode.Load, null);

            // Fire event if name changed
            if (String.Compare(m_strOldName, m_strName, true) != 0)
                FireOnRename();

            m_strOldName = null;
        }

        public void Save()
        {
            // Fields are written under RegistryKey, which uses the new name. For example, after
            // renaming "Fax1" to "Fax2", this writes \HKLM\Software\WelleTec\Fax2, and
            // LastRegistryKey still resolves to ...\Fax1 for the delete below.
            Serialize(SerializeAttribute.Mode.Save, null);

            // Blow away old key if renamed
            if (m_strOldName != null  &&  m_strOldName != ""  &&  (String.Compare(m_strOldName, m_strName, true) != 0))
            {
                RegistryUtil.Delete(LastRegistryKey);
            }

            // Reset name
            m_strOldName = null;
        }

        public bool Compare()
        {
            return Serialize(SerializeAttribute.Mode.Compare, null);
        }
                
        public bool IsOutOfDate()
        {
            // A missing value reads as 0. For example, with a stored 7 and an in-memory 5 the item
            // is out of date, with a stored 3 and an in-memory 5 it is dirty, and equal values
            // make it neither.
            return RegistryUtil.GetValue(RegistryKey, "ChangeIndex", 0) > ChangeIndex;
        }

        public bool IsDirty()
        {
            return RegistryUtil.GetValue(RegistryKey, "ChangeIndex", 0) < ChangeIndex;
        }

        /// <summary>
        /// Returns true only when a reload actually happened.
        /// </summary>
        public bool Refresh()
        {
            bool bOutOfDate = IsOutOfDate();

            // Reload from registry if the value changed (reacting to their good behavior)
            if (bOutOfDate)
                Load();

            return bOutOfDate;
        }

        #endregion
        #region Helpers

        /// <summary>
        /// Leaves the name empty and loads nothing, so RegistryKey resolves to the root key itself.
        /// </summary>
        public ConfigItem() 
        {
        }

        public ConfigItem(string strName)
            : this(strName, false)
        {}

        public ConfigItem(string strName, bool bFixedName)
            : this(strName, bFixedName, false, true)
        {}

        /// <summary>
        /// The shorter constructors chain here with a non-fixed name, no auto reload and an
        /// immediate Load from the registry.
        /// </summary>
        public ConfigItem(string strName, bool bFixedName, bool bAutoRefresh, bool bAutoLoad)
        {
            m_strName      = strName;
            m_bFixedName   = bFixedName;
            m_bAutoReload  = bAutoRefresh;

            if (bAutoLoad)
                Load();
        }



        // Property helpers
        protected bool OnPropertyGet()
        {
            // With auto reload on, every Name or GUID read goes through Refresh and may reload the
            // whole item from the registry.
            bool bRefreshed = false;

            // Useful for configurations that may be changing
            if (m_bAutoReload)
                bRefreshed = Refresh();

            return bRefreshed;
        }

        protected void OnPropertySet()
        {
            m_iChangeIndex++;
        }

        /// <summary>
        /// Bumps the index only when the values differ; oOld must be non-null because Equals is
        /// called on it.
        /// </summary>
        protected void OnPropertySet(object oOld, object oNew)
        {
            if (!oOld.Equals(oNew))
                m_iChangeIndex++;
        }
        #endregion
        #region Properties

        [Browsable(true), 
         Category("General"),
         Description("Name to use for user reference and to serialize this configuration."), 
         DefaultValue(c_strName)]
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
                    throw new ArgumentException(string.Format("Item \"{0}\" cannot be renamed.", m_strName), "Name");

                // Check constraints
                if (value == string.Empty)
                    throw new ArgumentException(string.Format("Items cannot be named \"{0}\".", value), "Name");

                // Only the first rename since the last Load or Save is recorded as the old name.
                // Renaming A to B and then to C still leaves A as the old name, so the next Save
                // writes C and deletes A.
                string strPrevName = m_strName;

                // Save old name, the one last loaded or saved, until the next Save
                if (m_strOldName == null || m_strOldName == "")
                    m_strOldName = m_strName;

                // Save new name
                m_strName = value;

                // Fire event before index is changed...
                FireOnRename();

                // Notify property changed
                OnPropertySet(strPrevName, m_strName);
            }
        }
        [Browsable(false), 
         Category("General"),
         Description("Track last name for ability to detect name changes."), 
         DefaultValue(null)]
        public string OldName
        {
            // Returns an empty string rather than null when no rename is pending.
            get { return (m_strOldName == null) ? "" : m_strOldName; }
        }

        [Browsable(true), 
         Category("General"),
         Description("The Globally Unique ID for this item."), 
         ReadOnly(true)]
        public Guid GUID
        {
            get 
            {
                OnPropertyGet();
                // A fresh GUID string is created with each instance and is replaced only if Load
                // reads a stored "GUID" value.
                return new Guid(m_strGuid); 
            }
        }

        [Browsable(true), 
         Category("General"),
         Description("Indicates current settings revision index"), 
         DefaultValue(0)]
        public int ChangeIndex
        {
            get { return m_iChangeIndex; }
        }

        [Category("General"),
         Description("Root location for subkey this item will be serialized to/from.")]
        public virtual string RootRegistryKey
        {
            // Virtual so derived items can move their storage; RegistryKey and LastRegistryKey
            // both build on this root.
            get { return c_strRegKey; }
        }

        [Category("General"),
         Description("Location this item will be serialized to/from.")]
        public string RegistryKey
        {
            // Path.Combine joins with a backslash: a name of "Fax1" gives
            // \HKLM\Software\WelleTec\Fax1, and an empty name gives the root key itself.
            get { return Path.Combine(RootRegistryKey, m_strName); }
        }

        [Browsable(false), 
         Category("General"),
         Description("Location this item was previously serialized to/from.  Generally, the registry key only changes when the name of the configuration changes")]
        public string LastRegistryKey
        {
            // Falls back to the current name when no rename is pending, so it then equals
            // RegistryKey.
            get { return Path.Combine(RootRegistryKey, ((m_strOldName != null) && (m_strOldName != "")) ? m_strOldName : m_strName); }
        }
        #endregion
        #region Event Helpers

        private void FireOnRename()
        {
            if (m_ehOnRename != null)
                m_ehOnRename(this);
        }
        #endregion
        #region Overrides
        public override string ToString()
        {
            // Goes through the Name getter, so with auto reload on, formatting the item can
            // trigger a registry read.
            return string.Format("{0}", Name);
        }
        #endregion
        #region Serialization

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
            // The returned MemoryStream is left positioned at its end, so readers must seek to the
            // start first, as Clone does.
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
            // The cast throws InvalidCastException if the stream holds an object of another type.
            return (ConfigItem)formatter.Deserialize(strm);
        }

        public ConfigItem Clone()
        {
            // The copy carries the same GUID, name, change index and pending old name as the
            // source, but no OnRename subscribers.
            Stream strm = Serialize();
            strm.Seek(0, SeekOrigin.Begin);

            return ConfigItem.Deserialize(strm);
        }
        #endregion
    }
}
