using System;
using System.Collections.Generic;
using System.IO;

namespace WelleTec.Install.Base
{
	/// <summary>
	/// Creates a shortcut (link) on the machine.
	/// The Target Path and Arguments properties can be macros and environment variables.
	/// </summary>
    public class Shortcut
    {
        /// <summary>
        /// These macro tokens are replaced literally in TargetPath and Arguments before environment
        /// variables are expanded.
        /// </summary>
        private const string installFolderMacroKey = "$(InstallFolder)";
        private const string suidMacroKey = "$(SUID)";
        private readonly Dictionary<string, string> _macros = new Dictionary<string, string>();
		private string _Subdirectory = String.Empty;

		/// <summary>
		/// Initializes a new blank instance of the <see cref="Shortcut"/> class.
		/// </summary>
        public Shortcut()
        {
        }

		/// <summary>
		/// Initializes a new instance of the <see cref="Shortcut"/> class based on the provided parameters.
		/// </summary>
		/// <param name="location">The <see cref="ShortcutLocation"/> indicating where to create the shortcut</param>
		/// <param name="subdirectory">The subdirectory, if any, relative to the <paramref name="location"/></param>
		/// <param name="targetPath">The full path to the executable/file the shortcut will launch</param>
		/// <param name="arguments">The command line arguments to supply when the shortcut is executed</param>
		/// <param name="name">The name of the shortuct</param>
		/// <param name="description">A description of the shortcut</param>
        public Shortcut(Fax.Installation.Shortcut.ShortcutLocation location, string subdirectory, string targetPath, string arguments, string name, string description)
        {
            Location = location;
			Subdirectory = subdirectory;
            TargetPath = targetPath;
            Arguments = arguments;
            Name = name;
            Description = description;
        }

		///<summary>
		///Gets or sets the <see cref="Fax.Installation.Shortcut.ShortcutLocation"/>
		///</summary>
		public Fax.Installation.Shortcut.ShortcutLocation Location { get; set; }

		///<summary>
		///Gets or sets the subdirectory, if any, relative to the <see cref="Location"/>
		///</summary>
		public string Subdirectory
		{
			get { return _Subdirectory; }
			set { _Subdirectory = value; }
		}

		///<summary>
		///Gets or sets the unexpanded full path to the executable/file the shortcut will launch
		///</summary>
		public string TargetPath { get; set; }

		/// <summary>
		/// Gets the value of the <see cref="TargetPath"/> after expanding any macros and environment variables.
		/// </summary>
		public string TargetPathExpanded
		{
			// TargetPath must not be null when this is read, because expansion calls Replace on
			// it.
			get { return this.ExpandString(this.TargetPath); }
		}

        public string InstallFolder
        {
            // Reading InstallFolder or Suid before it has been set throws KeyNotFoundException,
            // since the dictionary holds only keys that were assigned.
            get { return _macros[installFolderMacroKey]; }
            set { _macros[installFolderMacroKey] = value; }
        }
        public string Suid
        {
            get { return _macros[suidMacroKey]; }
            set { _macros[suidMacroKey] = value; }
        }

		///<summary>
		///Gets or sets the name of the shortcut
		///</summary>
		public string Name { get; set; }
		
		///<summary>
		///Gets or sets a description of the shortcut
		///</summary>
		public string Description { get; set; }
		
		///<summary>
		///Gets or sets the unexpanded command line arguments to supply when the shortcut is executed
		///</summary>
        public string Arguments { get; set; }
		
		/// <summary>
		/// Gets the value of the <see cref="Arguments"/> after expanding any macros and environment variables.
		/// </summary>
		public string ArgumentsExpanded
		{
			get { return this.ExpandString(this.Arguments); }
		}

		/// <summary>
		/// Get the full path to the shortcut (link) file.
		/// </summary>
		/// <param name="programGroup">The program group (desktop shortcuts ignore this parameter)</param>
		/// <returns>String containing the full path to the link file.</returns>
		/// <exception cref="InvalidOperationException">A shortcut <see cref="Location"/> condition is not gracefully handled</exception>
		public string GetLinkPath(string programGroup)
		{
			string path;
			switch (Location)
			{
				// Desktop and CommonAppData ignore programGroup. The other locations put the link
				// inside a folder with that name.
				case Fax.Installation.Shortcut.ShortcutLocation.Desktop:
					path = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
					break;
				case Fax.Installation.Shortcut.ShortcutLocation.ProgramsAllUsers:
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms), programGroup);
					break;
				case Fax.Installation.Shortcut.ShortcutLocation.ProgramsCurrentUser:
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), programGroup);
					break;
				case Fax.Installation.Shortcut.ShortcutLocation.CommonAppData:
					path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
					break;
				case Fax.Installation.Shortcut.ShortcutLocation.CommonProgramFiles:
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), programGroup);
					break;
				default:
					throw new InvalidOperationException(String.Format("Unsupported ShortcutLocation {0}", Location));
			}

			// The link file name is Name plus ".lnk", so "FaxUtil" gives "FaxUtil.lnk".
			return Path.Combine(path, Name + ".lnk");
		}

		private string ExpandString(string str)
		{
			// Macros are replaced first, so any %VAR% text inside a macro value is expanded by the
			// environment step afterwards.
			foreach (string key in _macros.Keys)
			{
				str = str.Replace(key, _macros[key]);
			}
			return Environment.ExpandEnvironmentVariables(str);
		}

        /// <summary>
        /// Creates the shortcut using the current properties
        /// </summary>
        /// <param name="programGroup">Name of the group (or folder) for the shortcut</param>
        public void CreateShortcut(string programGroup)
        {
			// Expand any environment variables, macros, etc. in the properties
            Fax.Installation.Shortcut expandedShortcut = new Fax.Installation.Shortcut(Location, Subdirectory, TargetPathExpanded, ArgumentsExpanded, Name, Description);

			// Create the shortcut
			expandedShortcut.CreateShortcut(programGroup);
        }

		/// <summary>
		/// Remove the shortcut
		/// </summary>
		/// <param name="programGroup">Name of the group (or folder) for the shortcut</param>
		public void DeleteShortcut(string programGroup)
		{
			string path = GetLinkPath(programGroup);
			if (File.Exists(path))
			{
				WelleTec.Tools.IO.File.Delete(path, true);

				// Programs.ToString() is the enum name "Programs", so this is a plain text test on
				// the path, not a lookup of the Programs folder.
				if (path.Contains(Environment.SpecialFolder.Programs.ToString()))
				{
					// Strips the file name to get the group folder. That folder is removed only
					// when no files remain. Directory.Delete without recursion also throws if
					// subfolders remain.
					int lastPosToPath = path.LastIndexOf("\\");
					path = path.Substring(0, lastPosToPath);

					if ((Directory.GetFiles(path, "*.*").Length == 0) && (Directory.Exists(path)))
						Directory.Delete(path);
				}
			}
		}
    }
}
