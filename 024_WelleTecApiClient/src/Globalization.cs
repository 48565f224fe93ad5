/*
 * Holds the localized strings for one namespace, loaded once by a filtered select at construction,
 * and answers lookups by key and language against that in-memory table. GetElementEx drives each
 * lookup: with auto-add on and the default culture "en", it writes the supplied default back;
 * otherwise it falls back to the "en" row. If nothing matches, it builds an unsaved element so
 * callers never get null. CreateElement only builds a row, UpdateElement saves it, and AddElement
 * does both.
 */
using System;
using System.Data;

using WelleTec.Api.Common;

namespace WelleTec.Api.Client
{
	public class Globalization : ApiBaseTable
	{
		const string c_DefaultCulture = "en";

		internal Globalization(Server ServerConnection, Object Parent, string strNamespace, bool AutoAdd): base(ServerConnection, Parent)
		{
			m_autoAdd = AutoAdd;
			if (strNamespace != null)
				m_strNamespace = strNamespace;
			else
				m_strNamespace = "";

			// A null or empty namespace adds no namespace condition to the select.
			string strFilter = "";
			if(m_strNamespace.Length > 0)
				strFilter = FormatParamEqual(Column.Globalization.Namespace, m_strNamespace);
			ExecSelect(SqlTable.Globalization, strFilter);
		}

		/// <summary>
		/// Builds a Select filter string, e.g. key "Title" and language "de" give &lt;LocKey
		/// column&gt; = 'Title' AND &lt;language column&gt; = 'de'.
		/// </summary>
		internal static string GetElementKey(string strLocKey, string strIsoLanguageName)
		{
			return String.Format("{0} = '{1}' AND {2} = '{3}'", 
				Column.Globalization.LocKey, strLocKey, 
				Column.Globalization.IsoLanguageName, strIsoLanguageName);
		}

		public GlobalizationElement GetElement(string LocKey, string IsoLanguageName, string DefaultValue)
		{
			bool found = false; return GetElementEx(LocKey, IsoLanguageName, DefaultValue, ref found);
		}

		public GlobalizationElement GetElementEx(string LocKey, string IsoLanguageName, string DefaultValue, ref bool found)
		{
			GlobalizationElement geRet = null;

			// Create a new entry if we're set to auto add and this is the default culture
			bool bAutoAdd = (String.Compare(IsoLanguageName, Globalization.c_DefaultCulture, true) == 0 
				&& m_autoAdd && DefaultValue != null);

			// Find the string in question.
			string strFilter = GetElementKey(LocKey, IsoLanguageName);
			// Only the first matching row is used. found reports whether the requested language
			// had a row, not whether the "en" fallback did.
			DataRow[] rows = Table.Select(strFilter);
			found = rows.Length != 0;
			if(rows.Length != 0)
			{
				geRet = new GlobalizationElement(m_server, this, rows[0]);
				// In auto-add mode, an existing "en" row whose text differs case-sensitively from
				// DefaultValue is overwritten and saved. The caller's default therefore acts as
				// the source text.
				if (bAutoAdd && String.Compare(geRet.Data, DefaultValue, false) != 0)
				{
					geRet.Data = DefaultValue;
					UpdateElement(geRet);
				}
			}
			else if (bAutoAdd)
			{
				// A missing "en" entry is created and saved at once when auto-add applies.
				geRet = CreateElement(LocKey, IsoLanguageName, DefaultValue);
				UpdateElement(geRet);
			}
			else
			{
				// If the value of the string in the specified language doesn't exist,
				// return the value in the default language (en).
				strFilter = GetElementKey(LocKey, Globalization.c_DefaultCulture);
				// Other languages without a row use the "en" row if one exists.
				DataRow[] defaultRows = Table.Select(strFilter);
				if(defaultRows.Length != 0)
				{
					geRet = new GlobalizationElement(m_server, this, defaultRows[0]);
				}
			}

			// Create a base record rather than returning null.
			if(geRet == null)
				geRet = CreateElement(LocKey, IsoLanguageName, DefaultValue);

			// When neither lookup matched, the element comes from CreateElement and is not saved.
			// Its Data is DefaultValue, which may be null.
			return geRet;
		}

		public GlobalizationElement CreateElement(string strLocKey, string strIsoLanguageName, string strValue)
		{
			GlobalizationElement ge = New();

			// The namespace always comes from this table, so elements cannot be created for
			// another namespace.
			ge.Namespace = Namespace;
			ge.LocKey = strLocKey;
			ge.IsoLanguageName = strIsoLanguageName;
			ge.Data = strValue;

			return ge;
		}

		public void UpdateElement(GlobalizationElement ge)
		{
			ge.UpdateParent();
		}

		public bool IsElement(string strLocKey, string strIsoLanguageName)
		{
			string strFilter = GetElementKey(strLocKey, strIsoLanguageName);
			return Table.Select(strFilter).Length != 0;
		}

		public GlobalizationElement AddElement(string strLocKey, string strIsoLanguageName, string strValue)
		{
			GlobalizationElement ge = CreateElement(strLocKey, strIsoLanguageName, strValue);
			UpdateElement(ge);
			return ge;

		}

		public string Namespace
		{
			get
			{
				return m_strNamespace;
			}
		}

		public GlobalizationElement this[int Index]
		{
			get
			{
				// Wraps the row at position Index of m_data; an index out of range fails in the
				// rows collection.
				return new GlobalizationElement(m_server, this, m_data.Rows[Index]);
			}
		}

		public bool AutoAdd
		{
			get
			{
				return m_autoAdd;
			}
		}
		
		public GlobalizationElement New()
		{
			return new GlobalizationElement(m_server, this);
		}

		readonly bool m_autoAdd;
		readonly string m_strNamespace;

	}
}
