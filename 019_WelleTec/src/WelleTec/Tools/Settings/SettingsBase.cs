/*
 * Settings base class that stores its own fields in the registry through SerializeAttribute, reads
 * them from XML files, and overrides them from command-line options. A load reads the registry
 * first and the command line second, so command-line values win. Save writes the fields and then
 * bumps a change counter. Refresh compares only that counter with the registry and, when the
 * comparison returns true, repeats the last load using the saved key, arguments and prefix. The
 * static Create methods choose between an XML file named on the command line and a fresh instance
 * loaded from registry and command line.
 */
using System;
using Microsoft.Win32;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Collections.Specialized;
using WelleTec.Tools.Registry;
using WelleTec.Tools.Storage;
using WelleTec.Tools.Text;
using WelleTec.Tools.Types;
using Fax;

namespace WelleTec.Tools.Settings
{
    /// <summary>
    /// Base class for settings stored in the registry, XML files and the command line.
    /// </summary>

    [Serializable]
    public class SettingsBase
    {
        /// <summary>
        /// Name of the command-line option whose value is the XML settings file path used by
        /// Create.
        /// </summary>
        const string OptionSettingsFile = "settings";
        /// <summary>
        /// Default prefix passed to CommandLine.GetOptionsAndValues to select the options that are
        /// mapped onto properties.
        /// </summary>
        const string OptionPrefix = "settings.";
        const string OptionTweakable = "Tweakable";
        /// <summary>
        /// Starts empty, so a Refresh after only a registry load replays the command-line step with
        /// no arguments.
        /// </summary>
        string[] lastArgs = new string[]{};

        [Serialize(OptionTweakable)]
        bool tweakable;
        private const bool DefTweakable = false;

        // ChangeUsn represents a change sequence number associated to a setting
        [Serialize("Change", Group=ChangeGroup)]
        int ChangeUsn = 0;
        public const string ChangeGroup = "Change";  //clients should do nothing with ChangeUSN's
        /// <summary>
        /// Fields in this group are always saved but are loaded only when LoadRegistry runs with
        /// refresh false.
        /// </summary>
        public const string NonRefreshableGroup = "NonRefreshable";

        /// <summary>
        /// Stays null until a LoadRegistry call completes; Refresh throws while it is null.
        /// </summary>
        string lastLoadedRegKey = null;
        string lastOptionPrefix = OptionPrefix;

        [Category("Diagnostics")]
        [DefaultValue(DefTweakable)]
        [Description("Whether the property sheet will be displayed for tweaking settings at run time.")]
        public bool Tweakable
        {
            get
            {
                return tweakable;
            }
            set
            {
                tweakable = value;
            }
        }

        bool RegSerialize(string regKeyPath, SerializeAttribute.Mode mode)
        {
            return SerializeAttribute.Serialize(mode, this, regKeyPath);
        }

        /// <summary>
        /// Passes the group name through to SerializeAttribute.Serialize; otherwise the same as the
        /// overload above.
        /// </summary>
        bool RegSerialize(string regKeyPath, SerializeAttribute.Mode mode, string group)
        {
            return SerializeAttribute.Serialize(mode, this, regKeyPath, group);
        }

        public virtual void LoadRegistry(string regKeyPath, bool refresh)
        {
            //first load the ChangeUSN since this one is important
            RegSerialize(regKeyPath, SerializeAttribute.Mode.Load, ChangeGroup);
            if (!refresh)
            {
                // A refresh skips this group entirely, so those fields keep their in-memory
                // values.
                RegSerialize(regKeyPath, SerializeAttribute.Mode.Load, NonRefreshableGroup); //if refreshing, don't load certain settings (like network credentials)
            }
            RegSerialize(regKeyPath, SerializeAttribute.Mode.Load);
            // Assigned only after all three loads return, so a throwing load leaves the previous
            // key in place for Refresh.
            lastLoadedRegKey = regKeyPath;
        }

        public virtual void Save(string regKeyPath)
        {
            //always save the non refreshable group
            RegSerialize(regKeyPath, SerializeAttribute.Mode.Save, NonRefreshableGroup);
            // The counter is incremented only after the other values are written, and its group is
            // saved last. For example, ChangeUsn 4 is written as 5 once the rest of the settings
            // are stored.
            RegSerialize(regKeyPath, SerializeAttribute.Mode.Save);

            //Update the Change Usn so that listener can detect remote changes
            ChangeUsn++;

            RegSerialize(regKeyPath, SerializeAttribute.Mode.Save, ChangeGroup);
        }

        /// <summary>
        /// compares settings that require restart (changes from remote location), but 
        /// at the same time doesn't look for changes in ChangeGroup
        /// </summary>
        /// <param name="regKeyPath"></param>
        /// <returns></returns>
        public virtual bool Compare(string regKeyPath)
        {
            return RegSerialize(regKeyPath, SerializeAttribute.Mode.Compare);
        }

