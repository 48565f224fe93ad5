using System;
using System.Collections.Generic;
using System.IO;
using IWshRuntimeLibrary;

namespace Fax.Installation
{
    /// <summary>
    /// Represents an OLE shell link.
    /// </summary>
    [CLSCompliant(true)]
    public class Shortcut
    {
        #region Private types

        /// <summary>
        /// Desktop and CommonApplicationData ignore the program group. AllPrograms, ProgramGroup
        /// and CommonProgramFiles combine it with their base folder.
        /// </summary>
        [CLSCompliant(true)]
        public enum ShortcutLocation
        {
            /// <summary>
            /// The root of the shell hive.
            /// </summary>
            Desktop,

            /// <summary>
            /// The all program group.
            /// </summary>
            AllPrograms,

            /// <summary>
            /// Program group is obtained from client method.
            /// </summary>
            ProgramGroup,

            /// <summary>
            /// The common application data.
            /// </summary>
            CommonApplicationData,

            /// <summary>
            /// The common program files.
            /// </summary>
            CommonProgramFiles
        }

        /// <summary>
        /// Nothing in this class adds entries, so ExpandString only does environment-variable
        /// expansion unless macros are filled elsewhere.
        /// </summary>
        private readonly Dictionary<string, string> macros = new Dictionary<string, string>();

        /// <summary>
        /// Gets or sets where the shortcut is located.
        /// </summary>
        private ShortcutLocation Location { get; set; }

        /// <summary>
        /// Gets or sets the subdirectory to use if location is <see cref="ShortcutLocation.AllPrograms"/>.
        /// </summary>
        private string Subdirectory { get; set; }

        /// <summary>
        /// Gets or sets the path to the binary that the shortcut points to.
        /// </summary>
        private string TargetPath { get; set; }

        /// <summary>
        /// Gets the <see cref="TargetPath" /> with any macros (%AppPath%, %SysPath%, etc) expanded.
        /// </summary>
        private string TargetPathExpanded
        {
            get { return ExpandString(TargetPath); }
        }

        /// <summary>
        /// Gets or sets the name of the shortcut.
        /// </summary>
        private string Name { get; set; }

        /// <summary>
        /// Gets or sets the short comment for the shortcut.
        /// </summary>
        private string Description { get; set; }

        /// <summary>
        /// Gets or sets the arguments for the target.
        /// </summary>
        private string Arguments { get; set; }

        /// <summary>
        /// Gets the <see cref="Arguments" /> with any macros (%AppPath%, %SysPath%, etc) expanded.
        /// </summary>
        private string ArgumentsExpanded
        {
            get { return ExpandString(Arguments); }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Initializes a <see cref="Shortcut"/> object with default members.
        /// </summary>
        public Shortcut()
        {
            Subdirectory = string.Empty;
        }

        /// <summary>
        /// Initializes a <see cref="Shortcut"/> object with the given values.
        /// </summary>
        /// <param name="location">Represents the location of the shortcut.</param>
        /// <param name="subdirectory">Represents the program subdirectory that will house the shortcut.</param>
        /// <param name="targetPath">Represents the target path of the shortcut.</param>
        /// <param name="arguments">Represents the arguments for the target.</param>
        /// <param name="name">Represents the name of the shortcut.</param>
        /// <param name="description">Represents the shortcut's short comment.</param>
        public Shortcut(ShortcutLocation location, string subdirectory, string targetPath, string arguments, string name, string description)
        {
            Location = location;
            Subdirectory = subdirectory;
            TargetPath = targetPath;
            Arguments = arguments;
            Name = name;
            Description = description;
        }

        /// <summary>
        /// Returns the path to where the shortcut lives.
        /// </summary>
        /// <param name="programGroup">Method parameter that should be used if <see cref="ShortcutLocation.ProgramGroup"/> is the location of the shortcut.</param>
        /// <returns>Fully qualified path to where the shortcut lives.</returns>
        public string GetLinkPath(string programGroup)
        {
            string location;

            switch (Location)
            {
                case ShortcutLocation.Desktop:
                    location = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                    break;

                case ShortcutLocation.AllPrograms:
                    // AllPrograms uses the programGroup argument, not Subdirectory, so it builds
                    // the same path as ProgramGroup.
                    location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), programGroup);
                    break;

                case ShortcutLocation.ProgramGroup:
                    location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), programGroup);
                    break;

                case ShortcutLocation.CommonApplicationData:
                    location = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                    break;

                case ShortcutLocation.CommonProgramFiles:
                    location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), programGroup);
                    break;
                default:
                    throw new InvalidOperationException(string.Format("Unsupported ShortcutLocation {0}", Location));
            }

            // Example: Desktop with Name "Probe" gives the desktop folder plus "Probe.lnk".
            location = Path.Combine(location, Name + ".lnk");
            return location;
        }


        /// <summary>
        /// Creates the shortcut based off of the information passed into the constructor.
        /// </summary>
        /// <param name="programGroup">Method parameter that should be used if <see cref="ShortcutLocation.ProgramGroup"/> is the location of the shortcut.</param>
        public void CreateShortcut(string programGroup)
        {
            string linkPath = GetLinkPath(programGroup);
            // Expanded once and reused, so target, working directory and icon all point at the
            // same resolved path.
            string path = TargetPathExpanded;

            var shell = new WshShell();
            IWshShortcut shortcut = (IWshShortcut)shell.CreateShortcut(linkPath);
            shortcut.TargetPath = path;
            shortcut.Arguments = ArgumentsExpanded;
            // Runs the target from its own folder and takes the icon from the target binary.
            shortcut.WorkingDirectory = Path.GetDirectoryName(path);
            shortcut.IconLocation = path;
            shortcut.Description = Description;

            string dir = Path.GetDirectoryName(linkPath);
            // Creates the folder before Save, which fails if the program group folder does not yet
            // exist.
            if (dir != null)
            {
                Directory.CreateDirectory(dir);
            }

            shortcut.Save();
        }

        /// <summary>
        /// Deletes the shortcut based off of the information given in the constructor.
        /// </summary>
        /// <param name="programGroup">Method parameter that should be used if <see cref="ShortcutLocation.ProgramGroup"/> is the location of the shortcut.</param>
        /// <param name="removeEmptyProgramGroup">Determines if the directory should be removed after the shortcut is deleted.</param>
        public void DeleteShortcut(string programGroup, bool removeEmptyProgramGroup = false)
        {
            string fileName = GetLinkPath(programGroup);
            if (fileName != null)
            {
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }

                if (removeEmptyProgramGroup)
                {
                    string path = Path.GetDirectoryName(fileName);
                    if (path != null && Directory.Exists(path))
                    {
                        // Only files are counted, so a folder holding only subfolders is passed to
                        // Directory.Delete, which throws on a non-empty directory.
                        string[] files = Directory.GetFiles(path, "*.*");
                        if (files.Length == 0)
                        {
                            Directory.Delete(path);
                        }
                    }
                }
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Expands any pretend environment variables not defined by Windows.
        /// </summary>
        /// <param name="str">The string with macros to expand.</param>
        /// <returns></returns>
        private string ExpandString(string str)
        {
            foreach (string key in macros.Keys)
            {
                // Custom macros are replaced before Windows expansion, so a macro may expand to
                // text containing %VAR% references. A null string throws here.
                str = str.Replace(key, macros[key]);
            }

            return Environment.ExpandEnvironmentVariables(str);
        }
        #endregion
    }
}
