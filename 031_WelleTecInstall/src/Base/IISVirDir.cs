using System;
using System.DirectoryServices;
using WelleTec.Tools.Diagnostics;

namespace WelleTec.Install.Base
{
	/// <summary>
	/// Helper class for creating IIS Virtual directories and setting permission and key attributes
	/// </summary>
	public class IISVirDir
	{
		/// <summary>
		/// Describes one script map entry: a file extension, the handler that serves it and the
		/// verbs it accepts.
		/// </summary>
		public class AppMapping
		{
			#region Class Members
			#region Properties

			/// <summary>
			/// The script extention to map (.html, .asp, etc etc)
			/// </summary>
			public string Extension
			{
				get { return _extension; }
				set { _extension = value; }
			}

			/// <summary>
			/// The physical file to map the extension to (C:\path\to\file.dll)
			/// </summary>
			public string Path
			{
				get { return _path; }
				set { _path = value; }
			}

			public string[] Verbs { get; set; }

			#endregion
			#region Fields

			string _extension = String.Empty;

			string _path = String.Empty;


			#endregion
			#endregion
			#region Construction

			public AppMapping()
			{
			}

			public AppMapping(string extension, string path, string[] verbs)
			{
				this.Extension = extension;
				this.Path = path;
				this.Verbs = verbs;
			}

			#endregion

			#region Methods

			/// <summary>
			/// Produces the metabase ScriptMaps format "extension,path,flags,verbs", with the flags
			/// field fixed at 5. For example ".fax", "C:\x.dll" and {"GET","POST"} give
			/// ".fax,C:\x.dll,5,GET,POST". Verbs must not be null, or string.Join throws.
			/// </summary>
			public override string ToString()
			{
				return string.Format("{0},{1},5,{2}",
					Extension, Path, string.Join(",", Verbs));
			}

			#endregion
		}

		#region Class Members
		#region Flags

		/// <summary>
		/// Used to control IIS Access
		/// </summary>
		[Flags]
		public enum AccessFlags
		{
			/// <summary>
			/// Able to Read
			/// </summary>
			Read = 1,

			/// <summary>
			/// Able to Write
			/// </summary>
			Write = 2,

			/// <summary>
			/// Able to Execute
			/// </summary>
			Execute = 4,

			/// <summary>
			/// Source Access
			/// </summary>
			Source = 16,

			/// <summary>
			/// Able to run scripts
			/// </summary>
			Script = 512,
		}

		#endregion
		#region Properties

		public string Name { get; set; }
		public string Path { get; set; }

		/// <summary>
		/// Controls reading of relative ../'s in paths like:  ../folder/file.aspx
		/// </summary>
		public bool EnableParentPaths { get; set; }

		string _defaultDoc = String.Empty;
		/// <summary>
		/// Filenames of the default documents for this virtual directory
		/// </summary>
		public string DefaultDoc
		{
			get { return _defaultDoc; }
			set { _defaultDoc = value; }
		}

		public bool EmulateIE7 { get; set; }

		public AppMapping[] ScriptMaps { get; set; }

		/// <summary>
		/// Read plus Script gives 513 when written to AccessFlags.
		/// </summary>
		AccessFlags _accessFlags = AccessFlags.Read | AccessFlags.Script;
		/// <summary>
		/// Value containing the access flags to be set on the virtual folder.
		/// The default is read and script
		/// </summary>
		public AccessFlags Access
		{
			get { return _accessFlags; }
			set { _accessFlags = value; }
		}

		#endregion
		#endregion

		#region Construction

		public IISVirDir(string name, string path)
		{
			this.Name = name;
			this.Path = path;
		}

		#endregion
		#region Methods

		/// <summary>
		/// Saves access permission of the virtual directory via ADSI
		/// </summary>
		public void Create(EzTrace traceLog)
		{
			if (Path == null || Name == null)
			{
				traceLog.Error("Path or Name not defined, can't create virtual directory");
				throw new Exception("Path or Name property not set, can't create virtual directory");
			}

			// localhost/W3SVC/1/Root is VirtualPath of the default website.
			DirectoryEntry root = new DirectoryEntry("IIS://localhost/W3SVC/1/Root");
			try
			{
				traceLog.Verbose(string.Format("Creating virtual directory: {0} at '{1}'", Name, Path));

				root.RefreshCache();

				bool needToPersist = true;
				DirectoryEntry newVDir = null;
				// The name is matched without regard to case, so an existing directory is reused
				// rather than added a second time.
				foreach (DirectoryEntry current in root.Children)
				{
					if (string.Compare(current.Name, Name, true) == 0)
					{
						newVDir = current;
						needToPersist = false;
						break;
					}
				}

				// Path is written only for a new directory, so an existing directory keeps its
				// physical path.
				if (needToPersist)
				{
					newVDir = root.Children.Add(this.Name, "IIsWebVirtualDir");
					newVDir.Properties["Path"].Insert(0, Path);
				}

				newVDir.Properties["AspEnableParentPaths"].Value = EnableParentPaths;
				newVDir.Properties["DefaultDoc"].Value = DefaultDoc;
				newVDir.Properties["AccessFlags"].Value = Convert.ToInt32(Access);

				// Checking for the header first keeps repeated runs from adding it twice.
				if (EmulateIE7 && !newVDir.Properties["HttpCustomHeaders"].Contains("X-UA-Compatible: IE=EmulateIE7"))
				{
					newVDir.Properties["HttpCustomHeaders"].Add("X-UA-Compatible: IE=EmulateIE7");
				}

				// Each map is inserted at index 0, so the maps end up in reverse array order ahead
				// of any existing entries. A map that is already present is added again.
				if (ScriptMaps != null)
				{
					foreach (var map in ScriptMaps)
					{
						newVDir.Properties["ScriptMaps"].Insert(0, map.ToString());
					}
				}

				// The child must be committed before AppCreate runs, because the call needs the
				// persisted entry.
				newVDir.CommitChanges();
				root.CommitChanges();

				// Only a newly added directory is made an application. An existing one keeps its
				// current application settings.
				if (needToPersist)
				{
					newVDir.Invoke("AppCreate", new object[] { true });
					newVDir.CommitChanges();
					root.CommitChanges();
				}

				newVDir.Close();
				root.Close();
				traceLog.Verbose(string.Format("Successfully created virtual directory: {0}", Name));
			}
			catch (System.Exception ex)
			{
				string message = ("Failed to create Virtual Directory: " + Name);
				traceLog.Error(message, ex);
				throw new Exception(message, ex);
			}
		}
		#endregion

		/// <summary>
		/// Removes Virtual Dir
		/// </summary>
		public void Delete(EzTrace traceLog)
		{
			try
			{
				DirectoryEntry root = new DirectoryEntry("IIS://localhost/W3SVC/1/Root");

				root.RefreshCache();

				// Find throws if the child is missing, and that lands in the catch below.
				DirectoryEntry child = root.Children.Find(Name, "IIsWebVirtualDir");
				child.DeleteTree();

				traceLog.Verbose("Successfully deleted virtual directory: " + Name);
			}
			catch (Exception ex)
			{
				traceLog.Verbose(string.Format("Failed to delete virtual directory {0}.  It's possible it doesn't exist: \n{1}",
						Name, ex));
			}
		}
	}
}