        public virtual bool Refresh()
        {
            if (lastLoadedRegKey == null)
            {
                throw new InvalidOperationException("Settings cannot be refreshed before they have been loaded");
            }

            // Only the change group is compared. When this returns true, the full reload below
            // runs with refresh true, so the non-refreshable group is not reloaded; Refresh
            // returns true exactly when it reloaded.
            bool retVal = RegSerialize(lastLoadedRegKey, SerializeAttribute.Mode.Compare, ChangeGroup);

            if (retVal)
            {
                // Reuses the stored arguments and prefix, so command-line overrides are reapplied
                // on top of the freshly read registry values.
                Load(lastArgs, lastLoadedRegKey, lastOptionPrefix, true);
            }

            return retVal;
        }

        public void XmlSerialize(string strFileName)
        {
            Serialization.XmlSerialize(this, strFileName);
        }

        static public T XmlDeserialize<T>(string strFileName) where T : SettingsBase
        {
            return (T)XmlDeserialize(typeof(T), strFileName);
        }

        static public SettingsBase XmlDeserialize(Type type, string strFileName)
        {
            return (SettingsBase)Serialization.XmlDeserialize(type, strFileName);
        }

        public void LoadCommandLine(string[] args)
        {
            LoadCommandLine(args, OptionPrefix);
        }

        /// <summary>
        /// Tweakable is assigned unconditionally from whether the Tweakable option is present
        /// (ignore-case on, minimum length 5). This overwrites any value the registry load set for
        /// it.
        /// </summary>
        public virtual void LoadCommandLine(string[] args, string optionPrefix)
        {
            //set(enable) the Tweakable property
            Tweakable = CommandLine.Contains(args, OptionTweakable, true, 5, false);

            NameValueCollection options = CommandLine.GetOptionsAndValues(args, optionPrefix, true);

            // Option names that are not properties of this object are skipped without error.
            for (int optionIndex = 0; optionIndex < options.Count; optionIndex++)
            {
                string property = options.Keys[optionIndex];
                if (Reflections.IsProperty(property, this))
                    Reflections.SetPropertyValue(property, this, options[optionIndex], true);
            }

            // Recorded for Refresh, which replays the last arguments and prefix.
            lastArgs = args;
            lastOptionPrefix = optionPrefix;
        }

        public void Load(string regKeyPath)
        {
            // Environment.GetCommandLineArgs includes the executable path as its first element.
            Load(Environment.GetCommandLineArgs(), regKeyPath, OptionPrefix);
        }

        public void Load(string[] args, string regKeyPath)
        {
            Load(args, regKeyPath, OptionPrefix);
        }

        public void Load(string[] args, string regKeyPath, string optionPrefix)
        {
            Load(args, regKeyPath, optionPrefix, false);
        }

        /// <summary>
        /// A null or empty key skips the registry step and leaves lastLoadedRegKey unchanged. The
        /// command line is always applied afterwards.
        /// </summary>
        public void Load(string[] args, string regKeyPath, string optionPrefix, bool refresh)
        {
            if (!string.IsNullOrEmpty(regKeyPath))
            {
                LoadRegistry(regKeyPath, refresh);
            }

            LoadCommandLine(args, optionPrefix);
        }

        public static T Create<T>(string[] args, string regKeyPath) where T : SettingsBase
        {
            return Create<T>(args, regKeyPath, OptionSettingsFile, OptionPrefix);
        }

        public static T Create<T>(string[] args, string regKeyPath, string optionSettingsFile,string optionsPrefix) where T : SettingsBase
        {
            return (T)Create(typeof(T), args, regKeyPath, optionSettingsFile, optionsPrefix);
        }

        public static SettingsBase Create(Type type, string[] args, string regKeyPath)
        {
            return Create(type, args, regKeyPath, OptionSettingsFile, OptionPrefix);
        }

        public static SettingsBase Create(Type type, string[] args, string regKeyPath, string optionSettingsFile, string optionsPrefix)
        {
            // The empty-string default marks the option as absent. Ignore-case is on and the
            // minimum length is -1.
            string settingsFile = CommandLine.GetOptionValue(args, optionSettingsFile, true, -1, string.Empty);

            //
            // from the command line: get settings from an xml settings file,
            // also get any additional options from the command line

            //
            // from the registry: get settings from the registry
            SettingsBase settings;
            // With an XML file, regKeyPath is not used and only the command line is layered over
            // the deserialized object.
            if (settingsFile!=string.Empty)
            {
                settings=XmlDeserialize(type,settingsFile);
                settings.LoadCommandLine(args,optionsPrefix);
            }
            else
            {
                // Activator.CreateInstance needs a public parameterless constructor on the type.
                settings = (SettingsBase)Activator.CreateInstance(type);
                settings.Load(args, regKeyPath,optionsPrefix);
            }

            return settings;
        }
    }
}
