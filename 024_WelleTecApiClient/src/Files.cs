using System;
using System.Collections;
using System.IO;
using WelleTec.Api.Common;

namespace WelleTec.Api.Client
{
	/// <summary>
	/// A list of files of one logical directory (base of LocalFiles and RemoteFiles).
	/// </summary>
	public class Files : CollectionBase
	{
		protected Server m_server;

		internal Files(Server ServerConnection, object Parent)
		{
			m_server = ServerConnection;
			this.Parent = Parent;
		}

		internal Files(Server ServerConnection, object Parent, LogicalDirectory logdir) : this(ServerConnection, Parent)
		{
			LogDir = logdir;
		}

		public Server Server
		{
			get { return m_server; }
		}

		public object Parent { get; private set; }

		public LogicalDirectory LogDir { get; set; }

		/// <summary>The File type this list makes.</summary>
		public virtual Type GetContentType()
		{
			return typeof(File);
		}

		public File this[int index]
		{
			get { return (File)List[index]; }
		}

		public int Add(File file)
		{
			return List.Add(file);
		}

		/// <summary>Adds a file of the given name, directory and key.</summary>
		public File AddFile(string strName, LogicalDirectory logdir, string strKey)
		{
			File f = (File)Activator.CreateInstance(GetContentType(), m_server, this, strName, logdir);
			f.Key = strKey;
			Add(f);
			return f;
		}

		public File AddFile(string strName, LogicalDirectory logdir, string strKey, string strRemoteShortName)
		{
			File f = AddFile(strName, logdir, strKey);
			f.RemoteShortNameExtension = strRemoteShortName;
			return f;
		}

		public void AddFiles(ICollection names)
		{
			foreach (object name in names)
				AddFile(Convert.ToString(name), LogDir, null);
		}
	}

	/// <summary>
	/// Files held in a logical directory of the server.
	/// </summary>
	public class RemoteFiles : Files
	{
		internal RemoteFiles(Server ServerConnection, object Parent) : base(ServerConnection, Parent) { }

		internal RemoteFiles(Server ServerConnection, object Parent, LogicalDirectory logdir) : base(ServerConnection, Parent, logdir) { }

		internal RemoteFiles(Server ServerConnection, object Parent, LogicalDirectory logdir, string strFileName) : this(ServerConnection, Parent, logdir)
		{
			AddFile(strFileName, logdir, null);
		}

		/// <summary>
		/// Downloads the files into a local directory.
		/// </summary>
		public LocalFiles Download(string strDir)
		{
			LocalFiles local = new LocalFiles(m_server, Parent, LogDir);
			foreach (File file in this)
			{
				string strPath = Path.Combine(strDir, file.RemoteNameExtension);
				System.IO.File.WriteAllBytes(strPath, m_server.RemoteServer.LoadFile(m_server.ConnectionInfo.CallerInfo, file.RemoteNameExtension, file.RemoteLogDir));
				File localFile = new File(m_server, local, strPath, file.RemoteLogDir);
				localFile.RemoteNameExtension = file.RemoteNameExtension;
				localFile.Key = file.Key;
				local.Add(localFile);
			}
			return local;
		}

		/// <summary>
		/// Deletes the files from the server.
		/// </summary>
		public void Delete()
		{
			foreach (File file in this)
				m_server.RemoteServer.DeleteFile(m_server.ConnectionInfo.CallerInfo, file.RemoteNameExtension, file.RemoteLogDir);
		}
	}

	/// <summary>
	/// One file: its local path and its name in a logical directory of the server.
	/// </summary>
	public class File
	{
		readonly Server m_server;

		public File(Server ServerConnection, Files Parent, string strName, LogicalDirectory logdir)
		{
			m_server = ServerConnection;
			this.Parent = Parent;
			FullPath = strName;
			RemoteNameExtension = Path.GetFileName(strName);
			RemoteLogDir = logdir;
		}

		public Files Parent { get; private set; }

		/// <summary>The local path (or the name as given).</summary>
		public string FullPath { get; set; }

		/// <summary>The local file name with extension.</summary>
		public string NameExtension
		{
			get { return Path.GetFileName(FullPath); }
		}

		public string RemoteNameExtension { get; set; }

		public string RemoteShortNameExtension { get; set; }

		public LogicalDirectory RemoteLogDir { get; set; }

		/// <summary>What the file is (e.g. "BFT", "Body Page:0").</summary>
		public string Key { get; set; }

		/// <summary>
		/// Gives the file a unique name on the server, keeping the given extension.
		/// </summary>
		public string GetUniqueRemoteName(string strExtension)
		{
			RemoteNameExtension = string.Format("{0:X8}{1}", m_server.RemoteServer.NextUniqueNumber, strExtension);
			return RemoteNameExtension;
		}

		/// <summary>
		/// Uploads the local file into the list's logical directory on the server and adds it there.
		/// </summary>
		public void Upload(RemoteFiles filesRemote)
		{
			m_server.RemoteServer.SaveFile(m_server.ConnectionInfo.CallerInfo, System.IO.File.ReadAllBytes(FullPath), RemoteNameExtension, filesRemote.LogDir);
			File remote = filesRemote.AddFile(RemoteNameExtension, filesRemote.LogDir, Key);
			remote.RemoteShortNameExtension = RemoteShortNameExtension;
		}

		public void DeleteLocal()
		{
			System.IO.File.Delete(FullPath);
		}

		public bool DeleteLocalSilent()
		{
			try
			{
				DeleteLocal();
				return true;
			}
			catch (Exception e)
			{
				Server.trace.Warning("Deleting " + FullPath + ": " + e.Message);
				return false;
			}
		}
	}

	/// <summary>
	/// A cover sheet file of the server.
	/// </summary>
	public class CoverFile : File
	{
		public CoverFile(Server ServerConnection, Files Parent, string strName, LogicalDirectory logdir) : base(ServerConnection, Parent, strName, logdir) { }
	}
}
