/*
 * Storage provider that reads setting values from a string array of command-line arguments and, on
 * save, replaces that array with entries for the non-default values. Each value's options come
 * from its SettingCommandLineStorage attributes. When a value has none, a default option named
 * after its StorageId is used. Load converts the option text to the value's underlying type with
 * Convert.ChangeType, and boolean settings also accept the bare option as a flag.
 */
using System;
using System.Collections.Generic;
using WelleTec.Tools.Text;

namespace WelleTec.Tools.Settings
{
    public class SettingsCommandLineStorageProvider : ISettingsStorageProvider
    {
        /// <summary>
        /// Replaced wholesale by Save, so after a save Args holds the generated "option:value"
        /// strings rather than the arguments passed in.
        /// </summary>
        string[] args;
        string computer;

        public string[] Args
        {
            get
            {
                return args;
            }
        }

        public SettingsCommandLineStorageProvider(string[] args)
        {
            this.args = args;
        }

        #region ISettingsStorageProvider Members
        public void Save(Settings settings, SettingsValueCollection values)
        {
            List<string> savedArgs = new List<string>();

            foreach (SettingsValue value in values)
            {
                if (!value.IsDefaultValue())
                {
                    SettingCommandLineStorageAttribute attr = value.GetCustomAttribute<SettingCommandLineStorageAttribute>(new SettingCommandLineStorageAttribute(value.StorageId));
                    // Only the first attribute is used here, while Load walks them all. For
                    // example, option "Port" with saved value 8080 produces "Port:8080".
                    savedArgs.Add(string.Format("{0}:{1}", attr.Option, value.GetSavedValue()));
                }
            }

            args = savedArgs.ToArray();
        }

        public void Load(Settings settings, SettingsValueCollection values)
        {
            foreach (SettingsValue value in values)
            {
                foreach (SettingCommandLineStorageAttribute attr in value.GetCustomAttributes<SettingCommandLineStorageAttribute>(new SettingCommandLineStorageAttribute(value.StorageId)))
                {
                    if (attr.Enabled)
                    {
                        string val = CommandLine.GetOptionValue(args, attr.Option, attr.IgnoreCase, attr.MinLength, null);
                        if (val == null && value.GetUnderlyingValueType() == typeof(bool))
                        {
                            // A bool setting with no value text becomes true when the bare option
                            // is present. Absence leaves the value untouched, so this path never
                            // sets false.
                            val = CommandLine.Contains(args, attr.Option, attr.IgnoreCase, attr.MinLength, false) ? "true" : null;
                        }
                        if (val != null)
                        {
                            // Each enabled attribute that finds text overwrites the value, so the
                            // last one processed wins. Convert.ChangeType throws on text it cannot
                            // parse for the target type.
                            value.SetLoadedValue(Convert.ChangeType(val, value.GetUnderlyingValueType()));
                        }
                    }
                }
            }
        }

        public bool IsReadOnly()
        {
            return false;
        }
        #endregion

        /// <summary>
        /// Stored only; neither Load nor Save here reads it.
        /// </summary>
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
