using System;
using System.Data;

namespace WelleTec.Api.Client
{
	/// <summary>
	/// Base of the row classes: one DataRow of a table, read and written by column (the column
	/// enum member's name is the column name).
	/// </summary>
	public class ApiBaseRow : ApiBase
	{
		protected DataRow m_row;

		/// <summary>
		/// A new row of the parent table (when the parent is a table with a schema).
		/// </summary>
		public ApiBaseRow(Server ServerConnection, object Parent) : base(ServerConnection, Parent)
		{
			ApiBaseTable table = Parent as ApiBaseTable;
			if (table != null && table.HasTable)
				m_row = table.Table.NewRow();
		}

		public ApiBaseRow(Server ServerConnection, object Parent, DataRow row) : base(ServerConnection, Parent)
		{
			m_row = row;
		}

		public DataRow Row
		{
			get { return m_row; }
		}

		public int handle
		{
			get { return get_intProp(m_row, "handle"); }
		}

		/// <summary>
		/// Gives the columns that take no nulls their empty value, so a new row can be saved.
		/// </summary>
		public virtual void Initialize()
		{
			foreach (DataColumn col in m_row.Table.Columns)
			{
				if (col.AllowDBNull || col.AutoIncrement || col.ReadOnly || !m_row.IsNull(col)) continue;
				m_row[col] = col.DataType == typeof(string) ? (object)string.Empty
					: col.DataType == typeof(DateTime) ? DateTime.Now
					: col.DataType == typeof(Guid) ? Guid.Empty
					: col.DataType.IsValueType ? Activator.CreateInstance(col.DataType) : DBNull.Value;
			}
		}

		/// <summary>
		/// Adds this row to the parent table.
		/// </summary>
		public void Add()
		{
			((ApiBaseTable)Parent).Add(this);
		}

		/// <summary>
		/// Saves this row (and the parent table's other changes) to the server; a new row is first
		/// added to the parent table.
		/// </summary>
		public virtual bool UpdateParent()
		{
			if (Hook != null)
				Hook.OnUpdate(m_row);
			if (m_row.RowState == DataRowState.Detached)
				Add();
			return ((ApiBaseTable)Parent).Update();
		}

		#region Column access

		static object Value(DataRow row, string col)
		{
			object o = row[col];
			return o == DBNull.Value ? null : o;
		}

		public static string get_strProp(DataRow row, Enum col) { return get_strProp(row, col.ToString()); }
		public static string get_strProp(DataRow row, string col) { object o = Value(row, col); return o == null ? string.Empty : Convert.ToString(o); }
		public static int get_intProp(DataRow row, Enum col) { return get_intProp(row, col.ToString()); }
		public static int get_intProp(DataRow row, string col) { object o = Value(row, col); return o == null ? 0 : Convert.ToInt32(o); }
		public static short get_shortProp(DataRow row, Enum col) { object o = Value(row, col.ToString()); return o == null ? (short)0 : Convert.ToInt16(o); }
		public static long get_longProp(DataRow row, Enum col) { object o = Value(row, col.ToString()); return o == null ? 0 : Convert.ToInt64(o); }
		public static ulong get_ulongProp(DataRow row, Enum col) { object o = Value(row, col.ToString()); return o == null ? 0 : unchecked((ulong)Convert.ToInt64(o)); }
		public static bool get_boolProp(DataRow row, Enum col) { object o = Value(row, col.ToString()); return o != null && Convert.ToBoolean(o); }
		public static DateTime get_datetimeProp(DataRow row, Enum col) { object o = Value(row, col.ToString()); return o == null ? DateTime.MinValue : Convert.ToDateTime(o); }
		public static byte[] get_byteArrayProp(DataRow row, Enum col) { return Value(row, col.ToString()) as byte[]; }
		public static void set_Prop(DataRow row, Enum col, object value) { row[col.ToString()] = value ?? DBNull.Value; }

		public string get_strProp(Enum col) { return get_strProp(m_row, col); }
		public int get_intProp(Enum col) { return get_intProp(m_row, col); }
		public short get_shortProp(Enum col) { return get_shortProp(m_row, col); }
		public long get_I64Prop(Enum col) { return get_longProp(m_row, col); }
		public ulong get_ulongProp(Enum col) { return get_ulongProp(m_row, col); }
		public bool get_boolProp(Enum col) { return get_boolProp(m_row, col); }
		public DateTime get_datetimeProp(Enum col) { return get_datetimeProp(m_row, col); }
		public DateTime? get_nullableDatetimeProp(Enum col) { object o = Value(m_row, col.ToString()); return o == null ? (DateTime?)null : Convert.ToDateTime(o); }
		public Guid get_guidProp(Enum col) { object o = Value(m_row, col.ToString()); return o == null ? Guid.Empty : o is Guid ? (Guid)o : new Guid(o.ToString()); }
		public long get_Flags(Enum col) { return get_longProp(m_row, col); }
		public void set_Prop(Enum col, object value) { set_Prop(m_row, col, value); }

		/// <summary>
		/// The column's value as enum type, or the default when it is null.
		/// </summary>
		public object get_enumProp(Enum col, Type enumType, object defaultValue)
		{
			object o = Value(m_row, col.ToString());
			return o == null ? defaultValue : Enum.ToObject(enumType, o);
		}

		public bool get_Flag(Enum col, long flag) { return (get_longProp(m_row, col) & flag) != 0; }
		public bool get_Flag(Enum col, Enum flag) { return get_Flag(col, Convert.ToInt64(flag)); }

		public void set_Flag(Enum col, long flag, bool value)
		{
			long flags = get_longProp(m_row, col);
			flags = value ? flags | flag : flags & ~flag;
			m_row[col.ToString()] = Convert.ChangeType(flags, m_row.Table.Columns[col.ToString()].DataType);
		}
		public void set_Flag(Enum col, Enum flag, bool value) { set_Flag(col, Convert.ToInt64(flag), value); }

		/// <summary>
		/// Copies columns between rows: the array holds (source column, target column) pairs.
		/// </summary>
		public static void CopyFields(Enum[] columnPairs, DataRow rowSrc, DataRow rowDest)
		{
			for (int i = 0; i + 1 < columnPairs.Length; i += 2)
				rowDest[columnPairs[i + 1].ToString()] = rowSrc[columnPairs[i].ToString()];
		}

		#endregion
	}
}
