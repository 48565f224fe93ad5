/*
 * Base class for settings objects. Their fields, tagged with Serialize, are read from and written
 * to a registry key, overridden by "prefix+property=value" command-line options, or read from an
 * XML file. Tagged fields fall into the Change group (a counter that every Save increments), the
 * NonRefreshable group (read only on a first load) and the remaining, ungrouped fields. Refresh
 * compares just the Change group against the key last loaded and, when it differs, replays the
 * last Load with the stored arguments. Create chooses between an XML file named on the command
 * line and a fresh instance loaded from the registry and command line.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using WelleTec.Tools.Registry;

#endregion

namespace WelleTec.Tools
{
    [SuppressMessage("Microsoft.Maintainability", "CA1026:DefaultParametersShouldNotBeUsed")]
    [Serializable]
    public class SettingsBase
    {
        #region Members (Arguments)

        /// <summary>
        /// Name of the command-line option whose value is a path to an XML settings file; Create
        /// checks for it.
        /// </summary>
        private const string OptionSettingsFile = "settings";   // Display help.
        /// <summary>
        /// Default prefix marking command-line options that set properties on this object.
        /// </summary>
        private const string OptionPrefix = "settings.";        // Prefix for pseudo-collection.
        
        /// <summary>
        /// Used both as the registry value name for tweakable and as the command-line flag that
        /// sets Tweakable.
        /// </summary>
        private const string OptionTweakable = "Tweakable";
        private const bool DefTweakable = false;
        
        #endregion

        #region Members (Fields)

        /// <summary>
        /// Stored in the ungrouped set, so Load with refresh also reloads it.
        /// </summary>
        [Serialize(OptionTweakable)]
        private bool tweakable = false;

        #endregion

        #region Shared Fields

        /// <summary>
        /// Group holding only ChangeUsn. Refresh compares this group to decide whether to reload.
        /// </summary>
        public const string ChangeGroup = "Change";
        /// <summary>
        /// Group loaded only when refresh is false, that is, on a first load.
        /// </summary>
        public const string NonRefreshableGroup = "NonRefreshable";

        #endregion

        #region Xml Serialization

        /// <summary>
        /// Change counter stored as "Change". Save increments it, and Refresh detects changes in
        /// the registry only through this value.
        /// </summary>
        [Serialize("Change", Group = ChangeGroup)]
        private int ChangeUsn = 0;
        
        #endregion

        #region Properties

        // These properties are NOT refreshed via LoadRegistry / Refresh.

        /// <summary>
        /// Determines whether settings can be tweaked at run time,
        /// by default, is false.
        /// </summary>
        [Description("Whether the property sheet will be displayed for tweaking settings at run time.")]
        [Category("Diagnostics")]
        [DefaultValue(false)]
        public bool Tweakable
        { 
            get { return tweakable; }
            set { tweakable = value; }
        }

        #endregion

        #region Operations: Registry

        /// <summary>
        /// Serializes the ungrouped fields. The overload below limits the work to one named group.
        /// </summary>
        private bool RegSerialize(string regKeyPath, SerializeAttribute.Mode mode)
        {
            return SerializeAttribute.Serialize(mode, this, regKeyPath);
        }
        private bool RegSerialize(string regKeyPath, SerializeAttribute.Mode mode, string group)
        {
            return SerializeAttribute.Serialize(mode, this, regKeyPath, group);
        }

        #region Override: LoadRegistry, Save, Compare, Refresh

        /// <summary>
        /// With refresh true the NonRefreshable group is skipped. Only this method sets
        /// lastLoadedRegKey, and Refresh depends on it.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", 
            MessageId = "WelleTec.Tools.Registry.SerializeAttribute.Serialize(WelleTec.Tools.Registry.SerializeAttribute.Mode,System.Object,System.String)")]
        public virtual void LoadRegistry(string regKeyPath, bool refresh)
        {
            // Must load change group first so as to not have 
            // an infinite refersh loop. (Change leads to refresh).
            RegSerialize(regKeyPath, SerializeAttribute.Mode.Load, ChangeGroup);

            // Load non-refreshable settings?
            if (!refresh)
                RegSerialize(regKeyPath, SerializeAttribute.Mode.Load, NonRefreshableGroup);

            // Now load everything else...
            RegSerialize(regKeyPath, SerializeAttribute.Mode.Load);

            // Keep track so Refresh knows what regkey path to compare.
            lastLoadedRegKey = regKeyPath;
        }
        
        /// <summary>
        /// The counter is incremented and written last, so the stored Change value moves only after
        /// the other values are written, and Refresh keys on that value.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", 
            MessageId = "WelleTec.Tools.Registry.SerializeAttribute.Serialize(WelleTec.Tools.Registry.SerializeAttribute.Mode,System.Object,System.String)")]
        public virtual void Save(string regKeyPath)
        {
            // Save everything, but non-refreshable stuff.
            RegSerialize(regKeyPath, SerializeAttribute.Mode.Save, NonRefreshableGroup);
            RegSerialize(regKeyPath, SerializeAttribute.Mode.Save);

            // Increment this AFTER non-refreshables are set.
            ChangeUsn++;
            RegSerialize(regKeyPath, SerializeAttribute.Mode.Save, ChangeGroup);
        }

        /// <summary>
        /// Compares the ungrouped fields with the given key and returns Serialize's result in
        /// Compare mode. It does not use or change lastLoadedRegKey.
        /// </summary>
        public virtual bool Compare(string regKeyPath)
        {
            bool differences = RegSerialize(regKeyPath, SerializeAttribute.Mode.Compare);
            return differences;
        }

        /// <summary>
        /// Throws when nothing was loaded from the registry. That includes a Load with an empty
        /// regKeyPath and an instance created from an XML file.
        /// </summary>
        public virtual bool Refresh()
        {
            if (lastLoadedRegKey == null)
                throw new InvalidOperationException(
                    "Settings cannot be refreshed before they have been loaded");

            // Example: ChangeUsn is 4 in memory and 5 in the key, so differences is true. Load
            // then runs with refresh true: it reads the Change group (now 5) and the ungrouped
            // fields, and skips NonRefreshable.
            bool differences = RegSerialize(lastLoadedRegKey, SerializeAttribute.Mode.Compare, ChangeGroup);
            if (differences)                
                Load(lastArgs, lastLoadedRegKey, lastOptionPrefix, true);

            return differences;
        }

        #endregion

        #endregion

        #region Operations: Xml

        public void XmlSerialize(string strFileName)
        {
            Serialization.XmlSerialize(this, strFileName);
        }

        /// <summary>
        /// Casts the result of the Type overload to T, so a file holding another SettingsBase type
        /// fails at the cast.
        /// </summary>
        public static T XmlDeserialize<T>(string strFileName) where T : SettingsBase
        {
            return (T) XmlDeserialize(typeof(T), strFileName);
        }

        public static SettingsBase XmlDeserialize(Type type, string strFileName)
        {
            return (SettingsBase)Serialization.XmlDeserialize(type, strFileName);
        }

        #endregion

        #region Operations: Load

        public void LoadCommandLine(string[] args)
        {
            LoadCommandLine(args, OptionPrefix);
        }

        /// <summary>
        /// Tweakable is assigned from the flag check on every call, so a value loaded earlier from
        /// the registry or XML is replaced by that result.
        /// </summary>
        public virtual void LoadCommandLine(string[] args, string optionPrefix)
        {
            // Automatically detected flags...
            Tweakable = CommandLine.Contains(args, OptionTweakable, true, 5, false);

            // Pluralize to "<optionPrefix></option>=<value>"
            System.Collections.Specialized.NameValueCollection props = CommandLine.GetOptionsAndValues(args, optionPrefix, true);
            // Only keys that name an existing property of this object are applied; others are
            // ignored.
            for (int i = 0; i < props.Count; ++i)
            {
                string option = props.Keys[i];
                if (Reflections.IsProperty(option, this))
                    Reflections.SetPropertyValue(option, this, props[i], true);
            }

            // Track whether settings were setup from passed in args.
            lastArgs = args;
            // The arguments and prefix are recorded so that Refresh can replay them.
            lastOptionPrefix = optionPrefix;
        }

        public void Load(string regKeyPath)
        {
            // Uses the process's own arguments, from Environment.GetCommandLineArgs.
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
        /// An empty or null regKeyPath skips the registry. The command line is always applied last,
        /// so its options override registry values.
        /// </summary>
        public void Load(string[] args, string regKeyPath, string optionPrefix, bool refresh)
        {
            if (!string.IsNullOrEmpty(regKeyPath))
                LoadRegistry(regKeyPath, refresh);

            LoadCommandLine(args, optionPrefix);
        }

        /// <summary>
        /// Create a new instance of <typeparamref name="T"/>.
        /// </summary>
        /// <returns>A new instance of <typeparamref name="T"/>.</returns>
        public static T Create<T>(string[] args, string regKeyPath) 
            where T : SettingsBase
        {
            // Uses the default "settings" option name and "settings." prefix.
            return Create<T>(args, regKeyPath, OptionSettingsFile, OptionPrefix);
        }
        public static T Create<T>(string[] args, string regKeyPath, string optionSettingsFile, string optionsPrefix)
            where T : SettingsBase
        {
            return (T)Create(typeof(T), args, regKeyPath, optionSettingsFile, optionsPrefix);
        }

        public static SettingsBase Create(Type type, string[] args, string regKeyPath)
        {
            return Create(type, args, regKeyPath, OptionSettingsFile, OptionPrefix);
        }

        public static SettingsBase Create(Type type, string[] args, string regKeyPath, string optionSettingsFile, string optionsPrefix)
        {
            // Returns string.Empty when the option is absent, which selects the registry branch
            // below.
            string settingsFile = CommandLine.GetOptionValue(
                args, optionSettingsFile, true, -1, string.Empty);

            SettingsBase settings;
            // A file-based instance gets only command-line overrides and no registry load, so
            // Refresh on it throws.
            if (settingsFile != string.Empty)
            {
                settings = XmlDeserialize(type, settingsFile);
                settings.LoadCommandLine(args, optionsPrefix);
            }
            else
            {
                // The type needs a public parameterless constructor.
                settings = (SettingsBase)Activator.CreateInstance(type);
                settings.Load(args, regKeyPath, optionsPrefix);
            }

            return settings;
        }

        #endregion

        #region Fields

        // Registry key path and option prefix of the last load, used by Refresh.
        private string lastLoadedRegKey;
        /// <summary>
        /// Both fields are null until the first registry load or command-line load sets them.
        /// </summary>
        private string lastOptionPrefix;

        // Track our args if passed in so refresh can use and seek back out.
        private string[] lastArgs = new string[] {};

        #endregion

    }
}
