using System;
using System.Data;
using WelleTec.Api.Common;

namespace WelleTec.Api.Client
{
	/// <summary>
	/// The document folders (UserFolders rows) of a user.
	/// </summary>
	public class Folders : ApiBaseTable
	{
		/// <summary>Folder indexes: the fixed folders and the pseudo folders of the document filters.</summary>
		public enum ID
		{
			Inbox = 0,
			Trash = 65534,
			All = -1,
			AllPlusTrash = -2
		}

		readonly DataTable m_all;

		internal Folders(Server ServerConnection, object Parent, int OwnerHandle) : base(ServerConnection, Parent)
		{
			ExecSelect(SqlTable.UserFolders, FormatParamEqual(Column.UserFolders.Owner, OwnerHandle));
			m_all = Table;
			Table = Children(m_all, (int)ID.Inbox);
		}

		internal Folders(Server ServerConnection, Folders folders, int iParentFolder) : base(ServerConnection, folders)
		{
			m_all = folders.m_all;
			Table = Children(m_all, iParentFolder);
		}

		/// <summary>The folders directly under the given folder.</summary>
		static DataTable Children(DataTable all, int iParentFolder)
		{
			DataTable children = all.Clone();
			foreach (DataRow row in all.Select(string.Format("{0} = {1} AND {2} <> {1}", Column.UserFolders.ParentID, iParentFolder, Column.UserFolders.ID)))
				children.ImportRow(row);
			return children;
		}

		public override Type GetContentType()
		{
			return typeof(Folder);
		}

		public Folder this[int Index]
		{
			get { return new Folder(m_server, this, m_data.Rows[Index]); }
		}
	}

	/// <summary>
	/// A document folder of a user.
	/// </summary>
	public class Folder : ApiBaseRow
	{
		internal Folder(Server ServerConnection, object Parent, DataRow row) : base(ServerConnection, Parent, row) { }

		public Folders.ID ID
		{
			get { return (Folders.ID)get_intProp(Column.UserFolders.ID); }
		}

		public string FolderName
		{
			get { return get_strProp(Column.UserFolders.FolderName); }
		}

		/// <summary>The folders under this one.</summary>
		public Folders Folders
		{
			get { return new Folders(m_server, (Folders)Parent, (int)ID); }
		}
	}
}
