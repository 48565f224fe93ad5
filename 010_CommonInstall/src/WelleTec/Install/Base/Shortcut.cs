using System;
using System.Collections.Generic;
using System.IO;

using WelleTec.Tools.Localization;
using WelleTec.Tools.Registry;

namespace WelleTec.Install.Base
{
    /// <summary>
    /// Holds data for a shortcut
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Shortcut
    {
        #region Fields
        private Fax.Installation.Shortcut.ShortcutLocation _Location;
        private string _TargetPath;
        private string _Name;
        private string _Description;
        private string _Arguments;
        /// <summary>
        /// Subdirectory within programGroup or wherever the other shortcut location specifies
        /// </summary>
        private string _Subdirectory = string.Empty;

        /// <summary>
        /// Macros that TargetPath and Arguments expand before any environment variables
        /// are expanded using System.Environment.ExpandEnvironmentVariables.
        /// </summary>
        private readonly Dictionary<string, string> _macros;
        /// <summary>
        /// Macro keys are replaced literally before environment variables are expanded.
        /// </summary>
        private const string installFolderMacroKey = "$(InstallFolder)";
        private const string suidMacroKey = "$(SUID)";
        #endregion

        /// <summary>
        /// Constructs a shortcut
        /// </summary>
        public Shortcut()
        {
            _macros = new Dictionary<string, string>();
        }

        /// <summary>
        /// Constructs a shortcut
        /// </summary>
        public Shortcut(Fax.Installation.Shortcut.ShortcutLocation location, string subdirectory, string targetPath, string arguments,
                        string name, string description)
        {
            // The properties are set before _macros is created, and none of these setters touches
            // it.
            Location = location;
            Subdirectory = subdirectory;
            TargetPath = targetPath;
            Arguments = arguments;
            Name = name;
            Description = description;
            _macros = new Dictionary<string, string>();
        }

        #region Properties

        /// <summary>
        /// Gets or sets the shortcut location
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public Fax.Installation.Shortcut.ShortcutLocation Location
        {
            [System.Runtime.InteropServices.ComVisible(false)]
            get { return _Location; }
            [System.Runtime.InteropServices.ComVisible(false)]
            set { _Location = value; }
        }

        /// <summary>
        /// Gets or sets a subdirectory within the shortcut location
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public string Subdirectory
        {
            [System.Runtime.InteropServices.ComVisible(false)]
            get { return _Subdirectory; } [System.Runtime.InteropServices.ComVisible(false)] set { _Subdirectory = value; }
        }

        /// <summary>
        /// Gets or sets the file to link the shortcut to
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public string TargetPath
        {
            [System.Runtime.InteropServices.ComVisible(false)]
            get { return _TargetPath; }
            [System.Runtime.InteropServices.ComVisible(false)]
            set { _TargetPath = value; }
        }

        /// <summary>
        /// Gets the target path converted into text where any tags are replaced. Used for the install path and GUID
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public string TargetPathExpanded
        {
            [System.Runtime.InteropServices.ComVisible(false)]
            get { return ExpandString(TargetPath); }
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        public string InstallFolder
        {
            [System.Runtime.InteropServices.ComVisible(false)]
            get
            {
                // Throws KeyNotFoundException if the value was never set.
                return _macros[installFolderMacroKey];
            }
            [System.Runtime.InteropServices.ComVisible(false)]
            set
            {
                _macros[installFolderMacroKey] = value;
            }
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        public string Suid
        {
            [System.Runtime.InteropServices.ComVisible(false)]
            get
            {
                // Throws KeyNotFoundException if the value was never set.
                return _macros[suidMacroKey];
            }
            [System.Runtime.InteropServices.ComVisible(false)]
            set
            {
                _macros[suidMacroKey] = value;
            }
        }
        /// <summary>
        /// Gets or sets the name of the shortcut/description
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public string Name
        {
            [System.Runtime.InteropServices.ComVisible(false)]
            get { return _Name; }
            [System.Runtime.InteropServices.ComVisible(false)]
            set { _Name = value; }
        }

        /// <summary>
        /// Gets or sets the description of the shortcut
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public string Description
        {
            [System.Runtime.InteropServices.ComVisible(false)]
            get { return _Description; }
            [System.Runtime.InteropServices.ComVisible(false)]
            set { _Description = value; }
        }

        /// <summary>
        /// Gets or sets the arguments to use in executing the shortcut when invoked
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public string Arguments
        {
            [System.Runtime.InteropServices.ComVisible(false)]
            get { return _Arguments; }
            [System.Runtime.InteropServices.ComVisible(false)]
            set { _Arguments = value; }
        }

        /// <summary>
        /// Gets the arguments to use in executing the shortcut when invoked, from which
        /// the text may contain tags. Those tags are expanded at run-time
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public string ArgumentsExpanded
        {
            [System.Runtime.InteropServices.ComVisible(false)]
            get { return ExpandString(Arguments); }
        }
        #endregion

        /// <summary>
        /// Returns the path where the link (shortcut) is or will be placed
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public string GetLinkPath(string programGroup)
        {
            // The path is the location folder plus programGroup, where the location uses one, with
            // Name.lnk appended. Subdirectory is not part of it.
            string linkPath;
            switch (Location)
            {
                case Fax.Installation.Shortcut.ShortcutLocation.Desktop:
                    linkPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory);
                    break;
                case Fax.Installation.Shortcut.ShortcutLocation.AllPrograms:
                    linkPath =
                        System.IO.Path.Combine(
                            System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonPrograms), programGroup);
                    break;
                case Fax.Installation.Shortcut.ShortcutLocation.ProgramGroup:
                    linkPath =
                        System.IO.Path.Combine(
                            System.Environment.GetFolderPath(System.Environment.SpecialFolder.Programs), programGroup);
                    break;
                case Fax.Installation.Shortcut.ShortcutLocation.CommonApplicationData:
                    linkPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
                    break;
                case Fax.Installation.Shortcut.ShortcutLocation.CommonProgramFiles:
                    linkPath =
                        System.IO.Path.Combine(
                            System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonProgramFiles),
                            programGroup);
                    break;
                default:
                    throw new System.InvalidOperationException(string.Format("Unsupported ShortcutLocation {0}",
                                                                             Location));
            }
            // A null Name gives ".lnk".
            linkPath = System.IO.Path.Combine(linkPath, Name + ".lnk");

            return linkPath;
        }

