/*
 * Storage provider that keeps each setting as a registry value named by its StorageId. The value
 * sits under the provider's base key, or under the key a SettingRegistryStorage attribute names
 * for that field. Setting Computer prefixes both kinds of path with \\ and the machine name. Load
 * passes each value's current contents as the fallback to RegistryUtil.GetValue, and
 * SetLoadedValue then clears the modified state.
 */
using Fax.Diagnostics;
using WelleTec.Tools.Registry;
using WelleTec.Tools.Types;

namespace WelleTec.Tools.Settings
{
    public class SettingsRegistryStorageProvider : ISettingsStorageProvider
    {
        string registryKeyBasePath;
        string computer;

        public SettingsRegistryStorageProvider(string registryKeyBasePath)
        {
            this.registryKeyBasePath = registryKeyBasePath;
        }

        #region ISettingsStorageProvider Members

        public void Save(Settings settings, SettingsValueCollection values)
        {
            // Only the base key is created here; per-field paths from attributes go straight to
            // SetValue.
            RegistryUtil.Create(RegistryKeyBasePath);
            foreach (SettingsValue value in values)
            {
                string valuePath = GetValueRegistryPath(value);
                RegistryUtil.SetValue(valuePath, value.StorageId, value.GetSavedValue());
            }
        }

        /// <summary>
        /// Uses the attribute path when it is present and not null, otherwise the base path. For
        /// example, Computer "srv" with attribute path "\Software\A" yields "\\srv\Software\A".
        /// </summary>
        string GetValueRegistryPath(SettingsValue value)
        {
            SettingRegistryStorageAttribute attr = value.GetCustomAttribute<SettingRegistryStorageAttribute>(null);
            if (attr != null && attr.RegistryKeyPath != null)
            {
                if (!string.IsNullOrEmpty(Computer))
                {
                    return @"\\" + Computer + attr.RegistryKeyPath;
                }
                return attr.RegistryKeyPath;
            }
            else
            {
                return RegistryKeyBasePath;
            }
        }

        public void Load(Settings settings, SettingsValueCollection values)
        {
            foreach (SettingsValue value in values)
            {
                string valuePath = GetValueRegistryPath(value);
                // The current value, usually the default, is the fallback passed to
                // RegistryUtil.GetValue.
                value.SetLoadedValue(RegistryUtil.GetValue(valuePath, value.StorageId, value.GetGeneralValue()));
            }
        }

        public bool IsReadOnly()
        {
            return false;
        }
        #endregion

        public string Computer
        {
            get
            {
                return computer;
            }
            set
            {
                computer = value;
            }
        }

        /// <summary>
        /// This is usually something like HKEY_LOCAL_MACHINE\Software\Company\Product
        /// </summary>
        public string RegistryKeyBasePath
        {
            // Same machine prefix rule as GetValueRegistryPath, applied to the base path.
            get
            {
                if (string.IsNullOrEmpty(computer))
                    return registryKeyBasePath;
                else
                    return @"\\" + computer + registryKeyBasePath;
            }
        }
    }
}
