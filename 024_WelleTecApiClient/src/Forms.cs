/*
 * Wraps rows of the server's Forms table. Forms runs one select when it is built, and a null
 * filter becomes an empty one. Its indexer makes a new Form over the row at that position. Each
 * Form property reads the code, name or number column of that row.
 */
using System;
using System.Data;
using WelleTec.Api.Common;

namespace WelleTec.Api.Client
{
	/// <summary>
	/// A form (paper template) of the server.
	/// </summary>
	public class Form : ApiBaseRow
	{
		internal Form(Server ServerConnection, object Parent, DataRow row) : base(ServerConnection, Parent, row) { }

		public string ID
		{
			get { return get_strProp(Column.Forms.FTCode); }
		}

		public string Description
		{
			get { return get_strProp(Column.Forms.FTName); }
		}

		public int Num
		{
			get { return get_intProp(Column.Forms.FTNum); }
		}
	}

	/// <summary>
	/// Forms of the server.
	/// </summary>
	public class Forms : ApiBaseTable
	{
		internal Forms(Server ServerConnection, object Parent, string strWhere) : base(ServerConnection, Parent)
		{
			ExecSelect(SqlTable.Forms, strWhere ?? string.Empty);
		}

		public override Type GetContentType()
		{
			return typeof(Form);
		}

		public Form this[int Index]
		{
			// Each read builds a fresh Form over the same DataRow, so reading one index twice
			// gives two separate objects.
			get { return new Form(m_server, this, m_data.Rows[Index]); }
		}
	}
}
