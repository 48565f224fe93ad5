/*
 * Describes one Windows shortcut file, then writes or removes it. GetLinkPath builds the .lnk path
 * from a special folder chosen by Location, an optional program group and Name. CreateShortcut
 * expands the target and arguments, then writes the file through the Windows Script Host shell
 * object. DeleteShortcut removes the file and can remove a folder left empty. Target and arguments
 * are expanded on each read, first by literal macro replacement and then by environment variables.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.IO;

using IWshRuntimeLibrary;

namespace Fax.Installation
{
	/// <summary>
	/// Encapsulates a Windows shortcut (lnk) file.
	/// </summary>
	[CLSCompliant(true)]
	public class Shortcut
	{
		#region Nested types

		/// <summary>
		/// Desktop and CommonApplicationData put the link directly in that folder; the other three
		/// put it under a program group folder.
		/// </summary>
		[CLSCompliant(true)]
		public enum ShortcutLocation
		{
			Desktop,
			AllPrograms,
			ProgramGroup,
			CommonApplicationData,
			CommonProgramFiles
		}

		#endregion

		#region Properties

		/// <summary>
		/// The location to place the shortcut.
		/// </summary>
		private ShortcutLocation Location { get; set; }

		/// <summary>
		/// A subdirectory within the program directory to place this shortcut.
		/// </summary>
		private string Subdirectory { get; set; }

		private string TargetPath { get; set; }

		/// <summary>
		/// The target path with macros and environment variables expanded.
		/// </summary>
		private string TargetPathExpanded
		{
			get
			{
				// Expanded on every read, so the current environment is used each time.
				return ExpandString(this.TargetPath);
			}
		}

		private string Name { get; set; }

		private string Description { get; set; }

		private string Arguments { get; set; }

		/// <summary>
		/// The command line arguments with macros and environment variables expanded.
		/// </summary>
		private string ArgumentsExpanded
		{
			get
			{
				return ExpandString(this.Arguments);
			}
		}

		#endregion

		private readonly Dictionary<string, string> macros = new Dictionary<string, string>();

		#region Constructors

		public Shortcut()
		{
			this.Subdirectory = string.Empty;
		}

		public Shortcut(ShortcutLocation location, string subdirectory, string targetPath, string arguments, string name, string description)
		{
			this.Location = location;
			this.Subdirectory = subdirectory;
			this.TargetPath = targetPath;
			this.Arguments = arguments;
			this.Name = name;
			this.Description = description;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Returns the full path to the shortcut.
		/// Has trailing '.lnk'.
		/// </summary>
		/// <returns></returns>
		/// <param name="programGroup"></param>
		public string GetLinkPath(string programGroup)
		{			
			string linkPath;

			// With Location ProgramGroup, programGroup "Fax" and Name "Viewer", the result is the
			// user's Programs folder followed by Fax\Viewer.lnk; Desktop and CommonApplicationData
			// ignore programGroup.
			switch (this.Location)
			{
				case ShortcutLocation.Desktop:
					linkPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
					break;
				case ShortcutLocation.AllPrograms:
					linkPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), programGroup);
					break;
				case ShortcutLocation.ProgramGroup:
					linkPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), programGroup);
					break;
				case ShortcutLocation.CommonApplicationData:
					linkPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
					break;
				case ShortcutLocation.CommonProgramFiles:
					linkPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), programGroup);
					break;
				default:
					throw new InvalidOperationException(string.Format("Unsupported ShortcutLocation {0}", this.Location));
			}

			linkPath = Path.Combine(linkPath, this.Name + ".lnk");

			return linkPath;
		}

		private string ExpandString(string str)
		{
			// Each macro key is replaced literally wherever it appears before %NAME% environment
			// variables are expanded, so a macro value may itself contain environment variables.
			foreach (string s in this.macros.Keys)
				str = str.Replace(s, this.macros[s]);

			return Environment.ExpandEnvironmentVariables(str);
		}

		/// <summary>
		/// Creates a new shortcut.
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
		public void CreateShortcut(string programGroup)
		{
			string linkPath = this.GetLinkPath(programGroup);
			string targetPathExpanded = this.TargetPathExpanded;
			WshShell shell = new WshShell();				
			var shortcut = (IWshShortcut)shell.CreateShortcut(linkPath);
			shortcut.TargetPath = targetPathExpanded;
			shortcut.Arguments = this.ArgumentsExpanded;
			// The working directory is the target's own folder, and the icon is read from the
			// target file itself.
			shortcut.WorkingDirectory = Path.GetDirectoryName(targetPathExpanded);
			shortcut.IconLocation = targetPathExpanded;
			shortcut.Description = this.Description;
			if (linkPath != null)
			{
				// The link's folder is created first so the program group folder exists before
				// Save writes the file; CreateDirectory does nothing if it already exists.
				string fullName = Path.GetDirectoryName(linkPath);
				if (fullName != null)
					Directory.CreateDirectory(fullName);
			}
			shortcut.Save();
		}

		/// <summary>
		/// Deletes the shortcut if it exists.
		/// </summary>
		/// <param name="programGroup"></param>
		/// <param name="removeEmptyProgramGroup"></param>
		public void DeleteShortcut(string programGroup, bool removeEmptyProgramGroup = false)
		{
			string linkPath = this.GetLinkPath(programGroup);

			if (linkPath != null)
			{
				// Deleting a shortcut that does not exist is not an error.
				if (File.Exists(linkPath))
					File.Delete(linkPath);

				if (removeEmptyProgramGroup)
				{
					string dirPath = Path.GetDirectoryName(linkPath);
					if (dirPath != null && Directory.Exists(dirPath))
					{
						// Only files are counted; Directory.Delete without recursion throws
						// IOException if the folder still holds subdirectories.
						string[] files = Directory.GetFiles(dirPath, "*.*");

						if (files.Length == 0)
						{
							Directory.Delete(dirPath);
						}
					}
				}
			}
		}

		#endregion
	}
}
