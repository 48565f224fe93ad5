/*
 * Storage provider that saves the whole Settings object to a single XML file. On load it
 * deserializes a separate copy and copies each requested value across by field name.
 */
using System.IO;
using Fax.Diagnostics;
using WelleTec.Tools.Storage;

namespace WelleTec.Tools.Settings
{
    public class SettingsXmlFileStorageProvider : ISettingsStorageProvider
    {
        string filePath;
        string computer;

        public SettingsXmlFileStorageProvider(string filePath)
        {
            this.filePath = filePath;
        }

        #region ISettingsStorageProvider Members

        public void Save(Settings settings, SettingsValueCollection values)
        {
            // The values argument is ignored; the entire object is written.
            Serialization.XmlSerialize(settings, filePath);
        }

        public void Load(Settings settings, SettingsValueCollection values)
        {
            // A missing file leaves every value as it was; any other exception propagates.
            try
            {
                Settings loadedSettings = (Settings)Serialization.XmlDeserialize(settings.GetType(), filePath);

                SettingsValueCollection loadedValues = loadedSettings.GetSettings(null);

                foreach (SettingsValue value in values)
                {
                    // Only the requested values are updated, through SetLoadedValue so they are
                    // not marked modified. A name missing from the loaded copy throws
                    // KeyNotFoundException.
                    value.SetLoadedValue(loadedValues[value.Name].GetGeneralValue());
                }
            }
            catch (FileNotFoundException)
            {
                // do nothing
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
    }
}