        private string ExpandString(string str)
        {
            // Macros expand in dictionary order, so a macro value that holds another key may or
            // may not get expanded too. A null str throws here.
            foreach (string key in _macros.Keys)
            {
                str = str.Replace(key, _macros[key]);
            }
            return System.Environment.ExpandEnvironmentVariables(str);
        }

        /// <summary>
        /// Creates a shortcut on the desktop or in a program group
        /// </summary>
        /// <param name="programGroup">Program group for shortcut if link type is programGroup or location type is CommonPrograms.</param>
        [System.Runtime.InteropServices.ComVisible(false)]
        public void CreateShortcut(string programGroup)
        {
            // The target path and the arguments are both passed with their tags expanded.
            var newShortcut = new Fax.Installation.Shortcut(Location, Subdirectory, TargetPathExpanded, Arguments == null ? null : ArgumentsExpanded, Name, Description);
            newShortcut.CreateShortcut(programGroup);
        }

        /// <summary>
        /// Deletes the shortcut from the desktop or program group
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public void DeleteShortcut(string programGroup)
        {
            string linkPath = GetLinkPath(programGroup);

            if (!File.Exists(linkPath)) return;
            WelleTec.Tools.IO.File.Delete(linkPath, true);

            // This tests the enum name text "Programs" in the path, not the real folder path.
            if (!linkPath.Contains(Environment.SpecialFolder.Programs.ToString())) return;
            // we're removing a "folder", check if we need to remove the directory also....
            // get the folder name
            int lastSepChange = linkPath.LastIndexOf("\\");
            linkPath = linkPath.Substring(0, lastSepChange);
            // GetFiles runs before the Exists check, so it throws if the folder is missing.
            // Subfolders are not counted, and Directory.Delete then fails if any remain.
            if (Directory.GetFiles(linkPath, "*.*").Length==0 && Directory.Exists(linkPath))
                Directory.Delete(linkPath);
        }
    }
}
