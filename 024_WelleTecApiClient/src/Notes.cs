/*
 * Maps rows of the notes table to Note objects whose only exposed column is Text. Notes is filled
 * in one of three ways: schema only, a single row selected by handle, or rows selected by a
 * caller's WHERE text. The indexer wraps an existing row, and New creates a Note with no row.
 */
using System;
using System.Data;

using WelleTec.Api.Common;
using static WelleTec.Api.Common.RFApi32;

namespace WelleTec.Api.Client
{
    public class Note : ApiBaseRow
    {
        internal Note(Server ServerConnection, object Parent) : base(ServerConnection, Parent) { }

        internal Note(Server ServerConnection, object Parent, DataRow DocumentRow) : base(ServerConnection, Parent, DocumentRow) { }

        /// <summary>Gets or sets the text of this note in UNICODE.</summary>
        public string Text
        {
            get
            {
                return get_strProp(Column.Notes.Text);
            }
            set
            {
                set_Prop(Column.Notes.Text, value);
            }
        }
    }

    public class Notes : ApiBaseTable
    {
        internal Notes(Server ServerConnection, object Parent) : base(ServerConnection, Parent)
        {
            GetSchema(SqlTable.Notes);
        }

        /// <summary>
        /// Chains through the schema-only constructor, so GetSchema runs before the select by
        /// handle.
        /// </summary>
        internal Notes(Server ServerConnection, object Parent, int NoteHandle) : this(ServerConnection, Parent)
        {
            ExecSelect(SqlTable.Notes, FormatParamEqual(Column.Notes.handle, NoteHandle));
        }

        /// <summary>
        /// Goes straight to the base constructor, so GetSchema is not called before this select.
        /// </summary>
        internal Notes(Server ServerConnection, object Parent, string strWhere) : base(ServerConnection, Parent)
        {
            ExecSelect(SqlTable.Notes, strWhere);
        }

        /// <summary>Gets the Note object at the given row index. (Index origin 0)</summary>
        /// <param name="Index">Index of the note to get.</param>
        public new Note this[int Index]
        {
            get
            {
                // A new Note wrapper is built on every access; an index outside the rows fails in
                // Rows.
                return new Note(m_server, this, m_data.Rows[Index]);
            }
        }

        new public Note New()
        {
            return new Note(m_server, this);
        }
    }
}
